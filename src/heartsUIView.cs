/*
 * Hearts on-screen overlay that subscribes to the game's events in Start. It toggles the
 * hearts-broken marker, moves the turn indicator to the current seat, shows each trick's points
 * over its winner, and opens the score screen three seconds after the game ends. BeginGame hides
 * the start menu and scores, then restarts the game, which deals and starts the first turn.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartsUIView : MonoBehaviour
{
    public static HeartsUIView instance = null;

    public GameObject heartsBroken;
    public GameObject[] turnIndicator;
    public HeartsTrickScoreView[] scoreIndicator;
    public GameObject firstMenu;
    public HeartsScoreView scoreView;

    public HeartsGame game;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Unity runs every Awake before any Start for objects present at load, so
        // HeartsGameView.instance is set by then.
        game = HeartsGameView.instance.game;

        // Invoke looks the method up by name, so ShowScoresUI must keep that exact name.
        game.onGameEnded += () => { Invoke("ShowScoresUI", 3.0f); };
        game.onCardsDealt += ResetUI;
        game.onHeartsBroken += OnHeartsBroken;
        game.onPlayerTurn += OnTurnChanged;
        game.onTrickCleared += OnTrickCleared;

        scoreView.Hide();
        heartsBroken.gameObject.SetActive(false);

        foreach (GameObject g in turnIndicator)
        { g.SetActive(false); }
    }

    public void BeginGame()
    {
        firstMenu.SetActive(false);
        scoreView.Hide();
        game.RestartGame();
    }

    private void ShowScoresUI()
    {
        scoreView.Show();
    }

    private void ResetUI()
    {
        // Runs on each new deal, clearing the marker left from the previous game.
        heartsBroken.gameObject.SetActive(false);
    }

    private void OnHeartsBroken()
    {
        heartsBroken.gameObject.SetActive(true);
    }

    private void OnTrickCleared(HeartsGame.Trick trick)
    {
        // The index picks the indicator over the seat that took the trick.
        scoreIndicator[trick.winner.playerIndex].Show(trick.TrickScore);
    }

    private void OnTurnChanged(HeartsPlayer player)
    {
        // Clears every indicator first, so exactly one is lit afterwards.
        foreach (GameObject g in turnIndicator) { g.SetActive(false); }

        turnIndicator[player.playerIndex].SetActive(true);
    }
}
