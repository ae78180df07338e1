using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the Trix sub-game: begins each seat's turn once the animations are over and lays every
/// played card on its suit's row, the Jack in the middle, higher cards to the right and lower ones
/// to the left. Seats with no valid card never get a turn: the model skips them.
/// </summary>
public class TrixSubGameView : MonoBehaviour
{
    // One row per suit, indexed like the model's castles (PlayableCard.Suit order)
    public Transform[] castleRows;

    // Distance along x between two neighbouring cards of a row
    public float cardSpacing = 30f;

    //All player views, in the order of the table
    private List<TrixPlayerView> players;
    private float delay;

    //Game event handler
    private TrixEventHandler eventHandler;

    void Start()
    {
        players = TrixGameView.Instance.players;
        TrixGameView.Instance.onGameCreated += OnGameCreated;
    }

    void OnGameCreated(TrixEventHandler g)
    {
        eventHandler = g;

        //Set callbacks
        eventHandler.onAnyGameEnded += OnGameEnded;
        eventHandler.onTrixGameBegin += () => StartCoroutine(OnGameBegin());
        eventHandler.onTrixPlayerTurn += (TrixPlayer p) => StartCoroutine(OnPlayerTurn(p));
        eventHandler.onTrixCardPlayed += OnCardPlayed;
        eventHandler.onTrixCardReveal += LayCastles;

        // A restored game shows the castles as they were saved
        if (g.game.currentGame == TrixGame.GameType.Trix && g.game.trixSubGame.gameStarted)
        {
            LayCastles();
        }
    }

    void OnGameEnded()
    {
        delay = 7f;
    }

    void Update()
    {
        if (delay > 0)
            delay -= Time.deltaTime;
    }

    IEnumerator OnGameBegin()
    {
        while (delay > 0)
            yield return null;

        for (int i = 0; i < 4; i++)
        {
            players[i].Setup(eventHandler.game.players[(TrixGameView.Instance.playerPointOfView + i) % 4]);
        }

        delay = 1f;
    }

    // Called on turn change. Waits for pending animations, then begins the player's turn
    IEnumerator OnPlayerTurn(TrixPlayer p)
    {
        while (delay > 0)
            yield return null;

        players[TrixGameView.Instance.PlayerToIndex(p)].OnTurnBegin();
    }

    void OnCardPlayed(TrixPlayer p, PlayableCard c, bool realPlay)
    {
        delay = 1f;
        MoveCardToCastle(c);

        if (realPlay)
            AudioController.Play("PlayCard");
    }

    /// <summary>
    /// Moves every card of every castle onto its row.
    /// </summary>
    void LayCastles()
    {
        if (eventHandler.game.trixSubGame.castles == null)
            return;

        foreach (TrixSubGame.Castle castle in eventHandler.game.trixSubGame.castles.Values)
        {
            foreach (PlayableCard c in castle.Cards)
            {
                MoveCardToCastle(c);
            }
        }
    }

    void MoveCardToCastle(PlayableCard c)
    {
        Transform row = castleRows[(int)c.suit];
        PlayableCardView view = TrixGameView.Instance.GetCardViewForModel(c);
        Vector3 pos = row.position;
        float offset = ((int)c.value - (int)PlayableCard.Value.Jack) * cardSpacing;

        view.transform.SetParent(row);
        view.MoveTo(new Vector3(pos.x + offset, pos.y, pos.z), row.rotation.eulerAngles.z, row.localScale);
    }
}
