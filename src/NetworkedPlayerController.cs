// <summary>NetworkedPlayerController Class</summary>
using System;
using System.Collections.Generic;
using System.Linq;
using BitStrap;
using I2.Loc;
using JsonFx.Json;
using UnityEngine;

/// <summary>NetworkedPlayerController</summary>
public class NetworkedPlayerController : Singleton<NetworkedPlayerController>
{
    public int mySpot = -1;

    /// <summary>
    /// Builds a new list on every read, one display name per seat in `photonPlayers` order, with an
    /// empty string for a seat that has no player.
    /// </summary>
    public List<string> PlayerNames
    {
        get
        {
            return this.photonPlayers
                .Select(x => this.GetPhotonPlayerDisplayName(x))
                .ToList();
        }
    }

    public PhotonView photonView;
    /// <summary>
    /// Seat-indexed names of the occupants, where an empty string marks a free seat. `Start`
    /// creates four entries. The master edits this list, and other clients overwrite theirs from
    /// its broadcast in `OnPlayerChange`.
    /// </summary>
    public List<string> players;
    /// <summary>
    /// Runs parallel to `players`: the same seat index gives the `PhotonPlayer` object, or null for
    /// a free seat.
    /// </summary>
    public List<PhotonPlayer> photonPlayers;

    /// <summary>
    /// Seats held for players who left while seated, so `FindSpot` can return each one to their old
    /// seat. On the master, `Update` counts down each entry's time and drops it when that time runs
    /// out.
    /// </summary>
    private List<WaitingListEntry> waitingList = new List<WaitingListEntry>();
    /// <summary>
    /// Names of players that sent `OnExitAnnouncement`. `AddToWaitingList` uses one up in place of
    /// holding a seat for that player.
    /// </summary>
    private List<string> exitAnnouncements = new List<string>();
    /// <summary>
    /// Four bot names indexed by seat, shown for any seat with no player.
    /// </summary>
    private List<CustomString> defaultNames = new List<CustomString>();
    private TrixNetworker trixNetworker;
    /// <summary>
    /// Set on non-master clients in `SetupGame` and cleared by the first `OnPlayerChange`, so
    /// `OnPlayerSync` runs once.
    /// </summary>
    private bool waitingForPlayersSync;

    private string GetPhotonPlayerDisplayName(PhotonPlayer p)
    {
        if (p == null)
        {
            return string.Empty;
        }

        // The property is cast directly, so a value that is not a string throws an
        // `InvalidCastException`.
        string name = (string)p.customProperties["display_name"];
        var displayName = (CustomString)name;
        return displayName.String;
    }

    /// <summary>
    /// The four empty seats must exist before `SetupGame`, because `AssignSpot` reads `players` by
    /// index.
    /// </summary>
    private void Start()
    {
        this.trixNetworker = this.GetComponent<TrixNetworker>();

        if (this.photonView == null)
        {
            this.photonView = this.GetComponent<PhotonView>();
        }

        this.players = new List<string> { string.Empty, string.Empty, string.Empty, string.Empty };
        this.photonPlayers = new List<PhotonPlayer> { null, null, null, null };

        if (PhotonNetwork.isMasterClient)
        {
            // The counts come from localization strings, and `int.Parse` throws if they are not
            // numeric. Each list holds the indices 0 to count-1 and is a pool that names are drawn
            // from without replacement.
            var last_male = int.Parse(ScriptLocalization.Get("NAMES/MALE_COUNT"));
            var last_female = int.Parse(ScriptLocalization.Get("NAMES/FEMALE_COUNT"));
            var numbers_male = new List<int>();
            var numbers_female = new List<int>();

            for (int i = 0; i < last_male; ++i)
            {
                numbers_male.Add(i);
            }

            for (int i = 0; i < last_female; ++i)
            {
                numbers_female.Add(i);
            }

            // Seats 0 to 3 get female, male, female, male names. Two names are drawn from each
            // pool, so each count must be at least 2, or the second draw indexes an empty list.
            this.defaultNames.Add(this.GetRandomName(numbers_female, "NAMES/FEMALE_NAME_{0:00}"));
            this.defaultNames.Add(this.GetRandomName(numbers_male, "NAMES/MALE_NAME_{0:00}"));
            this.defaultNames.Add(this.GetRandomName(numbers_female, "NAMES/FEMALE_NAME_{0:00}"));
            this.defaultNames.Add(this.GetRandomName(numbers_male, "NAMES/MALE_NAME_{0:00}"));

            var roomProperties = new ExitGames.Client.Photon.Hashtable();
            // Stored as JSON in the `bot_names` room property so that non-master clients rebuild
            // the same names in `SetDefaultNames`.
            roomProperties["bot_names"] = JsonWriter.Serialize(this.defaultNames);
            PhotonNetwork.room.SetCustomProperties(roomProperties);
        }
        else
        {
            var namesJson = (string)PhotonNetwork.room.customProperties["bot_names"];
            this.SetDefaultNames(namesJson);
        }

        this.SetupGame();
    }

