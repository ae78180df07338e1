/*
 * Asks for a room password on behalf of a caller. Show stores the callback and resets the popup to
 * its entry view. Join passes the typed text to that callback, and the caller answers with Close
 * or WrongPassword, which swaps to the error view.
 */
using CalnoBex;
using UnityEngine;
using UnityEngine.UI;

public class EnterPasswordPopup : UguiWindow
{
  public InputField roomPasswordText;
  public GameObject enterPasswordObject;
  public GameObject wrongPasswordObject;

  System.Action<string> joinCallback;
  public override void Init()
  {
  }

  public void Show(System.Action<string> callback)
  {
    joinCallback = callback;
    enterPasswordObject.SetActive(true);
    wrongPasswordObject.SetActive(false);
    Open();
    // The field is cleared after Open, so a password typed for a previous room does not carry
    // over.
    roomPasswordText.text = string.Empty;
  }

  public void Join()
  {
    joinCallback(roomPasswordText.text);
  }

  public void WrongPassword()
  {
    enterPasswordObject.SetActive(false);
    wrongPasswordObject.SetActive(true);
  }
}
