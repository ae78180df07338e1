using BitStrap;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComplexSubGameView : Singleton<ComplexSubGameView>
{
    //All player views, in the order of the table
    private List<TrixPlayerView> players;
    /// <summary>
    /// Shared countdown in seconds. Each event overwrites it with its animation time and Update
    /// runs it down. Dealing and turn starts wait until it reaches zero. A later event replaces the
    /// wait rather than adding to it.
    /// </summary>
    private float delay;

    //Game event handler
    private TrixEventHandler eventHandler;
    
    void Start()
    {
        // Views in table order; exactly four are indexed below.
        players = Singleton<TrixGameView>.Instance.players;
        Singleton<TrixGameView>.Instance.onGameCreated += OnGameCreated;
    }

    void OnGameCreated(TrixEventHandler g)
    {
        eventHandler = g;

        //Set callbacks
        eventHandler.onAnyGameEnded += OnGameEnded;
        eventHandler.onComplexDoublingBegin += () => StartCoroutine(OnDoublingBegin());
        eventHandler.onComplexDoublingEnded += () => StartCoroutine(OnDoublingEnded());
        eventHandler.onComplexGameBegin += () => StartCoroutine(OnCardsDealt());
        eventHandler.onComplexPlayerTurn += (TrixPlayer p) => StartCoroutine(OnPlayerTurn(p));
        eventHandler.onComplexCardPlayed += OnCardPlayed;
        eventHandler.onComplexTrickCleared += OnTrickCleared;
    }

    void OnCardPlayed(TrixPlayer p, PlayableCard c, bool realPlay)
    {
        delay = 1.33f;
    }

    IEnumerator OnDoublingEnded()
    {
        delay = 1f;
        yield return new WaitForSeconds(2f);

        for (int i = 0; i < 4; i++)
        {
            players[i].OnDoublingEnd();
        }
    }

    IEnumerator OnDoublingBegin()
    {
        for (int i = 0; i < 4; i++)
        {
            players[i].OnDoublingBegin();
        }
        yield break;
    }

    void OnGameEnded() 
    {
        // Longest hold, so the next deal waits 7s after a game ends.
        delay = 7f;
    }

    void Update()
    {
        if (delay > 0)
            delay -= Time.deltaTime;
    }

	/*
		Deals all cards to players
	*/
	IEnumerator OnCardsDealt()
	{
        while (delay > 0)
            yield return null;

		//Array simplifica a gente n precisar retornar o player via componente do objeto. Para pegar o player q
		//a view se refere é só fazer view.player
		for(int i = 0;i < 4; i ++)
		{
            // Slot i shows game player (playerPointOfView + i) % 4, so the viewer sits at slot 0.
            // E.g. point of view 2: the slots show players 2, 3, 0, 1.
            players[i].Setup(eventHandler.game.players[(Singleton<TrixGameView>.Instance.playerPointOfView + i) % 4]);
		}

        // Gives the deal 1s before the first turn starts.
        delay = 1f;
	}
    
	void OnTrickCleared(ComplexSubGame.Trick trick)
    {
        delay = 3f;
    }

	// Called on turn change. Waits for pending animations, then begins the player's turn
	IEnumerator OnPlayerTurn(TrixPlayer p)
    {
        while (delay > 0)
            yield return null;

        players[Singleton<TrixGameView>.Instance.PlayerToIndex(p)].OnTurnBegin();
    }
}
