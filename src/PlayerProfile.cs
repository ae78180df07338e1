using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Profile;
using BitStrap;
using BrainCloud;
using JsonFx.Json;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The signed-in player, read from the backend's login answer (fields named after its keys); the
/// settings, friends and rankings are loaded after login.
/// </summary>
public class PlayerProfile
{
    #region Data
    public string profileId;
    public string playerName;
    public string pictureUrl;
    public string countryCode;
    public Statistics statistics = new Statistics();
    public Dictionary<string, BcCurrency> currency = new Dictionary<string, BcCurrency>();

    [JsonIgnore]
    public BcUserEntity<ProfileSettings> settings;

    [JsonIgnore]
    public List<BcFriend<PlayerSummaryData>> friends = new List<BcFriend<PlayerSummaryData>>();

    /// <summary>
    /// Raised after each friend list fetch, and when adding or removing a friend fails.
    /// </summary>
    [JsonIgnore]
    public SafeAction onFriendListUpdated = new SafeAction();

    [JsonIgnore]
    CustomString displayName;

    // Last rankings read from the elo leaderboards; -1 = unranked.
    [JsonIgnore]
    int worldRanking = -1;

    [JsonIgnore]
    int countryRanking = -1;
    #endregion

    #region Variables
    public static PlayerProfile ActiveProfile { get; set; }

    [JsonIgnore]
    public string id
    {
        get { return profileId; }
    }

    /// <summary>
    /// After the first read, assign through this property rather than playerName, or the cached
    /// wrapper keeps the old text.
    /// </summary>
    [JsonIgnore]
    public string DisplayName
    {
        get
        {
            if (displayName == null)
            {
                displayName = new CustomString { data = playerName };
            }

            return displayName.String;
        }

        set
        {
            if (displayName == null)
            {
                displayName = new CustomString();
            }

            playerName = value;
            displayName.data = playerName;
        }
    }

    [JsonIgnore]
    public bool HasCountry
    {
        get { return !string.IsNullOrEmpty(countryCode); }
    }

    /// <summary>
    /// The thresholds are not in the game's data; plain steps of 100 elo from the starting 1000:
    /// Beginner below 1100, Intermediate below 1200, Professional below 1300, Master from 1300.
    /// A player is never Unranked, which only marks rooms.
    /// </summary>
    [JsonIgnore]
    public Lobby.RoomRank RoomRank
    {
        get
        {
            int elo = statistics.elo;
            if (elo < 1100)
                return Lobby.RoomRank.Beginner;
            if (elo < 1200)
                return Lobby.RoomRank.Intermediate;
            if (elo < 1300)
                return Lobby.RoomRank.Professional;
            return Lobby.RoomRank.Master;
        }
    }

    /// <summary>
    /// Bought "NoAds" or "FullPackage", the purchases AdsController.OnPurchase removes banners for.
    /// </summary>
    [JsonIgnore]
    public bool HasNoAdsIap
    {
        get { return HasBoughtAny("NoAds", "FullPackage"); }
    }

    /// <summary>
    /// The locked rooms product id is not in the code: "LockedRooms", or the full package.
    /// </summary>
    [JsonIgnore]
    public bool HasLockedRoomsIap
    {
        get { return HasBoughtAny("LockedRooms", "FullPackage"); }
    }
    #endregion

    #region Public methods
    public bool IsFriend(string profileId)
    {
        return friends != null && friends.Any(f => f.playerId == profileId);
    }

    public void UpdateFriendList()
    {
        BrainCloudClient.Instance.FriendService.ListFriends(
            (json, o) =>
            {
                friends = JsonReader.Deserialize<BcResponse<BcListFriendsResponse<PlayerSummaryData>>>(json).data.friends;
                onFriendListUpdated.Call();
            },
            (status, code, error, o) => onFriendListUpdated.Call());
    }

    public void AddNewFriend(string profileId)
    {
        BrainCloudClient.Instance.FriendService.AddFriends(new[] { profileId },
            (json, o) => UpdateFriendList(),
            (status, code, error, o) => onFriendListUpdated.Call());
    }

