using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Countdown between deals; one of two messages tells whether the kingdom passes to the next
/// player.
/// </summary>
public class InterGamePopup : BitStrap.Singleton<InterGamePopup>
{
    //Objects References
    public GameObject panel;
    public GameObject kingdomPassesOnMessage;
    public GameObject sameKingdomMessage;
    public Text secondsText;

    private void Start()
    {
        Hide();
    }

    /// <summary>
    /// Called every frame during the countdown, so only changes are applied.
    /// </summary>
    public void Show(bool kingdomPassesOn, int secondsLeft)
    {
        SetActive(panel, true);
        SetActive(kingdomPassesOnMessage, kingdomPassesOn);
        SetActive(sameKingdomMessage, !kingdomPassesOn);

        string seconds = secondsLeft.ToString();
        if (secondsText.text != seconds)
            secondsText.text = seconds;
    }

    public void Hide()
    {
        SetActive(panel, false);
    }

    private static void SetActive(GameObject go, bool active)
    {
        if (go.activeSelf != active)
            go.SetActive(active);
    }
}
