/*
 * Animated profile panel for a Photon player. Open resets the fields to defaults and records the
 * player. It then asks the profile cache for name, country and picture, sets the friend button,
 * and reads elo and rankings from the player's custom properties before showing. Async answers
 * check that currentPlayer is still the same player, so a late result for an earlier profile is
 * dropped. The friend button is refreshed whenever the active profile's friend list changes; Start
 * registers for that and OnDestroy unregisters.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerProfileWindow : BitStrap.Singleton<PlayerProfileWindow>
{
    public const string AddFriendLocalizationKey = "ADD_AS_FRIEND";
    public const string RemoveFriendLocalizationKey = "REMOVE_FRIEND";

    public string openTrigger;
    public string closeTrigger;

    public Sprite defaultFlagSprite;
    public Texture2D defaultUserPicture;
    public RawImage profilePicture;

    public Text nameText;
    public Text countryText;
    public Image countryFlag;
    public Button addFriendButton;
    public Text addFriendButtonText;

    public Text eloText;
    public Text worldRankingText;
    public Text countryRankingText;

    /// <summary>
    /// Records which trigger was sent last, so Show and Hide send their trigger only when the state
    /// actually changes.
    /// </summary>
    private bool state = false;
    private Animator animator;

    private PhotonPlayer currentPlayer;

    private void Start()
    {
        animator = GetComponent<Animator>();
        state = false;

        //listen to updates from profile
        PlayerProfile.ActiveProfile.onFriendListUpdated.Register(UpdateFriendState);
    }

    private void OnDestroy()
    {
        PlayerProfile.ActiveProfile.onFriendListUpdated.Unregister(UpdateFriendState);
    }

    private void SetDefaults()
    {
        nameText.text = string.Empty;
        countryText.text = string.Empty;
        countryFlag.sprite = defaultFlagSprite;
        profilePicture.texture = defaultUserPicture;
        eloText.text = "---";
        worldRankingText.text = "---";
        countryRankingText.text = "---";
    }

    private void UpdateFriendState()
    {
        if (currentPlayer == null)
            return;

        var ownProfile = currentPlayer.name == PhotonNetwork.player.name;

        string friendButtonLocalizationKey = string.Empty;

        // Re-enabled here after OnClick disabled it, so the button stays locked until the friend
        // list update arrives.
        addFriendButton.interactable = true;
        // On the player's own profile the button is hidden.
        addFriendButton.gameObject.SetActive(!ownProfile);

        if (ownProfile || !PlayerProfile.ActiveProfile.IsFriend(currentPlayer.name))
            friendButtonLocalizationKey = AddFriendLocalizationKey;
        else
            friendButtonLocalizationKey = RemoveFriendLocalizationKey;

        addFriendButtonText.text =
            LocalizationHelper.Localized(friendButtonLocalizationKey);
    }

    public void OpenOwnProfile()
    {
        Open(PhotonNetwork.player);
    }

    public void Open(PhotonPlayer player)
    {
        SetDefaults();

        currentPlayer = player;

        BcProfileCache<PlayerSummaryData>.FindProfile(player.name, profile =>
        {
            // Hide or another Open may have changed currentPlayer while the lookup was pending.
            if (currentPlayer != player)
                return;

            nameText.text = profile.DisplayName;

            var country = profile.summaryFriendData.country;
            countryText.text = country;
            countryFlag.sprite = GetCountryFlag(country);

            // A null or empty URL keeps the default picture set by SetDefaults.
            if (!string.IsNullOrEmpty(profile.pictureUrl))
            {
                ImageCache.Instance.GetImage(profile.pictureUrl, t => { if (currentPlayer == player) profilePicture.texture = t; });
            }
        });

        UpdateFriendState();

        // These three properties are cast straight to int, so each must be present as an int on
        // the player.
        eloText.text = ((int)player.customProperties["elo"]).ToString();
        SetRankingPosition(worldRankingText, (int)player.customProperties["world_ranking"]);
        SetRankingPosition(countryRankingText, (int)player.customProperties["country_ranking"]);

        Show();
    }

    public void OnClick()
    {
        if (currentPlayer == null)
            return;

        string id = currentPlayer.name;

        var profile = PlayerProfile.ActiveProfile;
        // Toggles friendship: removes a current friend and adds anyone else.
        if (profile.IsFriend(id))
            profile.RemoveFriend(id);
        else
            profile.AddNewFriend(id);


        // Stays disabled until the friend list update calls UpdateFriendState.
        addFriendButton.interactable = false;
    }

    private static void SetRankingPosition(Text label, int ranking)
    {
        // A ranking of -1 shows "---"; a ranking of 12 shows "#12".
        label.text = ranking == -1 ? "---" : string.Format("#{0}", ranking);
    }

    private Sprite GetCountryFlag(string playerCountry)
    {
        return defaultFlagSprite;
    }

    public void Toggle()
    {
        if (state)
            Hide();
        else
            Show();
    }

    public void Show()
    {
        if (state)
            return;

        animator.SetTrigger(openTrigger);
        state = true;
    }

    public void Hide()
    {
        if (!state)
            return;

        animator.SetTrigger(closeTrigger);
        state = false;
        // Clearing currentPlayer makes pending lookups discard their results and turns
        // UpdateFriendState and OnClick into no-ops.
        currentPlayer = null;
    }
}