    public void RemoveFriend(string profileId)
    {
        BrainCloudClient.Instance.FriendService.RemoveFriends(new[] { profileId },
            (json, o) => UpdateFriendList(),
            (status, code, error, o) => onFriendListUpdated.Call());
    }

    public void UpdateSummaryData()
    {
        PlayerSummaryData summary = new PlayerSummaryData { country = countryCode ?? string.Empty };
        BrainCloudClient.Instance.PlayerStateService.UpdateSummaryFriendData(JsonWriter.Serialize(summary));
    }

    /// <summary>
    /// Saves the counters; elo is left out, since only the UpdatePlayerElo script writes it and a
    /// change may still be on its way.
    /// </summary>
    public void UpdateStatistics()
    {
        Dictionary<string, int> counters = new Dictionary<string, int>
        {
            { "timesInLobby", statistics.timesInLobby },
            { "multiplayerSoloGamesPlayed", statistics.multiplayerSoloGamesPlayed },
            { "multiplayerSoloGamesFinished", statistics.multiplayerSoloGamesFinished },
            { "multiplayerPartnershipGamesPlayed", statistics.multiplayerPartnershipGamesPlayed },
            { "multiplayerPartnershipGamesFinished", statistics.multiplayerPartnershipGamesFinished }
        };
        BrainCloudClient.Instance.PlayerStatisticsService.UpdateStatistics(JsonWriter.Serialize(counters));
    }

    public void UpdateCurrencies(BcPlayerCurrency c)
    {
        currency = c.currencyMap;
    }

    public void MultiplayerGameBegin(TrixGame.ScoringType scoreType)
    {
        if (scoreType == TrixGame.ScoringType.Solo)
            statistics.multiplayerSoloGamesPlayed++;
        else if (scoreType == TrixGame.ScoringType.Partnership)
            statistics.multiplayerPartnershipGamesPlayed++;
        UpdateStatistics();
    }

    public void MultiplayerGameEnded(TrixGame.ScoringType scoreType)
    {
        if (scoreType == TrixGame.ScoringType.Solo)
            statistics.multiplayerSoloGamesFinished++;
        else if (scoreType == TrixGame.ScoringType.Partnership)
            statistics.multiplayerPartnershipGamesFinished++;
        UpdateStatistics();
    }

    /// <summary>
    /// Publishes name, elo and the last known rankings on the Photon player at once, then again as
    /// each ranking arrives from the elo leaderboards.
    /// </summary>
    public void SetPhotonProperties()
    {
        SendPhotonProperties();

        BcLeaderboard<PlayerSummaryData>.GetLeaderboard(LeaderboardView.GlobalLeaderboard, 1, l =>
        {
            worldRanking = RankIn(l);
            SendPhotonProperties();
        });

        if (!HasCountry)
        {
            countryRanking = -1;
            return;
        }

        BcLeaderboard<PlayerSummaryData>.GetLeaderboard(string.Format(LeaderboardView.CountryLeaderboardFormat, countryCode), 1, l =>
        {
            countryRanking = RankIn(l);
            SendPhotonProperties();
        });
    }
    #endregion

    #region Private methods
    bool HasBoughtAny(params string[] productIds)
    {
        IAPDatabase iaps = IAPDatabase.Instance;
        return iaps != null && productIds.Any(iaps.HasBoughtIap);
    }

    int RankIn(BcLeaderboard<PlayerSummaryData> leaderboard)
    {
        if (leaderboard == null || leaderboard.leaderboard == null)
            return -1;
        var own = leaderboard.leaderboard.FirstOrDefault(e => e.playerId == id);
        return own == null ? -1 : own.rank;
    }

    void SendPhotonProperties()
    {
        Hashtable properties = new Hashtable();
        properties["display_name"] = playerName;
        properties["elo"] = statistics.elo;
        properties["world_ranking"] = worldRanking;
        properties["country_ranking"] = countryRanking;
        PhotonNetwork.player.SetCustomProperties(properties);
    }
    #endregion
}