    /// <summary>
    /// The integer `Random.Range` excludes its upper bound, so `pos` is always a valid index. For
    /// example, pool {0,1,2} with pos 1 formats as `NAMES/MALE_NAME_01`. Removing 1 from the pool
    /// keeps later names from the same pool distinct.
    /// </summary>
    private CustomString GetRandomName(List<int> numbers, string format)
    {
        var pos = UnityEngine.Random.Range(0, numbers.Count);
        var format_result = string.Format(format, numbers[pos]);
        numbers.RemoveAt(pos);
        return new CustomString() { data = ScriptLocalization.Get(format_result) };
    }

    /// <summary>
    /// The master takes seat 0, hands view slots 1 to 3 to AI and publishes the room counts. Other
    /// clients wait for the first seat list.
    /// </summary>
    private void SetupGame()
    {
        if (PhotonNetwork.isMasterClient)
        {
            this.AssignSpot(PhotonNetwork.player, 0);
            for (int i = 1; i < 4; ++i)
            {
                TrixGameView.Instance.players[i].playerType = TrixPlayerView.Type.AI;
                Debug.Log("Setting as AI!");
            }

            this.UpdateRoomProperties();
        }
        else
        {
            this.waitingForPlayersSync = true;
        }
    }

    /// <summary>
    /// When the first seat list arrives on a non-master client, view slots 1 to 3 become remote.
    /// Later `AssignSpotRPC` and `RemoveFromSpot` calls adjust single slots.
    /// </summary>
    private void OnPlayerSync()
    {
        for (int i = 1; i < 4; ++i)
        {
            Debug.Log("Setting as remote!");
            TrixGameView.Instance.players[i].playerType = TrixPlayerView.Type.Remote;
        }

        this.waitingForPlayersSync = false;
    }

    /// <summary>
    /// Runs on every client, but `AssignSpot` returns at once unless this is the master, so only
    /// the master's seat choice takes effect.
    /// </summary>
    private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        Debug.Log("Someone Joined");
        Debug.Log("Assigning!");

