/*
 * Drives the Trix table UI. On Start it subscribes to game creation and frame clicks, and 0.3 s
 * later it either resumes a saved single-player game or shows the solo/partnership choice. Once a
 * game exists, it subscribes to the handler's turn, trick, skip and end events to move the turn
 * highlight and show per-seat scores. Between sub-games, Update runs a countdown: during the last
 * two seconds it shows the inter-game popup and re-deals once, and at zero it asks the handler for
 * the next game.
 */
using UnityEngine;

public class TrixUIView : BitStrap.Singleton<TrixUIView>
{
    public float betweenRoundDelay = 5;
    public bool showDelay = true;

    public PlayerFrame[] playerFrames;
    public TrixScoreView[] scoreIndicator;
    public GameObject gameTypeSelectionPanel;

    /// <summary>
    /// Seconds left in the between-sub-game countdown; Update does nothing while this is zero or
    /// less.
    /// </summary>
    private float delayBetweenGames;
    /// <summary>
    /// Makes sure the initial deck is set up only once per countdown.
    /// </summary>
    private bool setupInitialDeck;

    private TrixGame game;
    private TrixEventHandler eventHandler;

    private void Start()
    {
        TrixGameView.Instance.onGameCreated += OnGameCreated;
        gameTypeSelectionPanel.SetActive(false);
        Invoke("InitialSetup", 0.3f);
        foreach (PlayerFrame frame in playerFrames)
        {
            frame.onFrameClick += OnFrameClick;
        }
    }

    private void OnFrameClick(PlayerFrame frame)
    {
        // Clicks act only in networked games: an occupied seat opens that player's profile, and an
        // empty seat opens the invite window.
        if (TrixGameView.Instance.eventHandler is TrixNetworker)
        {
            int index = frame.Index;
            PhotonPlayer player = NetworkedPlayerController.Instance.photonPlayers[index];
            if (player != null)
            {
                PlayerProfileWindow.Instance.Open(player);
            }
            else
            {
                InvitePlayerWindow.Instance.Open();
            }
        }
    }

    void InitialSetup()
    {
        if (TrixGameView.Instance.eventHandler is TrixSinglePlayerEvents)
        {
            // A saved game under the PlayerPrefs key "Game" takes priority over the selection
            // panel and loads after a further 1.5 s.
            if (PlayerPrefs.HasKey("Game"))
            {
                StartCoroutine(LoadGame());
            }
            else if (TrixGameView.Instance.gameType == TrixGame.ScoringType.None)
            {
                gameTypeSelectionPanel.SetActive(true);
            }
        }
    }

    System.Collections.IEnumerator LoadGame()
    {
        yield return new WaitForSeconds(1.5f);
        TrixGameView.Instance.LoadGame(string.Empty, string.Empty, string.Empty);
    }

    void OnGameCreated(TrixEventHandler g)
    {
        eventHandler = g;
        game = eventHandler.game;
        eventHandler.onMainGameEnded += OnGameEnded;
        eventHandler.onAnyGameEnded += OnSubGameEnded;

        eventHandler.onComplexDoublingBegin += OnDoublingBegin;

        eventHandler.onComplexPlayerTurn += OnTurnChanged;
        eventHandler.onComplexTrickCleared += OnTrickCleared;

        eventHandler.onTrixPlayerTurn += OnTurnChanged;
        eventHandler.onTrixGameEnded += OnTrixGameEnded;
        eventHandler.onTrixPlayerSkip += OnTrixSkip;

        TrixGameView.Instance.onPointOfViewChanged += SetupPlayerFrames;
    }

    private void SetupPlayerFrames()
    {
        // Assumes exactly four player frames.
        for (int i = 0; i < 4; i++)
        {
            playerFrames[i].SetTurnNotification(false);
        }
    }
        
    private void OnGameEnded()
    {
        foreach (PlayerFrame f in playerFrames)
        {
            f.SetTurnNotification(false);
        }
        TrixGameView.Instance.SetupInitialDeck();
    }

    private void OnSubGameEnded()
    {
        delayBetweenGames = betweenRoundDelay;
        setupInitialDeck = true;
        TrixScoreboard.Instance.Show();
    }

