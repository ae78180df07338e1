/*
 * Empty popup window exposed as a singleton through its base class.
 */
using CalnoBex;

public class NotEnoughRankPopup : SingletonUguiWindow<NotEnoughRankPopup>
{
}
