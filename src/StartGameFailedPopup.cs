/*
 * Popup that closes itself after showTime seconds. OpenSelf starts the countdown, and Update
 * subtracts frame time until the timer reaches zero, then calls Close.
 */
using UnityEngine;

public class StartGameFailedPopup : CalnoBex.UguiWindow
{
    public float showTime;

    private float timer;

    protected static StartGameFailedPopup _instance = null;
    /// <summary>
    /// If Init has not run yet, this searches the scene and logs a warning when nothing is found.
    /// </summary>
    public static StartGameFailedPopup instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<StartGameFailedPopup>();

                if (_instance == null)
                    Debug.LogWarning("Didn't find a object of type " + typeof(StartGameFailedPopup).Name + '!');
            }

            return _instance;
        }
    }

    public override void OpenSelf()
    {
        base.OpenSelf();
        timer = showTime;
    }

    public override void Init()
    {
        _instance = this;
    }

    private void Update()
    {
        // A timer at zero or below means no countdown is running, so a showTime of zero or less
        // leaves the popup open.
        if (timer > 0f)
        {
            timer -= Time.deltaTime;

            if (timer <= 0f)
            {
                Close();
            }
        }
    }
}