    void Update()
    {
        if (delayBetweenGames > 0)
        {
            delayBetweenGames -= Time.deltaTime;

            // With the default 5 s delay, nothing shows for 3 s, and then the popup runs every
            // frame, with its count truncated to 1 and then 0. It appears only while fewer than 8
            // deals have been played, and its flag is true on even deal counts.
            if (delayBetweenGames < 2)
            {
                if (game.dealsCount < 8 && showDelay)
                {
                    InterGamePopup.Instance.Show(game.dealsCount % 2 == 0, (int)delayBetweenGames);
                }
                if (setupInitialDeck)
                {
                    TrixGameView.Instance.SetupInitialDeck();
                    setupInitialDeck = false;
                }


                // After NextGame the countdown is at or below zero, so this runs once. If the next
                // game did not start, the popup and scoreboard stay visible.
                if (delayBetweenGames <= 0)
                {
                    eventHandler.NextGame();

                    if (game.gameStarted)
                    {
                        InterGamePopup.Instance.Hide();
                        TrixScoreboard.Instance.Hide();
                    }
                }
            }
        }
    }

    void OnTrixSkip(TrixPlayer p)
    {
        scoreIndicator[TrixGameView.Instance.PlayerToIndex(p)].Show("SKIP");
        AudioController.Play("PlayerSkip");
    }

    void OnTrixGameEnded()
    {
        // In solo scoring each seat shows its own score. Otherwise players i and i+2 are partners
        // and both seats show the pair's sum; for example, 10 and -5 both show 5.
        if (game.scoreType == TrixGame.ScoringType.Solo)
        {
            for (int i = 0; i < 4; i++)
            {
                TrixPlayer p = game.players[i];
                scoreIndicator[TrixGameView.Instance.PlayerToIndex(p)].Show(game.trixSubGame.playersScore[i]);
            }
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                TrixPlayer p1 = game.players[i];
                TrixPlayer p2 = game.players[i + 2];

                int score = game.trixSubGame.playersScore[i] + game.trixSubGame.playersScore[i + 2];
                scoreIndicator[TrixGameView.Instance.PlayerToIndex(p1)].Show(score);
                scoreIndicator[TrixGameView.Instance.PlayerToIndex(p2)].Show(score);
            }
        }

    }

    void OnTrickCleared(ComplexSubGame.Trick trick)
    {
        if (game.scoreType == TrixGame.ScoringType.Solo)
        {
            for (int i = 0; i < 4; i++)
            {
                TrixPlayer p = game.players[i];
                scoreIndicator[TrixGameView.Instance.PlayerToIndex(p)].Show(trick.scores[i]);
            }
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                TrixPlayer p1 = game.players[i];
                TrixPlayer p2 = game.players[i + 2];

                // Same partner pairing as above, applied to the cleared trick's scores.
                int score = trick.scores[i] + trick.scores[i + 2];
                scoreIndicator[TrixGameView.Instance.PlayerToIndex(p1)].Show(score);
                scoreIndicator[TrixGameView.Instance.PlayerToIndex(p2)].Show(score);
            }
        }
    }

    /// <summary>
    /// A value of 0 selects Solo and any other value selects Partnership, then the panel is hidden
    /// and the game is created.
    /// </summary>
    public void SelectSoloOrPartnership(int t)
    {
        if (t == 0)
        {
            TrixGameView.Instance.gameType = TrixGame.ScoringType.Solo;
        }
        else
        {
            TrixGameView.Instance.gameType = TrixGame.ScoringType.Partnership;
        }
        gameTypeSelectionPanel.SetActive(false);
        TrixGameView.Instance.CreateGame();
    }

    void OnDoublingBegin()
    {
        foreach (PlayerFrame f in playerFrames)
        {
            f.SetTurnNotification(false);
        }
    }

    void OnTurnChanged(TrixPlayer player)
    {
        foreach (PlayerFrame f in playerFrames)
        {
            f.SetTurnNotification(false);
        }
        // PlayerToIndex maps the game seat to the on-screen frame, so the highlight follows the
        // current point of view.
        playerFrames[TrixGameView.Instance.PlayerToIndex(player)].SetTurnNotification(true);
    }

    public void Restart()
    {
        Application.LoadLevel("Single");
    }
}
