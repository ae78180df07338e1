/*
 * Builds and drives the on-screen side of a four-seat Trix game. CreateGame or LoadGame makes a
 * TrixGame model, passes it to the TrixEventHandler that Start fetches from this object, and
 * subscribes to its kingdom-choice, deal and main-game-begin events. Card views are created on
 * first request, cached by the card's string, and moved between the storage transform and the
 * player seats. All seat placement goes through playerPointOfView, which rotates game seats onto
 * the fixed list of player views.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrixGameView : BitStrap.Singleton<TrixGameView> {

	public PlayableCardView cardPrefab;

	public Transform cardsStorage;

	public TrixGame.ScoringType gameType;
	public TrixGame game;
	public int playerPointOfView;
	public bool hasPoV;
	public List<TrixPlayerView> players;

	public Dictionary<string, PlayableCardView> modelToView = new Dictionary<string, PlayableCardView>();

	public System.Action<TrixEventHandler> onGameCreated;
	public System.Action onPointOfViewChanged;

	float delay = 0f;

	public TrixEventHandler eventHandler;

	void Start() {
		modelToView = new Dictionary<string, PlayableCardView>();

		eventHandler = GetComponent<TrixEventHandler>();

		// -1 is Unity's never-sleep value, so the screen does not dim during play.
		Screen.sleepTimeout = -1;
	}

	public void CreateGame() {
		// A handler that already holds a game makes this call do nothing.
		if (eventHandler.game != null) {
			return;
		}

		game = new TrixGame(gameType);
		
		eventHandler.Setup(game);

		eventHandler.onKingdomChoice += OnKingdomChoice;
		// The deal runs as a coroutine so cards fly out over several frames.
		eventHandler.onPreCardsDeal += (List<List<PlayableCard>> c) => StartCoroutine(OnCardsDealt(c));

		// An unstarted game seats the player views only when the main game begins; a started one
		// seats them now.
		if (game.gameStarted == false) {
			eventHandler.onMainGameBegin += SetupPlayers;
		}
		else {
			SetupPlayers();
		}

		if (onGameCreated != null) {
			onGameCreated(eventHandler);
		}

		StartGame();
	}

	IEnumerator OnCardsDealt(List<List<PlayableCard>> cards) {
		AudioController.Play("DealCards");

		foreach (var card in modelToView.Values) {
			// This is just for UI.  Obviously the model player assignment should be
			// set through communication between Dealer and CardPile objects.
			card.model.Owner = null;
		}

		// Each round gives one card to each of the four game seats, mapped to its view slot.
		for (int i = 0; i < 13; i++) {
			for (int j = 0; j < 4; j++) {
				int s = SpotToIndex(j);

				var view = GetCardViewForModel(cards[j][i]);
				view.MoveTo(players[s].transform, false);
			}

			// 0.25 * 60 / 390 is about 0.038 s per round, so the 13 rounds take about half a
			// second.
			yield return new WaitForSeconds(0.25f * 60f / 390f);
		}

		// Hands are laid out only after every card has arrived.
		foreach (var player in players) {
			player.handView.ArrangeCards();
		}
	}

	public void LoadGame(string gameString, string trixSubGame, string complexSubGame) {
		// With no game string, all three strings come from PlayerPrefs and the passed sub-game
		// strings are ignored.
		if (string.IsNullOrEmpty(gameString)) {
			gameString = PlayerPrefs.GetString("Game");
			trixSubGame = PlayerPrefs.GetString("TrixSubGame");
			complexSubGame = PlayerPrefs.GetString("ComplexSubGame");

			game = TrixGame.RebuildGame(gameString, trixSubGame, complexSubGame);
		}
		else {
			game = TrixGame.RebuildGame(gameString, trixSubGame, complexSubGame);
		}
		
		eventHandler.Setup(game);

		eventHandler.onKingdomChoice += OnKingdomChoice;
		eventHandler.onPreCardsDeal += (List<List<PlayableCard>> c) => StartCoroutine(OnCardsDealt(c));

		if (game.gameStarted == false) {
			eventHandler.onMainGameBegin += SetupPlayers;
		}
		else {
			SetupPlayers();
		}

		if (onGameCreated != null) {
			onGameCreated(eventHandler);
		}

		ResumeGame();
	}

	void SetupPlayers() {
		for (int i = 0; i < players.Count; i++) {
			// View slot i shows game seat (pov + i) % 4; with pov 2, slot 0 shows seat 2 and slot
			// 3 shows seat 1.
			players[i].Setup(game.players[(playerPointOfView + i) % 4]);
		}
	}

	void StartGame() {
		StartCoroutine(StartGameCoroutine());
	}

	IEnumerator StartGameCoroutine() {
		// After a one-second wait, the views are seated before the game restarts.
		yield return new WaitForSeconds(1f);

		LoadPoV();

		game.RestartGame();
	}

	void ResumeGame() {
		StartCoroutine(ResumeGameCoroutine());
	}

	IEnumerator ResumeGameCoroutine() {
		yield return new WaitForSeconds(1f);

		LoadPoV();

		// A game left while a deal was on its way has the contract choice pending and hands that
		// were never dealt (empty, or a Trix deal's leftovers): deal as the game would have done,
		// and the deal offers the choice.
		if (game.choosingGameType && game.players.Exists(p => p.hand.Count != 13)) {
			eventHandler.DealCards();
		}
		else {
			game.Resume();
		}
	}

	public void SetupInitialDeck() {
		game.ResetCards();

		foreach (var view in modelToView.Values) {
			view.MoveTo(cardsStorage, false);
		}
	}

	void OnKingdomChoice(TrixPlayer p) {
		players[PlayerToIndex(p)].OnKingdomChoice();
	}

	void Update() {
		if (delay > 0)
			delay -= Time.deltaTime;

		// Point of view hotkeys for development!
		for (int i = 0; i < 4; i++) {
			// Keys 1 to 4 select points of view 0 to 3.
			if (Input.GetKeyDown((KeyCode.Alpha1 + i)))
				SetPointOfView(i);
		}
	}

	public PlayableCardView GetCardViewForModel(Card c) {
		PlayableCardView view = null;
		if (!(c is PlayableCard))
			return null;

		PlayableCard card = (PlayableCard)c;

		// The cache key is the card's string, so each distinct card reuses one view across deals.
		if (modelToView.ContainsKey(card.ToString())) {
			view = modelToView[card.ToString()];
		}
		else {
			view = Instantiate(cardPrefab.gameObject).GetComponent<PlayableCardView>();
			view.name = card.ToString();
			modelToView[card.ToString()] = view;

			view.transform.SetParent(cardsStorage);
			view.transform.localPosition = Vector3.zero;
			view.transform.localScale = Vector3.one;
		}

		// The view is rebound to the given card on every call, cached or new.
		view.SetModel(card);
		return view;
	}

	public void SetPointOfView(int i) {
		playerPointOfView = i;
		hasPoV = true;
		LoadPoV();
	}

	public void LoadPoV() {
		if (game == null)
			return;
		
		// Without a chosen point of view, the shared static on PlayableCardView keeps its previous
		// value.
		if (hasPoV) {
			PlayableCardView.playerPointOfView = game.players[playerPointOfView];
		}

		SetupPlayers();

		if (onPointOfViewChanged != null) {
			onPointOfViewChanged();
		}
	}

	public int SpotToIndex(int realSpot) {
		// The added 4 keeps the left operand non-negative, since C# % keeps the dividend's sign;
		// with pov 2, seat 1 gives (4 - 1) % 4 = 3.
		return (4 + (realSpot - playerPointOfView)) % 4;
	}

	public int PlayerToIndex(TrixPlayer p) {
		return SpotToIndex(p.playerIndex);
	}
}
