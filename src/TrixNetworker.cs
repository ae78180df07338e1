/*
 * Runs the Trix game over the network with Photon. A player's action goes as an RPC to the master
 * client (the Try methods), which checks it against its own game and sends an RPC to every client.
 * Each client turns that RPC into a GameEvent in a queue, and Update runs one event per frame, so
 * all clients apply the same actions in the same order. The master also writes the game state into
 * room custom properties after turns, plays and phase changes, and SetupGame reads them back for a
 * client that joins mid-game. The class also sets the room status, changes Elo after ranked games,
 * sends analytics and handles leaving the room.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using JsonFx.Json;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class TrixNetworker : TrixEventHandler {
  public PhotonView photonView;
  /// <summary>
  /// Reads the "st" room property, which SetStatusTo sets to "waiting", "playing" or "finished".
  /// </summary>
  public string GameStatus { get { return (string)PhotonNetwork.room.customProperties["st"]; } }

  /// <summary>
  /// Set on application quit so that OnLeftRoom does not load the Lobby scene.
  /// </summary>
  private bool isQuitting;
  /// <summary>
  /// Stops a second call to Leave from starting the LeaveRoom coroutine again.
  /// </summary>
  private bool leavingRoom;

  /// <summary>
  /// A game action received over the network, held in the queue until Update applies it to the
  /// game.
  /// </summary>
  public abstract class GameEvent {
      public abstract void Run(TrixGame game);
  }
  public class PlayCardEvent : GameEvent {
    private int playerIndex;
    private int cardId;
    /// <summary>
    /// Filled in only by Run, so that ToString can name the card; Update calls ToString after Run.
    /// </summary>
    private PlayableCard card;

    public PlayCardEvent(int playerIndex, int cardId) {
      this.playerIndex = playerIndex;
      this.cardId = cardId;
    }

    public override void Run(TrixGame game) {
      TrixPlayer tp = game.players[playerIndex];
      // Finds the card by id in game.cards; if no card matches, null is passed to PlayCard.
      this.card = game.cards.FirstOrDefault(pc => pc.id == cardId);
      game.PlayCard(tp, card);
    }

    public override string ToString() {
      return string.Format("P {0} C {1}", playerIndex, card.ToString());
    }
  }

  public class FinishedDoublingEvent : GameEvent {
    private int playerIndex;

    public FinishedDoublingEvent(int playerIndex) {
      this.playerIndex = playerIndex;
    }

    public override void Run(TrixGame game) {
      TrixPlayer tp = game.players[playerIndex];
      game.FinishedDoubling(tp);
    }
  }

  public class AutomaticGameTypeSelectionEvent : GameEvent {
    TrixGame.GameType type;

    public AutomaticGameTypeSelectionEvent(TrixGame.GameType gameType) {
      this.type = gameType;
    }

    public override void Run(TrixGame game) {
      // Sets choosingGameType before choosing. ChoseKingdomEvent does not set it, because
      // TryChoseKingdom broadcasts only while the flag is already true on the master.
      game.choosingGameType = true;
      game.ChooseGameType(type);
    }
  }

  public class ChoseKingdomEvent : GameEvent {
    TrixGame.GameType type;

    public ChoseKingdomEvent(TrixGame.GameType gameType) {
      this.type = gameType;
    }

    public override void Run(TrixGame game) {
      game.ChooseGameType(type);
    }
  }

  public class DealCardsEvent : GameEvent {
    string handsJson;
    TrixNetworker networker;

    public DealCardsEvent(string handsJson, TrixNetworker networker) {
      this.handsJson = handsJson;
      this.networker = networker;
    }

    public override void Run(TrixGame game) {
      game.ResetCards();
      // The array holds 52 ids in a row, and hand i uses indices i*13 to i*13+12. For example,
      // player 2's fifth card (j=4) is at 2*13+4=30. This matches the order in which DealCards
      // writes the hands.
      int[] hands = JsonReader.Deserialize<int[]>(handsJson);
      List<List<PlayableCard>> newHands = new List<List<PlayableCard>>();

      for (int i = 0; i < 4; i++) {
        newHands.Add(new List<PlayableCard>());
        for (int j = 0; j < 13; j++) {
          PlayableCard pc = game.cards.FirstOrDefault(c => c.id == hands[(i * 13) + j]);
          newHands[i].Add(pc);
        }
      }

      // Every client deals the same hands, the ones the master generated.
      networker.ExecuteCardDeal(newHands);
    }
  }

  public class EndDoublingPhaseEvent : GameEvent {
    public int[] doubledCards;

    public EndDoublingPhaseEvent(string doubledCardsJson) {
      // The ids are read when the RPC arrives, not when Update runs the event.
      this.doubledCards = JsonReader.Deserialize<int[]>(doubledCardsJson);
    }

    public override void Run(TrixGame game) {
      // Takes the master's list of doubled cards before ending the phase, so every client ends the
      // phase with the same doubled cards.
      game.complexSubGame.doubledCardsIndex = new List<int>(doubledCards);
      game.complexSubGame.EndDoublingPhase();
    }
  }

  /// <summary>
  /// First-in-first-out queue: the RPC handlers add to it, and Update removes one event per frame
  /// once a game exists.
  /// </summary>
  private Queue<GameEvent> events = new Queue<GameEvent>();

  private void Awake() {
    // Holds incoming Photon messages until SetupGame turns the queue back on, so no RPC is handled
    // before the game state is loaded or the start UI is shown.
    PhotonNetwork.isMessageQueueRunning = false;
  }

  private void Start() {
    // Any value of "m" other than "Solo", including a missing one, gives Partnership scoring.
    string scoreType = (string)PhotonNetwork.room.customProperties["m"];
    if (scoreType == "Solo") TrixGameView.Instance.gameType = TrixGame.ScoringType.Solo;
    else TrixGameView.Instance.gameType = TrixGame.ScoringType.Partnership;

    TrixGameView.Instance.onGameCreated += AddGamePlayed;
    // The following handlers call UpdateRoom, which only does work on the master, so that the room
    // properties keep up with the game.
    onMainGameBegin += UpdateRoom;
    onMainGameBegin += () => {
      SetStatusTo("playing");
    };
    onMainGameBegin += OnGameBegin;
    onCardsDealt += UpdateRoom;
    onTrixPlayerSkip += (TrixPlayer p) => { UpdateRoom(); };
    // b is true when Setup forwards a play from the game model and false for the local echo in
    // PlayCard, so only plays that were applied update the room.
    onTrixCardPlayed += (TrixPlayer p, PlayableCard c, bool b) => {
      if (b)
        UpdateRoom();
    };

    onComplexCardPlayed += (p, c, b) => {
      if (b)
        UpdateRoom();
    };

    onTrixPlayerTurn += (p) => { UpdateRoom(); };
    onComplexPlayerTurn += (p) => { UpdateRoom(); };

    onAnyGameEnded += UpdateRoom;
    onComplexDoublingBegin += UpdateRoom;
    // Only the master deals. Other clients get their hands through DealCardsRPC.
    onMainGameBegin += CheckDealCards;
    onMainGameEnded += OnGameEnd;
    
    // SetupGame runs 0.33 seconds later, after all these handlers are in place. The message queue
    // stays paused until then.
    Invoke("SetupGame", 0.33f);    
  }
  
  private void AddGamePlayed(TrixEventHandler handler)
  {
	  Debug.Log("CREATED!");
	  // Records the start of the game on the active profile, using the game's scoring type.
	  PlayerProfile.ActiveProfile.MultiplayerGameBegin(game.scoreType);
  }
  
  private void OnGameBegin()
  {
	if (PhotonNetwork.isMasterClient)
	{
		AnalyticsController.OnMultiplayerGameStarts();
	}
  }
  
  /// <summary>
  /// Marks the room finished. On the master it sends analytics, changes Elo only in a ranked game
  /// where more than one player is still in the room, then closes and hides the room. Every client
  /// records the end of the game on its profile.
  /// </summary>
  private void OnGameEnd()
  {
    SetStatusTo("finished");

    if (PhotonNetwork.isMasterClient) {
        AnalyticsController.OnMultiplayerGameEnds(PhotonNetwork.room.playerCount);
        if (IsRankedGame()) {
            // ELO STUFF
            if (!IsLastPlayer()) {
                ChangePlayersElo();
            }
        }
        PhotonNetwork.room.open = false;
        PhotonNetwork.room.visible = false;
    }

    PlayerProfile.ActiveProfile.MultiplayerGameEnded(game.scoreType);
  }

  /// <summary>
  /// Runs on the master. Winners are matched to Photon players by seat index, and seats with no
  /// Photon player give null, which is removed. Each result becomes an EloChange built from the
  /// player's "elo" property: an elo of 1200 with a change of -16 gives oldElo 1200 and newElo
  /// 1184. Each player is sent their own change, then the whole list goes to everyone.
  /// </summary>
  private void ChangePlayersElo() {
      List<PhotonPlayer> allPlayers = new List<PhotonPlayer>(PhotonNetwork.playerList);
      List<PhotonPlayer> winnerPlayers =
          game.winners.Select(w => NetworkedPlayerController.Instance.photonPlayers[w.playerIndex]).ToList();
      winnerPlayers.RemoveAll(x => x == null);
      List<EloChange> changes = new List<EloChange>();

      Dictionary<PhotonPlayer, int> results = EloController.Instance.CalculateEloChange(allPlayers, winnerPlayers);

      foreach (PhotonPlayer player in results.Keys) {
          EloChange change = new EloChange {
              profileId = player.name,
              newElo = (int)player.customProperties["elo"] + results[player],
              oldElo = (int)player.customProperties["elo"]
          };
          // Sent only to that player, so each client changes just its own Elo.
          photonView.RPC("ChangeElo", player, results[player]);
          changes.Add(change);
      }
      photonView.RPC("GetEloChanges", PhotonTargets.All, JsonWriter.Serialize(changes));
      
  }

  [PunRPC]
  private void ChangeElo(int diff) {
      EloController.Instance.ModifyElo(diff);
  }

  [PunRPC]
  private void GetEloChanges(string changesJson) {
      Debug.Log("Received elo changes");
      Debug.Log(changesJson);
      EloChange[] changes = JsonReader.Deserialize<EloChange[]>(changesJson);
      EloChangeWindow.Instance.Setup(changes.ToList());
  }

  private void SetStatusTo(string status) {
    // Sends only the "st" key, so the other room properties stay as they are.
    Hashtable roomProperties = new Hashtable();
    roomProperties["st"] = status;
    PhotonNetwork.room.SetCustomProperties(roomProperties);
  }

  private void CheckDealCards() {
    if (PhotonNetwork.isMasterClient) {
      DealCards();
    }
  }

  /// <summary>
  /// Master only. Stores the three JSON exports under "game", "trix_sub_game" and
  /// "complex_sub_game", which SetupGame loads for clients joining a game in progress.
  /// </summary>
  private void UpdateRoom() {
    if (PhotonNetwork.isMasterClient) {
      Hashtable properties = new Hashtable();
      properties["game"] = game.ExportGame();
      properties["trix_sub_game"] = game.ExportTrixSubgame();
      properties["complex_sub_game"] = game.ExportComplexSubgame();
      PhotonNetwork.room.SetCustomProperties(properties);
    }
  }

  private void SetupGame() {
    string status = (string)PhotonNetwork.room.customProperties["st"];

    // "waiting" shows the start UI and "playing" loads the stored state. Any other status,
    // including none, makes the master set "waiting" and show the UI; other clients show nothing.
    switch (status) {
      case "waiting":
        StartGameUI.Instance.gameObject.SetActive(true);
        break;
      case "playing":
        string gameJson = PhotonNetwork.room.customProperties["game"] as string;
        string trixSubGameJson = PhotonNetwork.room.customProperties["trix_sub_game"] as string;
        string complexSubGameJson = PhotonNetwork.room.customProperties["complex_sub_game"] as string;

        TrixGameView.Instance.LoadGame(gameJson, trixSubGameJson, complexSubGameJson);
        break;
      default:
        if (PhotonNetwork.isMasterClient) {
          SetStatusTo("waiting");
          StartGameUI.Instance.gameObject.SetActive(true);
        }
        break;
    }
    // Turned back on only at the end, so RPCs that were held back run against a game that is
    // already set up.
    PhotonNetwork.isMessageQueueRunning = true;
  }

  /// <summary>
  /// Connects the game model's events to this handler's events. Card plays and doubles are fired
  /// with true, which the handlers in Start use to tell them from local echoes.
  /// </summary>
  public override void Setup(TrixGame tg) {
    base.Setup(tg);
    tg.onGameBegin += () => { FireEvent(onMainGameBegin); };
    tg.onCardsDealt += () => { FireEvent(onCardsDealt); };
    tg.onGameEnded += () => { FireEvent(onMainGameEnded); };
    tg.onAnyGameEnded += () => { FireEvent(onAnyGameEnded); };
    tg.onKingdomChosen += () => { FireEvent(onKingdomChosen); };
    tg.onKingdomChoice += (TrixPlayer p) => { FireEvent(onKingdomChoice, p); };

    tg.trixSubGame.onGameBegin += () => { FireEvent(onTrixGameBegin); };
    tg.trixSubGame.onGameEnded += () => { FireEvent(onTrixGameEnded); };
    tg.trixSubGame.onCardReveal += () => { FireEvent(onTrixCardReveal); };
    tg.trixSubGame.onPlayerTurn += (p) => { FireEvent(onTrixPlayerTurn, p); };
    tg.trixSubGame.onPlayerSkip += (p) => { FireEvent(onTrixPlayerSkip, p); };
    tg.trixSubGame.onCardPlayed += (p, c) => { FireEvent(onTrixCardPlayed, p, c, true); };

    tg.complexSubGame.onGameBegin += () => { FireEvent(onComplexGameBegin); };
    tg.complexSubGame.onGameEnded += () => { FireEvent(onComplexGameEnded); };
    tg.complexSubGame.onDoublingBegin += () => { FireEvent(onComplexDoublingBegin); };
    tg.complexSubGame.onDoublingEnded += () => { FireEvent(onComplexDoublingEnded); };
    tg.complexSubGame.onPlayerTurn += (p) => { FireEvent(onComplexPlayerTurn, p); };
    tg.complexSubGame.onTrickCleared += (t) => { FireEvent(onComplexTrickCleared, t); };
    tg.complexSubGame.onCardPlayed += (p, c) => { FireEvent(onComplexCardPlayed, p, c, true); };
    tg.complexSubGame.onDoubledCard += (p, c) => { FireEvent(onComplexDoubledCard, p, c, true); };
  }

  // MASTER CLIENT RPC METHODS
  [PunRPC]
  private void TryFinishedDoubling(int playerIndex) {
    TrixPlayer tp = game.players[playerIndex];
    photonView.RPC("FinishedDoublingRPC", PhotonTargets.All, playerIndex);
  }

  [PunRPC]
  private void TryPlayCard(int playerIndex, int cardID) {
    
    TrixPlayer tp = game.players[playerIndex];
    PlayableCard c = game.cards.FirstOrDefault(pc => pc.id == cardID);
    if (c == null) return;
    if (game.IsValidPlay(tp, c)) {
      // PhotonTargets.All includes the master, so the master also applies the play through its own
      // queue.
      photonView.RPC("PlayCardRPC", PhotonTargets.All, playerIndex, cardID);
    }
  }

  // OTHER CLIENTS RPC METHODS

  [PunRPC]
  private void FinishedDoublingRPC(int playerIndex) {
    // The event is still queued; Update leaves it waiting until a game exists.
    if (game == null) Debug.LogWarning("Queued with game == null");
    events.Enqueue(new FinishedDoublingEvent(playerIndex));
  }

  [PunRPC]
  private void PlayCardRPC(int playerIndex, int cardId) {
    if (game == null) Debug.LogWarning("Queued with game == null");
    events.Enqueue(new PlayCardEvent(playerIndex, cardId));
  }

  [PunRPC]
  private void TryChoseKingdom(int gameTypeInt) {
    // Broadcasts the choice only while the master's game is choosing a game type.
    if (game.choosingGameType) {
      photonView.RPC("ChoseKingdomRPC", PhotonTargets.All, gameTypeInt);
    }
  }
  [PunRPC]
  private void AutomaticGameTypeSelectionRPC(int gameTypeInt) {
    if (game == null) Debug.LogWarning("Queued with game == null");
    events.Enqueue(new AutomaticGameTypeSelectionEvent((TrixGame.GameType)gameTypeInt));
  }

  [PunRPC]
  private void ChoseKingdomRPC(int gameTypeInt) {
    if (game == null) Debug.LogWarning("Queued with game == null");
    events.Enqueue(new ChoseKingdomEvent((TrixGame.GameType)gameTypeInt));
  }

  [PunRPC]
  private void EndDoublingPhaseRPC(string doubledCardsJson) {
    if (game == null) Debug.LogWarning("Queued with game == null");
    events.Enqueue(new EndDoublingPhaseEvent(doubledCardsJson));
  }

  [PunRPC]
  private void DealCardsRPC(string handsJson) {
    if (game == null) Debug.LogWarning("Queued with game == null");
    events.Enqueue(new DealCardsEvent(handsJson, this));
  }

  // PUBLIC OVERRIDES
  public override void AutomaticGameTypeSelection(TrixGame.GameType gameType) {
    if (PhotonNetwork.isMasterClient) {
      // AllViaServer routes the call through the server, so every client, the master included,
      // gets it in the server's order.
      photonView.RPC("AutomaticGameTypeSelectionRPC", PhotonTargets.AllViaServer, (int)gameType);
    }
  }
  public override void FinishedDoubling(TrixPlayer tp) {
    // Sends the request to the master, which passes it on to everyone through FinishedDoublingRPC.
    photonView.RPC("TryFinishedDoubling", PhotonTargets.MasterClient, tp.playerIndex);
  }

  /// <summary>
  /// Asks the master to play the card. A client that is not the master fires a local card-played
  /// event with false right away, before the broadcast play arrives; the master does not fire this
  /// echo.
  /// </summary>
  public override void PlayCard(TrixPlayer p, PlayableCard c) {
    photonView.RPC("TryPlayCard", PhotonTargets.MasterClient, p.playerIndex, c.id);
    if (!PhotonNetwork.isMasterClient) {
      if (game.CurrentGameType == TrixGame.GameType.Complex) {
        FireEvent(onComplexCardPlayed, p, c, false);
      } else {
        FireEvent(onTrixCardPlayed, p, c, false);
      }
    }
  }

  /// <summary>
  /// Master only. The 4 hands of 13 ids are written one hand after another into one list of 52, the
  /// layout that DealCardsEvent reads.
  /// </summary>
  public override void DealCards() {
    if (PhotonNetwork.isMasterClient) {
      List<List<PlayableCard>> hands = game.GenerateHands();
      List<int> ids = new List<int>();

      foreach (List<PlayableCard> hand in hands) {
        ids.AddRange(hand.Select(pc => pc.id));
      }
      photonView.RPC("DealCardsRPC", PhotonTargets.All, JsonWriter.Serialize(ids));
    }
  }

  public override void ChoseKingdom(TrixGame.GameType t) {
    photonView.RPC("TryChoseKingdom", PhotonTargets.MasterClient, (int)t);
  }

  public override void EndDoublingPhase() {
    if (PhotonNetwork.isMasterClient) {
      // Sends the master's list of doubled cards, which EndDoublingPhaseEvent puts on every
      // client.
      photonView.RPC("EndDoublingPhaseRPC", PhotonTargets.All, JsonWriter.Serialize(game.complexSubGame.doubledCardsIndex));
    }
  }
  /// <summary>
  /// When a next game type is set, deals right away. Otherwise it advances the kingdom and deals
  /// only if gameStarted is still true. DealCards does nothing on clients that are not the master.
  /// </summary>
  public override void NextGame() {
    if (game.nextGameType.HasValue) {
      DealCards();
    } else {
      game.AdvanceKingdom();
      if (game.gameStarted) {
        DealCards();
      }
    }
  }


  /// <summary>
  /// Runs at most one event per frame, and only once a game exists.
  /// </summary>
  private void Update() {
    if (game != null && events.Count > 0) {
      GameEvent gameEvent = events.Dequeue();
      gameEvent.Run(game);
      Debug.Log("Playing event " + gameEvent.GetType() + " " + gameEvent.ToString());
    }
  }

  // UI METHODS
  public void BeginGame() {
    StartGameUI.Instance.Disable();
    if (TrixGameView.Instance.gameType == TrixGame.ScoringType.Partnership) {
      PartnerSelectionController.Instance.StartPartnerSelection();
    } else {
      Debug.Log("Called!");
      TrixGameView.Instance.CreateGame();
    }
  }

  /// <summary>
  /// A ranked game in progress with other players still in the room asks for confirmation first; in
  /// any other case the player leaves at once.
  /// </summary>
  public override void Exit() {
    if (game != null && game.gameStarted && IsRankedGame() && !IsLastPlayer()) {
        LeaveGamePopup.instance.ShowExit(this);
    } else {
      Leave();
    }
  }

  public void Leave() {
    if (!leavingRoom) StartCoroutine("LeaveRoom");
  }

  /// <summary>
  /// Tells everyone the player is leaving. Leaving a ranked game in progress while others remain
  /// costs kFactor Elo. After 0.33 seconds it clears Lobby.previousRoom, leaves the room and logs
  /// the round, or -1 when there is no game.
  /// </summary>
  private IEnumerator LeaveRoom() {
    leavingRoom = true;

    photonView.RPC("OnExitAnnouncement", PhotonTargets.All);
    if (game != null && game.gameStarted && IsRankedGame() && !IsLastPlayer()) {
        EloController.Instance.ModifyElo(-EloController.Instance.kFactor);
    }

    yield return new WaitForSeconds(0.33f);
    Lobby.previousRoom = String.Empty;
    PhotonNetwork.LeaveRoom();

    int round = game != null ? game.CurrentRound : -1;
    AnalyticsController.OnGameLeave("multiplayer", round);
  }

  public void LeaveGame() {
    Exit();
  }
  public void OnApplicationQuit() {
    // Set before disconnecting so that OnLeftRoom does not load the Lobby.
    isQuitting = true;
    PhotonNetwork.Disconnect();
  }

  public void OnApplicationPause(bool pause) {
    // Disconnects on pause; nothing here reconnects on resume.
    if (pause)
      PhotonNetwork.Disconnect();
  }

  /// <summary>
  /// Photon callback after leaving the room. It goes back to the Lobby unless the application is
  /// quitting.
  /// </summary>
  void OnLeftRoom() {
    if (!isQuitting)
      UnityEngine.SceneManagement.SceneManager.LoadScene("Lobby");
  }

  public override bool IsRankedGame() {
      // Reads "rr" as an int and casts it to RoomRank; every rank except Unranked counts as
      // ranked.
      Lobby.RoomRank rank = (Lobby.RoomRank)(int)PhotonNetwork.room.customProperties["rr"];
      if (rank == Lobby.RoomRank.Unranked) return false;
      return true;
  }

  private bool IsLastPlayer() {
      // The count includes this player, so it is 1 when no other player remains in the room.
      return PhotonNetwork.room.playerCount == 1;
  }
}
