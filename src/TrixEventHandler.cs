/*
 * Base MonoBehaviour that connects a TrixGame to the UI. It holds the event delegates listeners
 * subscribe to, null-checked FireEvent helpers, and virtual player-action hooks that do nothing
 * here. Setup links the game and answers its automatic sub-game selection. ExecuteCardDeal runs
 * the deal as a coroutine that announces the hands, waits one second, then gives them to the game.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TrixEventHandler : MonoBehaviour
{
    public TrixGame game;

    public Action onMainGameBegin;
    public Action onMainGameEnded;
    public Action onCardsDealt;
    public Action onAnyGameEnded;
    public Action onKingdomChosen;
    public Action<List<List<PlayableCard>>> onPreCardsDeal;
    public Action<TrixPlayer> onKingdomChoice;

    public Action onTrixGameBegin;
    public Action onTrixGameEnded;
    public Action<TrixPlayer> onTrixPlayerTurn;
    public Action<TrixPlayer> onTrixPlayerSkip;
    public Action<TrixPlayer, PlayableCard, bool> onTrixCardPlayed;
    public Action onTrixCardReveal;

    public Action onComplexGameBegin;
    public Action onComplexGameEnded;
    public Action onComplexDoublingBegin;
    public Action onComplexDoublingEnded;
    public Action<TrixPlayer, PlayableCard, bool> onComplexDoubledCard;
    public Action<TrixPlayer, PlayableCard, bool> onComplexCardPlayed;
    public Action<TrixPlayer> onComplexPlayerTurn;
    public Action<ComplexSubGame.Trick> onComplexTrickCleared;

    #region Helpers

    /// <summary>
    /// Each overload invokes the delegate only when it has subscribers, so callers need no null
    /// check.
    /// </summary>
    public void FireEvent(Action action)
    {
        if (action != null)
        {
            action();
        }
    }

    public void FireEvent<T1>(Action<T1> action, T1 p1)
    {
        if (action != null)
        {
            action(p1);
        }
    }

    public void FireEvent<T1, T2>(Action<T1, T2> action, T1 p1, T2 p2)
    {
        if (action != null)
        {
            action(p1, p2);
        }
    }

    public void FireEvent<T1, T2, T3>(Action<T1, T2, T3> action, T1 p1, T2 p2, T3 p3)
    {
        if (action != null)
        {
            action(p1, p2, p3);
        }
    }

    #endregion

    public virtual void Setup(TrixGame tg)
    {
        this.game = tg;
        tg.onAutomaticGameTypeSelection += AutomaticGameTypeSelection;
    }

    /// <summary>
    /// TrixGame.ChooseGameType returns without effect unless choosingGameType is set, so the flag
    /// is raised before the selection is passed to ChoseKingdom.
    /// </summary>
    public virtual void AutomaticGameTypeSelection(TrixGame.GameType gameType)
    {
        game.choosingGameType = true;
        this.ChoseKingdom(gameType);
    }

    public virtual void ChoseKingdom(TrixGame.GameType t)
    {
    }

    public virtual void PlayCard(TrixPlayer p, PlayableCard c)
    {
    }

    public virtual void FinishedDoubling(TrixPlayer tp)
    {
    }

    public virtual void DealCards()
    {
    }

    public virtual void NextGame()
    {
    }

    public virtual void Exit()
    {
    }

    public virtual void EndDoublingPhase()
    {
    }

    public virtual bool IsRankedGame()
    {
        return false;
    }

    public virtual AiLevel GetAiLevel()
    {
        return AiLevel.Easy;
    }

    public virtual void ExecuteCardDeal(List<List<PlayableCard>> cards)
    {
        this.StartCoroutine(CardDealExecution(cards));
    }

    /// <summary>
    /// Listeners receive the hands through onPreCardsDeal one second of game time before
    /// TrixGame.DealCards loads them into the players' hands and fires the deal events.
    /// </summary>
    public IEnumerator CardDealExecution(List<List<PlayableCard>> cards)
    {
        this.FireEvent(this.onPreCardsDeal, cards);
        yield return new WaitForSeconds(1f);
        this.game.DealCards(cards);
    }
}
