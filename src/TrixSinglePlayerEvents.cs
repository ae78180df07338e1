/*
 * Runs the Trix game on one device. Player actions go straight to the local TrixGame with no
 * queue, game model events are passed on through FireEvent, cards are dealt when the main game
 * begins, and the game is saved to PlayerPrefs when the app loses focus or the player exits. It
 * also shows interstitials and sends analytics.
 */
using UnityEngine;

public class TrixSinglePlayerEvents : TrixEventHandler {

  // Use this for initialization
  void Start () {
        
  }

 
  public override void Setup(TrixGame tg) {
    // Seat 0 is the local player's point of view, set before base.Setup runs; seat 0 also takes
    // the profile's names below.
    TrixGameView.Instance.SetPointOfView(0);
    base.Setup(tg);
    // Added before the model's onGameBegin is connected, so dealing and analytics run when the
    // main game begins.
    onMainGameBegin += this.DealCards;
    onMainGameBegin += OnGameBegin;
    tg.onGameBegin += () => { FireEvent(onMainGameBegin); };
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

    onAnyGameEnded += ShowAd;
    onMainGameEnded += OnGameEnded;

    tg.players[0].playerName = PlayerProfile.ActiveProfile.DisplayName;
    tg.players[0].playerRawName = PlayerProfile.ActiveProfile.playerName;

  }
  
  private void ShowAd()
  {
    // Shows an interstitial when dealsCount is a multiple of 4, such as 4 or 8, and also when it
    // is 0.
    if (game.dealsCount % 4 == 0)
    {
      InterstitialsController.Instance.SinglePlayerMiddle();
    }
  }
  
  private void OnGameBegin()
  {
  	AnalyticsController.OnSinglePlayerBegin(game);
  }
  
  private void OnGameEnded()
  {
    AnalyticsController.OnSinglePlayerFinish(game);
    // Removes only the "Game" key; "TrixSubGame" and "ComplexSubGame" stay stored.
    PlayerPrefs.DeleteKey("Game");
    InterstitialsController.Instance.SinglePlayerFinished();
  }

  /// <summary>
  /// Stores the three JSON exports under "Game", "TrixSubGame" and "ComplexSubGame".
  /// </summary>
  private void SaveGame() {
    string gameJson = game.ExportGame();
    string trixSubGameJson = game.ExportTrixSubgame();
    string complexSubGameJson = game.ExportComplexSubgame();
    PlayerPrefs.SetString("Game", gameJson);
    PlayerPrefs.SetString("TrixSubGame", trixSubGameJson);
    PlayerPrefs.SetString("ComplexSubGame", complexSubGameJson);
  }

  private void OnApplicationFocus(bool focusStatus) {
    // Saves only when focus is lost and a game has started.
    if (focusStatus) return;
    if (game.gameStarted) SaveGame();
  }

  public override void Exit() {
    // The round stays -1 when no game has started, and nothing is saved in that case.
    int round = -1;
    if (game.gameStarted) {
      SaveGame();
      round = game.CurrentRound;
    }

    AnalyticsController.OnGameLeave("single_player", round);
    UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
  }

  public override void FinishedDoubling(TrixPlayer tp) {
    game.FinishedDoubling(tp);
  }

  public override void PlayCard(TrixPlayer p, PlayableCard c) {
    game.PlayCard(p, c);
  }

  public override void ChoseKingdom(TrixGame.GameType t) {
    game.ChooseGameType(t);
  }

  public override void DealCards() {
    ExecuteCardDeal(game.GenerateHands());
  }

  public override void EndDoublingPhase() {
    game.complexSubGame.EndDoublingPhase();
  }

  public override void NextGame() {
    // Same flow as the networked version, but the deal runs locally with no master check.
    if (game.nextGameType != null) {
      DealCards();
    } else {
      game.AdvanceKingdom();
      if (game.gameStarted) {
        DealCards();
      }
    }
  }

  public override AiLevel GetAiLevel() {
    // Uses Easy when there is no active profile.
    if (PlayerProfile.ActiveProfile == null) return AiLevel.Easy;
    return PlayerProfile.ActiveProfile.settings.data.AiLevel;
  }
}
