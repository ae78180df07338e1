using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One seat of the Trix table, in table order (seat 0 is the point of view). A Local seat takes
/// card taps and drops, the kingdom panel and the doubling Done button; an AI seat answers through
/// the shared AI engine after a short thinking delay; a Remote seat waits. Every action goes
/// through the scene's event handler, so the same seat works in single and online play.
/// </summary>
public class TrixPlayerView : MonoBehaviour
{
    public enum Type
    {
        Local,
        AI,
        Remote
    }

    public Type playerType = Type.Local;
    public HandView handView;

    // Holds the Done button (DoneDoubling); shown while the local seat picks its doubled cards
    public GameObject doublingPanel;
    public float thinkingTime = 0.75f;

    // One engine for every AI seat, made again when the scene's simulation engine changes
    private static TrixAiEngine ai;
    private static MonteCarloComplexEngine aiSimulation;

    protected TrixPlayer playerModel;
    private CardCollection<PlayableCard> watchedHand;
    private bool canChooseCard = false;
    private bool doubling = false;
    private bool aiThinking = false;

    public string PlayerName
    {
        get { return (playerModel == null || playerModel.playerName == null) ? string.Empty : playerModel.playerName; }
    }

    private TrixEventHandler Events
    {
        get { return TrixGameView.Instance.eventHandler; }
    }

    private TrixGame Game
    {
        get { return TrixGameView.Instance.game; }
    }

    /// <summary>
    /// The AI level is set before every use, since the settings may change it.
    /// </summary>
    private TrixAiEngine Ai
    {
        get
        {
            MonteCarloComplexEngine simulation = FindObjectOfType<MonteCarloComplexEngine>();

            if (ai == null || simulation != aiSimulation)
            {
                aiSimulation = simulation;
                ai = new TrixAiEngine(simulation);
            }

            ai.SetAiLevel(Events.GetAiLevel());
            return ai;
        }
    }

    /// <summary>
    /// Binds the seat to a model player, possibly another one. The hand view follows the model's
    /// hand from then on, since deals and plays change it without any other event.
    /// </summary>
    public void Setup(TrixPlayer tp)
    {
        if (watchedHand != null)
        {
            watchedHand.onCollectionChanged -= OnHandChanged;
        }

        playerModel = tp;
        watchedHand = tp.hand;
        watchedHand.onCollectionChanged += OnHandChanged;

        BuildHand();
    }

    private void OnHandChanged(CardCollection<PlayableCard> hand)
    {
        BuildHand();
    }

    private void BuildHand()
    {
        handView.handCards.Clear();

        foreach (PlayableCard c in playerModel.hand)
        {
            PlayableCardView view = TrixGameView.Instance.GetCardViewForModel(c);
            view.onCardSelected = SelectCard;
            view.viewInteractable = canChooseCard;
            handView.AddCard(view);
        }

        handView.ArrangeCards();
    }

    public void OnKingdomChoice()
    {
        if (playerModel == null)
        {
            return;
        }

        if (playerType == Type.Local)
        {
            // With no callback the panel's choice goes to the event handler
            KingdomSelectionView.Instance.Show(null);
        }
        else if (playerType == Type.AI)
        {
            StartAi(ChooseKingdomAsAi(playerModel));
        }
    }

    public void OnTurnBegin()
    {
        if (playerModel == null)
        {
            return;
        }

        // A seat turned AI during the doubling phase still has to double
        if (IsDoublingFor(playerModel))
        {
            if (playerType == Type.AI)
            {
                StartAi(DoubleAsAi(playerModel));
            }

            return;
        }

        if (!IsTurnOf(playerModel))
        {
            return;
        }

        if (playerType == Type.Local)
        {
            canChooseCard = true;
            SetCardsInteractable(true);

            if (CardDropArea.Instance != null)
            {
                CardDropArea.Instance.ShowArea();
            }
        }
        else if (playerType == Type.AI)
        {
            StartAi(PlayAsAi(playerModel));
        }
    }

    public void OnDoublingBegin()
    {
        doubling = true;

        if (playerModel == null || !IsDoublingFor(playerModel))
        {
            return;
        }

        if (playerType == Type.Local)
        {
            if (doublingPanel != null)
            {
                doublingPanel.SetActive(true);
            }
        }
        else
        {
            StartAi(DoubleAsAi(playerModel));
        }
    }

    public void OnDoublingEnd()
    {
        doubling = false;

        if (doublingPanel != null)
        {
            doublingPanel.SetActive(false);
        }
    }

    /// <summary>
    /// The Done button of the local doubling: the seat reports that its doubles are final.
    /// </summary>
    public void DoneDoubling()
    {
        if (!doubling || playerType != Type.Local || playerModel == null || !IsDoublingFor(playerModel))
        {
            return;
        }

        doubling = false;

        if (doublingPanel != null)
        {
            doublingPanel.SetActive(false);
        }

        Events.FinishedDoubling(playerModel);
    }

    /// <summary>
    /// Turn timeout (PlayTimer on the master): a random kingdom or a random valid card, whatever the
    /// seat type.
    /// </summary>
    public void ForceRandomPlay()
    {
        TrixGame game = Game;

        if (game == null || playerModel == null)
        {
            return;
        }

        if (game.choosingGameType)
        {
            Events.ChoseKingdom((TrixGame.GameType)Random.Range(0, 2));
            return;
        }

        List<PlayableCard> cards = playerModel.FilterValidCards();

        if (cards.Count == 0)
        {
            return;
        }

        EndLocalTurn();
        Events.PlayCard(playerModel, cards[Random.Range(0, cards.Count)]);
    }

