/*
 * Counts lobby visits in the player's statistics and saves them each time. On exactly the third
 * visit it queues this popup after a short delay. Accepting opens the configured page and closes
 * the popup.
 */
using System.Collections;
using System.Collections.Generic;
using CalnoBex;
using UnityEngine;

public class FacebookLikePopup : UguiWindow
{
  public string facebookUrl = "https://social.example/game-page";

  #region Singleton
  protected static FacebookLikePopup _instance = null;
  public static FacebookLikePopup instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = (FacebookLikePopup)FindObjectOfType(typeof(FacebookLikePopup));
        if (_instance == null)
        {
          Debug.LogWarning("Didn't find a object of type " + typeof(FacebookLikePopup).Name + "!");
        }
      }
      return _instance;
    }
  }

  public override void Init()
  {
    var profile = PlayerProfile.ActiveProfile;
    profile.statistics.timesInLobby++;
    profile.UpdateStatistics();

    // The check uses equality rather than ">=", so the popup is queued once; later visits pass 3
    // and never match again.
    if (profile.statistics.timesInLobby == 3)
    {
      StartCoroutine("OpenPopup");
    }
  }
  #endregion

  IEnumerator OpenPopup()
  {
    // The wait runs as a coroutine on this object, so it ends without queuing if the GameObject is
    // deactivated or destroyed first.
    yield return new WaitForSeconds(1.5f);
    Enqueue();
  }

  public void Yes()
  {
    Application.OpenURL(facebookUrl);
    Close();
  }
}
