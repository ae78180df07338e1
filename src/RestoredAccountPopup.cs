/*
 * Empty popup window with no behaviour of its own.
 */
using CalnoBex;
using BitStrap;
using I2.Loc;


public class RestoredAccountPopup : UguiWindow
{
}
