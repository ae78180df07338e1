/*
 * Popup that asks whether to leave the game. ShowExit stores the networker and opens the popup,
 * Yes calls Leave on that networker and closes, and No only closes.
 */
using UnityEngine;

public class LeaveGamePopup : CalnoBex.UguiWindow
{
    protected static LeaveGamePopup _instance = null;
    /// <summary>
    /// If Init has not set the instance yet, this searches the scene and logs a warning when
    /// nothing is found.
    /// </summary>
    public static LeaveGamePopup instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<LeaveGamePopup>();

                if (_instance == null)
                    Debug.LogWarning("Didn't find a object of type " + typeof(LeaveGamePopup).Name + '!');
            }

            return _instance;
        }
    }

    private TrixNetworker handler;

    public override void Init()
    {
        _instance = this;
    }

    /// <summary>
    /// Needs ShowExit to have run first so that handler is set.
    /// </summary>
    public void Yes()
    {
        handler.Leave();
        Close();
    }

    public void No()
    {
        Close();
    }

    public void ShowExit(TrixNetworker trixNetworker)
    {
        handler = trixNetworker;
        Open();
    }
}
