/*
 * Top bar of the game screen: its buttons open the scoreboard, sound toggle, exit, last-trick view
 * and invite window. Each frame, Update shows the last-trick button only during a complex sub-game
 * and the invite button only in networked rooms with fewer than four players, and it refreshes the
 * kingdom and game-type labels.
 */
using BitStrap;
using UnityEngine;
using UnityEngine.UI;

public class UITopBar : MonoBehaviour
{
    public Text currentGameType;
    public Text currentKingdom;
    public string currentKingdomLocalizationKey;
    public Button inviteButton;
    public Button lastTrickButton;
    public Toggle soundViewToggle; 

    private TrixGame.GameType currentGame;
    private string currentKingdomText;
    private TrixEventHandler eventHandler;

    private void Start()
    {
        TrixGameView.Instance.onGameCreated += OnGameCreated;
        AudioController.onAudioStateChanged.Register(OnAudioStateChanged);
        // Syncs once from the saved setting, since the registration only catches later changes.
        OnAudioStateChanged(PlayerProfile.ActiveProfile.settings.data.Audio);
    }

    private void OnDestroy()
    {
        // Unregisters so the static event does not call this component after it is destroyed.
        AudioController.onAudioStateChanged.Unregister(OnAudioStateChanged);
    }

    private void OnAudioStateChanged(bool active)
    {
        // The toggle shows the muted state: it is on when audio is off.
        soundViewToggle.isOn = !active;
    }

    private void OnGameCreated(TrixEventHandler eh)
    {
        eventHandler = eh;
    }

    public void OnScoreClick()
    {
        TrixScoreboard.Instance.Toggle();
    }

    public void OnSoundClick()
    {
        AudioController.ToggleAudioState();
    }

    public void OnExitClick()
    {
        // Goes through the game view's current handler rather than the stored eventHandler.
        TrixGameView.Instance.eventHandler.Exit();
    }

    public void OnLastTrickClick()
    {
        ComplexLastTrickView.Instance.Toggle();
    }

    public void OnInviteClick()
    {
        InvitePlayerWindow.Instance.Open();
    }

    void Update()
    {
        bool active = eventHandler != null && eventHandler.game != null && eventHandler.game.CurrentGame is ComplexSubGame;
        if (active != lastTrickButton.gameObject.activeSelf)
        {
            lastTrickButton.gameObject.SetActive(active);
        }

        // only show invite button if there is room
        if (inviteButton != null && eventHandler != null && eventHandler is TrixNetworker)
        {
            // The room's "np" property is read as an int player count; the button shows while it
            // is below 4.
            int count = (int)PhotonNetwork.room.customProperties["np"];
            inviteButton.gameObject.SetActive(count < 4);
        }
        else if (inviteButton != null)
        {
            inviteButton.gameObject.SetActive(false);
        }

        if (eventHandler != null && eventHandler.game != null)
        {
            // Re-localized only when the kingdom name changes, and the name is inserted into the
            // key's format string.
            if (eventHandler.game.CurrentKingdomName != currentKingdomText)
            {
                currentKingdomText = eventHandler.game.CurrentKingdomName;
                currentKingdom.text = LocalizationHelper.LocalizedFormat(
                    currentKingdomLocalizationKey,
                    eventHandler.game.CurrentKingdomName);
            }

            // The uppercased game name serves as the localization key and is refreshed every
            // frame.
            currentGameType.text = LocalizationHelper.Localized(eventHandler.game.CurrentGameName.ToUpperInvariant());
        }
    }
}
