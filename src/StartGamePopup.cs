/*
 * Asks the local player to agree to an early game start. Yes and No send the AcceptEarlyStart or
 * RejectEarlyStart RPC to all clients through the current TrixNetworker. Both then close the popup
 * and clear requestedStart.
 */
using UnityEngine;

public class StartGamePopup : CalnoBex.UguiWindow
{
    protected static StartGamePopup _instance = null;
    public static StartGamePopup instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<StartGamePopup>();

                if (_instance == null)
                    Debug.LogWarning("Didn't find a object of type " + typeof(StartGamePopup).Name + '!');
            }

            return _instance;
        }
    }

    public bool requestedStart;

    public override void OpenSelf()
    {
        // When requestedStart is already set, opening answers Yes at once without showing the
        // window.
        if (requestedStart)
        {
            Yes();
        }
        else
            base.OpenSelf();
    }

    public override void Init()
    {
        _instance = this;
    }

    public void Yes()
    {
        var handler = TrixGameView.Instance.eventHandler as TrixNetworker;
        // When the event handler is not a TrixNetworker, no RPC is sent and the popup only closes.
        if (handler != null) handler.photonView.RPC("AcceptEarlyStart", PhotonTargets.All);
        Close();
        requestedStart = false;
    }

    public void No()
    {
        var handler = TrixGameView.Instance.eventHandler as TrixNetworker;
        if (handler != null) handler.photonView.RPC("RejectEarlyStart", PhotonTargets.All);
        Close();
        requestedStart = false;
    }
}