        this.AssignSpot(newPlayer, this.FindSpot(newPlayer));
    }

    /// <summary>
    /// The master looks up the leaver's seat by name and ignores players who had no seat. The seat
    /// is held for the leaver before `RemoveFromSpot` frees it and hands it to a bot.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer)
    {
        Debug.Log("Someone Left");

        if (PhotonNetwork.isMasterClient)
        {
            var spotIndex = this.players.IndexOf(oldPlayer.name);
            if (spotIndex == -1)
                return;
            this.photonView.RPC("AddToWaitingList", PhotonTargets.All, oldPlayer.name, spotIndex);
            this.photonView.RPC("RemoveFromSpot", PhotonTargets.All, oldPlayer.name, spotIndex);
        }
    }

    /// <summary>
    /// Makes `p1` and `p2` partners by moving `p2`'s occupant into the seat opposite `p1`,
    /// (p1+2)%4, and the previous occupant of that seat into `p2`. Example: p1=1, p2=0 gives
    /// p2Spot=3, so the players at seats 0 and 3 trade places. Only the ordered pairs (0,2) and
    /// (1,3) are treated as already matched. Seat changes happen only on the master, through
    /// `AssignSpot`.
    /// </summary>
    public void SetPartners(int p1, int p2)
    {
        if ((p1 == 0 && p2 == 2) || (p1 == 1 && p2 == 3)) //Same
        {
            Debug.Log("No Place change required");
            return;
        }

        var p2Spot = (p1 + 2) % 4;
        var indexes = new List<int> { 0, 1, 2, 3 };
        // A snapshot of each seat's player, taken before any seat changes. A seat holds null when
        // it is empty or its name is not in the current player list.
        var photonPlayersL = indexes.Select(i => PhotonNetwork.playerList.FirstOrDefault(p => p.name == this.players[i])).ToList();
        // Cleared first because `AssignSpot` refuses an occupied seat.
        this.players[p2Spot] = string.Empty;
        if (photonPlayersL[p2] != null)
            this.AssignSpot(photonPlayersL[p2], p2Spot);
        // If both seats were filled, the two players swap. If only p2Spot was filled, that player
        // moves to `p2` and p2Spot is freed for a bot. If only `p2` was filled, the branch below
        // frees `p2` after its player moves.
        if (photonPlayersL[p2Spot] != null)
        {
            this.players[p2] = string.Empty;
            this.AssignSpot(photonPlayersL[p2Spot], p2);
            if (photonPlayersL[p2] == null)
                this.photonView.RPC("RemoveFromSpot", PhotonTargets.All, photonPlayersL[p2Spot].name, p2Spot);
        }
        else if (photonPlayersL[p2] != null)
        {
            this.photonView.RPC("RemoveFromSpot", PhotonTargets.All, photonPlayersL[p2].name, p2);
        }
    }

    /// <summary>
    /// A returning player with a waiting-list entry gets the reserved seat back, and the master
    /// broadcasts removal of the entry. Anyone else gets the lowest empty seat that no entry
    /// reserves. It returns -1 when every seat is taken or reserved, and `AssignSpot` ignores that
    /// value.
    /// </summary>
    private int FindSpot(PhotonPlayer newPlayer)
    {
        if (this.waitingList.Any(x => x.name == newPlayer.name))
        {
            var res = this.waitingList.First(x => x.name == newPlayer.name);
            if (PhotonNetwork.isMasterClient)
            {
                this.photonView.RPC("RemoveFromWaitingList", PhotonTargets.All, newPlayer.name);
            }

            return res.slot;
        }

        for (int i = 0; i < 4; ++i)
        {
            if (string.IsNullOrEmpty(this.players[i]))
            {
                var unreserved = this.waitingList.All(x => x.slot != i);
                if (unreserved)
                {
                    return i;
                }
            }
        }

        Debug.LogError("More players than spots in the room!");
        return -1;
    }

    /// <summary>
    /// On the master only, and only for a free seat, this tells every client to update its views,
    /// records the player and broadcasts the seat list. It then refreshes the room counts. Once all
    /// four seats are filled while the game status is `waiting`, it starts the game on all clients.
    /// </summary>
    private void AssignSpot(PhotonPlayer player, int spotIndex)
    {
        // An index other than -1 must lie in 0..3, or `players[spotIndex]` throws.
        if (!PhotonNetwork.isMasterClient || spotIndex == -1 || !string.IsNullOrEmpty(this.players[spotIndex]))
            return;

        Debug.Log(string.Format("Assigning spot {1} to Player {0}", player.name, spotIndex));
        this.photonView.RPC("AssignSpotRPC", PhotonTargets.All, player, spotIndex);

        this.UpdatePlayer(spotIndex, player);
        this.UpdateRoomProperties();
        if (this.players.All(p => !string.IsNullOrEmpty(p)) && this.trixNetworker.GameStatus == "waiting")
        {
            this.photonView.RPC("StartGame", PhotonTargets.All);
        }
    }

    [PunRPC]
    private void StartGame()
    {
        this.trixNetworker.BeginGame();
    }

    [PunRPC]
    private void AssignSpotRPC(PhotonPlayer player, int spotIndex)
    {
        if (player == PhotonNetwork.player)
        {
            TrixGameView.Instance.players[0].playerType = TrixPlayerView.Type.Local;
            this.mySpot = spotIndex;
        }
        else
        {
            var index = TrixGameView.Instance.SpotToIndex(spotIndex);
            Debug.Log("Setting as remote on assign!");
            TrixGameView.Instance.players[index].playerType = TrixPlayerView.Type.Remote;
        }

        if (player == PhotonNetwork.player)
        {
            TrixGameView.Instance.SetPointOfView(spotIndex);
        }
    }

    [PunRPC]
    private void RemoveFromSpot(string player, int spotIndex)
    {
        var index = TrixGameView.Instance.SpotToIndex(spotIndex);

        Debug.Log(string.Format("{0} {1} {2}",
            spotIndex,
            index,
            TrixGameView.Instance.playerPointOfView));
        Debug.Log("Setting as remote on remove!");
        var type = TrixPlayerView.Type.Remote;
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("Im the master, changing " + TrixGameView.Instance.players[index].name + " to AI!");
            type = TrixPlayerView.Type.AI;
            this.UpdatePlayer(spotIndex, null, true);
        }

        TrixGameView.Instance.players[index].playerType = type;
        if (PhotonNetwork.isMasterClient && this.trixNetworker.game != null)
        {
            var gamePlayerIndex = this.trixNetworker.game.CurrentGamePlayer.playerIndex;
            Debug.Log(string.Format("CPI {0} | RealSpot {1} | ChoosingGame {2}",
                gamePlayerIndex,
                index,
                this.trixNetworker.game.choosingGameType.ToString()));
            if (gamePlayerIndex == spotIndex)
            {
                if (this.trixNetworker.game.choosingGameType)
                {
                    TrixGameView.Instance.players[index].OnKingdomChoice();
                }
                else
                {
                    TrixGameView.Instance.players[index].OnTurnBegin();
                }
            }
        }
    }

    /// <summary>
    /// Writes both seat lists. When `update` is true, the whole name array goes to all clients as
    /// JSON, and `OnPlayerChange` rebuilds their lists from it.
    /// </summary>
    private void UpdatePlayer(int spotIndex, PhotonPlayer player, bool update = true)
    {
        this.photonPlayers[spotIndex] = player;
        this.players[spotIndex] = (player == null) ? string.Empty : player.name;
        if (update)
        {
            this.photonView.RPC("OnPlayerChange", PhotonTargets.All, JsonWriter.Serialize(this.players));
        }
    }

    /// <summary>
    /// Only the new master acts here. It walks its view slots and maps each one to a seat as
    /// (pointOfView + i) % 4; for example, pointOfView 2 with i=1 gives seat 3. Empty seats become
    /// AI so this client now drives them, and the seat holding the current turn gets its choice or
    /// turn restarted.
    /// </summary>
    private void OnMasterClientSwitched(PhotonPlayer newMc)
    {
        if (PhotonNetwork.isMasterClient)
        {
            int cpi = -1;

            if (this.trixNetworker.game != null)
            {
                cpi = this.trixNetworker.game.CurrentGamePlayer.playerIndex;
            }

            Debug.Log("Master client switch");
            Debug.Log("CPI is " + cpi);

            for (var i = 0; i < 4; ++i)
            {
                int spotIndex = (TrixGameView.Instance.playerPointOfView + i) % 4;
                Debug.Log(string.Format("Slot {0} has realSpot {2} and player {1}", i, this.players[spotIndex], spotIndex));
                if (string.IsNullOrEmpty(this.players[spotIndex]))
                {
                    TrixGameView.Instance.players[i].playerType = TrixPlayerView.Type.AI;
                }

                if (cpi == spotIndex && this.trixNetworker != null && this.trixNetworker.game != null)
                {
                    if (this.trixNetworker.game.choosingGameType)
                    {
                        TrixGameView.Instance.players[i].OnKingdomChoice();
                    }
                    else
                    {
                        TrixGameView.Instance.players[i].OnTurnBegin();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts four empty entries in place, then copies the data of the first four parsed names in the
    /// master's seat order. The JSON must therefore hold at least four names.
    /// </summary>
    private void SetDefaultNames(string namesJson)
    {
        Debug.Log("=============NAMES");
        Debug.Log(namesJson);
        var botNames = JsonReader.Deserialize<CustomString[]>(namesJson);
        this.defaultNames.Add((CustomString)(string.Empty));
        this.defaultNames.Add((CustomString)(string.Empty));
        this.defaultNames.Add((CustomString)(string.Empty));
        this.defaultNames.Add((CustomString)(string.Empty));
        for (int i = 0; i < 4; ++i)
        {
            this.defaultNames[i].data = botNames[i].data;
        }
    }

    [PunRPC]
    private void OnPlayerChange(string namesJson)
    {
        var names = JsonReader.Deserialize<string[]>(namesJson);
        for (int i = 0; i < 4; ++i)
        {
            this.players[i] = names[i];
            this.photonPlayers[i] = PhotonNetwork.playerList.FirstOrDefault(p => p.name == names[i]);
        }

        if (this.waitingForPlayersSync)
        {
            this.OnPlayerSync();
        }
    }

    /// <summary>
    /// `np` adds held seats to connected players, so seats of players who left still count as
    /// taken; for example, 3 connected and 1 waiting gives 4. `pl` lists the names that hold those
    /// seats.
    /// </summary>
    private void UpdateRoomProperties()
    {
        var roomProperties = new ExitGames.Client.Photon.Hashtable();

        // NP - Player Count
        roomProperties["np"] = PhotonNetwork.room.playerCount + this.waitingList.Count;
        roomProperties["pl"] = this.waitingList.Select(x => x.name).ToArray();
        PhotonNetwork.room.SetCustomProperties(roomProperties);
    }

    [PunRPC]
    private void OnExitAnnouncement(PhotonMessageInfo info)
    {
        this.exitAnnouncements.Add(info.sender.name);
    }

    [PunRPC]
    private void AddToWaitingList(string player, int spotIndex)
    {
        if (this.exitAnnouncements.Contains(player))
        {
            this.exitAnnouncements.Remove(player);
            this.UpdateRoomProperties();
            return;
        }

        this.waitingList.Add(new WaitingListEntry(player, spotIndex));
        this.UpdateRoomProperties();
    }

    [PunRPC]
    private void RemoveFromWaitingList(string playerName)
    {
        this.waitingList.RemoveAll(wle => wle.name == playerName);
        this.UpdateRoomProperties();
    }

    /// <summary>
    /// Works only while a game exists. Each frame it copies names into the game's players, using
    /// the bot name for empty seats. On the master it also counts down held seats.
    /// </summary>
    private void Update()
    {
        if (this.trixNetworker.game != null)
        {
            for (int i = 0; i < 4; ++i)
            {
                this.trixNetworker.game.players[i].playerName = string.IsNullOrEmpty(this.players[i]) ? this.defaultNames[i].String : this.PlayerNames[i];
                // The raw name is the bot name's `data`, or the player's unconverted
                // `display_name` property.
                this.trixNetworker.game.players[i].playerRawName = this.photonPlayers[i] == null ? this.defaultNames[i].data : this.photonPlayers[i].customProperties["display_name"] as string;
            }

            if (PhotonNetwork.isMasterClient)
            {
                // Expired entries are gathered first because the removal RPC changes
                // `waitingList`, and a list cannot change during the `foreach`.
                var toRemove = new List<WaitingListEntry>();
                foreach (var entry in this.waitingList)
                {
                    entry.timeLeft -= Time.deltaTime;
                    if (entry.timeLeft < 0.0f)
                    {
                        toRemove.Add(entry);
                    }
                }

                foreach (var entry in toRemove)
                {
                    this.photonView.RPC("RemoveFromWaitingList", PhotonTargets.All, entry.name);
                }
            }
        }
    }
}
