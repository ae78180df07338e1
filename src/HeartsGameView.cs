/*
 * Unity component that owns the HeartsGame model and keeps exactly one view per card model,
 * created on first request. It holds each new turn back with a countdown: dealing sets two seconds
 * and a cleared trick four, and the turn coroutine waits until the countdown runs out before
 * handing the turn to that seat's view. Other views reach this component through the static
 * instance set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeartsGameView : MonoBehaviour
{
    public static HeartsGameView instance = null;

    public HeartsGame game = new HeartsGame();
    public Dictionary<PlayableCard, PlayableCardView> modelToView = new Dictionary<PlayableCard, PlayableCardView>();
    public PlayableCardView cardPrefab;
    public Transform cardsStorage;
    public HeartsPlayerView[] players;

    /// <summary>
    /// Seconds left before a waiting turn may begin; Update counts it down each frame.
    /// </summary>
    float delay = 0.0f;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        modelToView = new Dictionary<PlayableCard, PlayableCardView>();

        game.onCardsDealt += OnCardsDealt;
        // The string form of StartCoroutine passes p as the coroutine's single argument.
        game.onPlayerTurn += (p) => { StartCoroutine("OnPlayerTurn", p); };
        game.onTrickCleared += OnTrickCleared;
    }

    void Update()
    {
        if (delay > 0.0f)
        {
            delay -= Time.deltaTime;
        }
    }

    public PlayableCardView GetCardViewForModel(PlayableCard c)
    {
        PlayableCardView pcv = null;

        // Lazily creates the view on first request and caches it, so every later lookup returns
        // the same object.
        if (modelToView.ContainsKey(c))
        {
            pcv = HeartsGameView.instance.modelToView[c];
        }
        else
        {
            pcv = GameObject.Instantiate(cardPrefab.gameObject).GetComponent<PlayableCardView>();
            pcv.SetModel(c);

            instance.modelToView[c] = pcv;

            /* Arranging for now */
            pcv.transform.SetParent(instance.cardsStorage);
        }

        return pcv;
    }

    private void OnCardsDealt()
    {
        for (int i = 0; i < 4; i++)
        {
            players[i].Setup(game.players[i]);
        }

        // onCardsDealt fires inside DealCards before RestartGame raises the first onPlayerTurn, so
        // this wait is in place when that turn starts.
        delay = 2.0f;
        
    }

    private void OnTrickCleared(HeartsGame.Trick trick)
    {
        // ClearTrick fires onTrickCleared before the next onPlayerTurn, so the pause is set before
        // the turn coroutine begins waiting.
        delay = 4.0f;
    }

    IEnumerator OnPlayerTurn(HeartsPlayer p)
    {
        // Checks once per frame until Update has counted the delay down to zero.
        while (delay > 0.0f)
        {
            yield return null;
        }

        players[p.playerIndex].OnTurnBegin();
    }
}