    /// <summary>
    /// A tap or a drop on one of this seat's cards. Only a Local seat answers: during the doubling
    /// phase an own Queen or King of hearts toggles its double, during its turn a valid card is
    /// played, and any other card goes back to the hand.
    /// </summary>
    private void SelectCard(CardView cv)
    {
        PlayableCardView view = cv as PlayableCardView;

        if (view == null || playerType != Type.Local || playerModel == null)
        {
            return;
        }

        PlayableCard c = view.model;

        if (IsDoublingFor(playerModel))
        {
            // After Done no more toggles, even before the game hears of it
            if (doubling && playerModel.hand.cards.Contains(c) && Game.IsValidPlay(playerModel, c))
            {
                // In the doubling phase a play toggles the card's double
                Events.PlayCard(playerModel, c);
                ComplexSubGameDoubledCardsView.Instance.ToggleCardState(playerModel, c);
            }

            return;
        }

        if (!canChooseCard || !IsTurnOf(playerModel))
        {
            return;
        }

        // The Trix rules accept any card for the current player, so the hand is checked here
        if (playerModel.hand.cards.Contains(c) && Game.IsValidPlay(playerModel, c))
        {
            EndLocalTurn();
            Events.PlayCard(playerModel, c);
            handView.RemoveCard(view);
        }
        else
        {
            handView.ArrangeCards();
        }
    }

    private void EndLocalTurn()
    {
        if (!canChooseCard)
        {
            return;
        }

        canChooseCard = false;
        SetCardsInteractable(false);

        if (CardDropArea.Instance != null)
        {
            CardDropArea.Instance.HideArea();
        }
    }

    private void SetCardsInteractable(bool interactable)
    {
        foreach (CardView cv in handView.handCards)
        {
            PlayableCardView view = cv as PlayableCardView;

            if (view != null)
            {
                view.viewInteractable = interactable;
            }
        }
    }

    /// <summary>
    /// Runs one AI answer at a time, so a turn begun twice is answered once. Each answer clears
    /// aiThinking when it is done.
    /// </summary>
    private void StartAi(IEnumerator answer)
    {
        if (aiThinking)
        {
            return;
        }

        aiThinking = true;
        StartCoroutine(answer);
    }

    private IEnumerator ChooseKingdomAsAi(TrixPlayer me)
    {
        yield return new WaitForSeconds(thinkingTime);

        aiThinking = false;
        TrixGame game = Game;

        if (game != null && game.choosingGameType && game.currentPlayer == me.playerIndex)
        {
            Events.ChoseKingdom(Ai.GetGameType(me));
        }
    }

    private IEnumerator PlayAsAi(TrixPlayer me)
    {
        yield return new WaitForSeconds(thinkingTime);

        TrixGame game = Game;

        if (!IsTurnOf(me))
        {
            aiThinking = false;
        }
        else
        {
            // The answer may come frames later (simulation) or be null
            Ai.GetPlay(game, (PlayableCard c) => OnAiPlay(me, c));
        }
    }

    private void OnAiPlay(TrixPlayer me, PlayableCard c)
    {
        aiThinking = false;

        if (!IsTurnOf(me))
        {
            return;
        }

        if (c == null || !me.hand.cards.Contains(c) || !Game.IsValidPlay(me, c))
        {
            List<PlayableCard> cards = me.FilterValidCards();
            c = cards.Count > 0 ? cards[Random.Range(0, cards.Count)] : null;
        }

        if (c != null)
        {
            Events.PlayCard(me, c);
        }
    }

    private IEnumerator DoubleAsAi(TrixPlayer me)
    {
        yield return new WaitForSeconds(thinkingTime);

        // A Remote seat doubles only if it turns AI (its player left) before it is done
        while (playerType == Type.Remote && IsDoublingFor(me))
        {
            yield return null;
        }

        aiThinking = false;

        if (!IsDoublingFor(me))
        {
            yield break;
        }

        TrixGame game = Game;
        List<PlayableCard> cards = Ai.GetDoubledCards(game, me);

        if (cards != null)
        {
            foreach (PlayableCard c in cards)
            {
                // A play toggles the double, so cards already doubled (a resumed game) are left
                if (me.hand.cards.Contains(c) && !game.complexSubGame.doubledCardsIndex.Contains(c.id))
                {
                    Events.PlayCard(me, c);
                }
            }
        }

        Events.FinishedDoubling(me);
    }

    /// <summary>
    /// True while a sub-game runs, its doubling phase is over and p is the one to play.
    /// </summary>
    private bool IsTurnOf(TrixPlayer p)
    {
        TrixGame game = Game;

        if (game == null || p == null || !game.gameStarted || game.choosingGameType)
        {
            return false;
        }

        if (game.currentGame == TrixGame.GameType.Complex)
        {
            if (!game.complexSubGame.gameStarted || game.complexSubGame.doublingTime)
            {
                return false;
            }
        }
        else if (!game.trixSubGame.gameStarted)
        {
            return false;
        }

        return game.CurrentGamePlayer.playerIndex == p.playerIndex;
    }

    /// <summary>
    /// True during the Complex doubling phase while p has not reported its doubles.
    /// </summary>
    private bool IsDoublingFor(TrixPlayer p)
    {
        TrixGame game = Game;

        return game != null && p != null
            && game.currentGame == TrixGame.GameType.Complex
            && game.complexSubGame.gameStarted
            && game.complexSubGame.doublingTime
            && !game.complexSubGame.playersThatDoubled.Contains(p.playerIndex);
    }
}
