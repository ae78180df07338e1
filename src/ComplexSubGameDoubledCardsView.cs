/*
 * Lays out the cards players double in the complex sub-game, in a row of slots for each player.
 * Once the TrixGameView singleton reports a new game, it subscribes to that game's events.
 * Doubling-begin resets the three dictionaries, and each doubled-card event starts a coroutine
 * that adds the card view to that player's list and moves it into a slot. ToggleCardState lets a
 * card be previewed in and out of the row, remembering where it came from. OnDoublingBegin must
 * run before either path, because the dictionaries are only created there.
 */
using BitStrap;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComplexSubGameDoubledCardsView : Singleton<ComplexSubGameDoubledCardsView>
{
    // Base view
    public ComplexSubGameView gameView;
	public UnityEngine.UI.HorizontalLayoutGroup[] cardPositions;

    // Cards currently being doubled
    private Dictionary<TrixPlayer, List<PlayableCardView>> doubledCards;

    // Preview state
    private Dictionary<string, bool> cardPreviewState;
    private Dictionary<string, Vector3> cardPreviewOriginalPos;

    // Game events
    private TrixEventHandler eventHandler;

    void Start()
    {
        Singleton<TrixGameView>.Instance.onGameCreated += OnGameCreated;
    }

    void OnGameCreated(TrixEventHandler g)
    {
        eventHandler = g;
        eventHandler.onComplexDoublingBegin += OnDoublingBegin;
        eventHandler.onComplexDoubledCard += (TrixPlayer p, PlayableCard c, bool b) => StartCoroutine(MoveCardToDoubledSlot(p, c, b));
    }

    void OnDoublingBegin()
    {
        doubledCards = new Dictionary<TrixPlayer, List<PlayableCardView>>();
        cardPreviewState = new Dictionary<string, bool>();
        cardPreviewOriginalPos = new Dictionary<string, Vector3>();
    }

    public void ToggleCardState(TrixPlayer p, PlayableCard c)
    {
        // A card with no entry yet counts as not previewed, so the first toggle doubles it.
        if (!cardPreviewState.ContainsKey(c.ToString()) || !cardPreviewState[c.ToString()])
        {
            cardPreviewState[c.ToString()] = true;
            // The position is saved before the move so that RemoveCardFromDoubledSlot can send the
            // card back there.
            cardPreviewOriginalPos[c.ToString()] = Singleton<TrixGameView>.Instance.GetCardViewForModel(c).transform.position;
            StartCoroutine(MoveCardToDoubledSlot(p, c, false));
        }
        else
        {
            cardPreviewState[c.ToString()] = false;
            StartCoroutine(RemoveCardFromDoubledSlot(p, c));
        }
    }

    IEnumerator MoveCardToDoubledSlot(TrixPlayer p, PlayableCard c, bool realPlay)
    {
        var view = Singleton<TrixGameView>.Instance.GetCardViewForModel(c);
        if (!doubledCards.ContainsKey(p))
            doubledCards[p] = new List<PlayableCardView>();
        
        // Already doubled! Skip
        if (doubledCards[p].Contains(view))
            yield break;

        doubledCards[p].Add(view);
        
        // Only the first count children of the player's layout group stay active; with 2 doubled
        // cards and 4 slots, children 0 and 1 show and 2 and 3 hide.
        int count = doubledCards[p].Count;
        for (int i = 0; i < cardPositions[Singleton<TrixGameView>.Instance.PlayerToIndex(p)].transform.childCount; i++)
            cardPositions[Singleton<TrixGameView>.Instance.PlayerToIndex(p)].transform.GetChild(i).gameObject.SetActive(i < count);

        // Waiting one frame lets the layout group place the newly active slots before cards are
        // moved onto them.
        yield return null;

        for (int i = 0; i < count; i++)
        {
            doubledCards[p][i].MoveTo(cardPositions[Singleton<TrixGameView>.Instance.PlayerToIndex(p)].transform.GetChild(i), false);
        }
    }

    IEnumerator RemoveCardFromDoubledSlot(TrixPlayer p, PlayableCard c)
    {
        var view = Singleton<TrixGameView>.Instance.GetCardViewForModel(c);
        // Removing shifts the later cards down by one, so the loop below packs the rest from slot
        // 0.
        doubledCards[p].Remove(view);
        
        int count = doubledCards[p].Count;
        for (int i = 0; i < cardPositions[Singleton<TrixGameView>.Instance.PlayerToIndex(p)].transform.childCount; i++)
            cardPositions[Singleton<TrixGameView>.Instance.PlayerToIndex(p)].transform.GetChild(i).gameObject.SetActive(i < count);

        yield return null;

        for (int i = 0; i < count; i++)
        {
            doubledCards[p][i].MoveTo(cardPositions[Singleton<TrixGameView>.Instance.PlayerToIndex(p)].transform.GetChild(i), false);
        }

        // This lookup needs a saved position, which exists only for cards toggled through
        // ToggleCardState.
        view.MoveTo(cardPreviewOriginalPos[c.ToString()], 0, Vector3.one);
    }
}
