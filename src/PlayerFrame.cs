/*
 * Seat frame that shows a player's name, picture, friend mark and turn timer. Index turns the
 * frame's view position into a game seat by rotating it with the view's point of view. Before a
 * game exists, the frame mirrors the networked lobby slots and shows an invite prompt for empty
 * ones. Once a game runs, it follows the seat's name in TrixGameView and reloads the picture when
 * that name changes. Pictures come from a URL through ImageCache, falling back to a default
 * sprite, or from random AI sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerFrame : MonoBehaviour
{
    public const string TapToInviteLocalizationKey = "TAP_TO_INVITE";

	public Sprite defaultPlayerPicture;
    public Sprite invitePicture;
    public Image friendIcon;
    public bool hasTimer;
    public int index;
    
    public List<Sprite> maleAiPictures;
    public List<Sprite> femaleAiPictures;

    public Action<PlayerFrame> onFrameClick;

    private Outline outlineEffect;
    public Text playerName;
    public RawImage playerPhoto;
    public Image playerPicture;
    public CanvasGroup timerCanvasGroup;
    public Image turnFill;

    public int Index
    {
        // For example, point of view 3 with index 2 gives (3+2)%4 = 1.
        get { return (TrixGameView.Instance.playerPointOfView + index)%4; }
    }

    private void Awake()
    {
        outlineEffect = GetComponent<Outline>();
    }

    private void Start()
    {
        // The timer is shown only when a PlayTimer instance exists at Start.
        hasTimer = PlayTimer.Instance != null;
        timerCanvasGroup.alpha = hasTimer ? 1 : 0;
    }

    private void Update()
    {
        if (TrixGameView.Instance.game == null)
        {
            if (PhotonNetwork.connected)
            {
                // This compares against the label before it is rewritten below, so a changed slot
                // name triggers a picture reload.
                if (NetworkedPlayerController.Instance.PlayerNames[Index] != playerName.text)
                    SetupPic();

                var photonPlayer = NetworkedPlayerController.Instance.photonPlayers[Index];
                if (photonPlayer != null)
                    playerName.text = NetworkedPlayerController.Instance.PlayerNames[Index];
                else
                    playerName.text = LocalizationHelper.Localized(TapToInviteLocalizationKey);
            }

            return;
        }

        string nameInView = playerName.text;

        // An empty seat name is ignored, so the label keeps its last value until the seat is
        // named.
        if (TrixGameView.Instance.players[index].PlayerName != string.Empty
            && nameInView != TrixGameView.Instance.players[index].PlayerName)
        {
            playerName.text = TrixGameView.Instance.players[index].PlayerName;

            SetupPic();
        }

        if (hasTimer)
        {
            // Only the seat whose turn it is shows a fill; every other seat resets to zero.
            if (Index == PlayTimer.Instance.currentPlayerIndex)
            {
                float timerRatio = PlayTimer.Instance.CurrentPlayTimeRatio;
                turnFill.fillAmount = timerRatio;

                // TIMER END
                if (index == 0)
                {
                    // Only the frame at view position 0 drives this sound. It plays while the
                    // remaining ratio is between 0 and 0.33 and stops otherwise.
                    if (timerRatio < 0.33f && timerRatio > 0f)
                        AudioController.Play("TimerEnds");
                    else
                        AudioController.Stop("TimerEnds");
                }
            }
            else
            {
                turnFill.fillAmount = 0;

                if (index == 0)
                    AudioController.Stop("TimerEnds");
            }
        }
    }

    private void SetupPic()
    {
        if (PhotonNetwork.connected)
        {
            var photonPlayer = NetworkedPlayerController.Instance.photonPlayers[Index];

            if (photonPlayer != null)
            {
                friendIcon.enabled = PlayerProfile.ActiveProfile.IsFriend(photonPlayer.name);

                BcProfileCache<PlayerSummaryData>.FindProfile(photonPlayer.name,
                    (profile) => { LoadPicture(profile.pictureUrl); });
            }
            else
            {
                friendIcon.enabled = false;

                if (TrixGameView.Instance.game == null)
                    SetSprite(invitePicture);
                else
                {
					// In a running networked game, an empty seat gets a random AI sprite, female
					// for even game seats and male for odd ones, picked again each time SetupPic
					// runs.
					SetSprite(((TrixGameView.Instance.playerPointOfView + index)%2 == 0) ? femaleAiPictures[UnityEngine.Random.Range(0, femaleAiPictures.Count)] : maleAiPictures[UnityEngine.Random.Range(0, maleAiPictures.Count)]);
                }
            }
        }
        else
        {
            if(TrixGameView.Instance.players[index].playerType == TrixPlayerView.Type.AI)
            {
				// Offline, parity comes from the view position index directly, without the
				// point-of-view rotation.
				SetSprite(( index % 2 == 0) ? femaleAiPictures[UnityEngine.Random.Range(0, femaleAiPictures.Count)] : maleAiPictures[UnityEngine.Random.Range(0, maleAiPictures.Count)]);
            }
            else
            {
                // Offline, every non-AI seat shows the active profile's picture.
                LoadPicture(PlayerProfile.ActiveProfile.pictureUrl);
            }

            friendIcon.enabled = false;
        }
    }

    private void LoadPicture(string url)
    {
        // A null texture from the cache falls back to defaultPlayerPicture.
        ImageCache.Instance.GetImage(url, (t) =>
        {
            if (t != null)
                SetPhoto(t);
            else
                SetSprite(defaultPlayerPicture);
        });
    }

    /// <summary>
    /// SetPhoto and SetSprite each enable one of the two image components and disable the other, so
    /// only one shows at a time.
    /// </summary>
    private void SetPhoto(Texture2D tex)
    {
        playerPhoto.texture = tex;
        playerPicture.enabled = false;
        playerPhoto.enabled = true;
    }

    private void SetSprite(Sprite spr)
    {
        playerPicture.sprite = spr;
        playerPicture.enabled = true;
        playerPhoto.enabled = false;
    }

    public void OnFrameClick()
    {
        BitStrap.Callback.Trigger(onFrameClick, this);
    }

    public void SetTurnNotification(bool v)
    {
        // The turn sound plays only for the frame at view position 0, and only when the
        // notification is switched on.
        if (index == 0 && v)
            AudioController.Play("OnPlayerTurn");
    }
}
