/*
 * Chooses the current player's card in the Complex sub-game by sampling many random deals of the
 * unseen cards to the players still to act in the trick, and counting for each valid play how many
 * distinct deals make it a good play. Setup builds the unseen-card pool and a partly known base
 * hand for each later player, then starts a coroutine that spreads the sampling over frames within
 * a time budget. Repeated deals are filtered by a HashSet that compares per-hand card bitmasks.
 * The choice always comes back through the callback: at once when there is only one valid play or
 * nobody left to act, otherwise when the coroutine ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// One sampled deal: the cards already in the trick plus one hand per player still to act, in seat
/// order.
/// </summary>
public class MonteCarloComplexState
{
    public List<PlayableCard> cardsInTrick = new List<PlayableCard>();
    public List<List<PlayableCard>> playerCards = new List<List<PlayableCard>>();
    public List<long> masks = new List<long>();

    /// <summary>
    /// Appends one mask per hand, so it must run exactly once after playerCards is filled; a second
    /// call would add duplicate entries and make Equals fail against states built normally.
    /// </summary>
    public void GenerateMask()
    {
        foreach (var hand in playerCards)
        {
            long mask = 0;
            foreach (var card in hand)
            {
                mask |= card.mask;
            }

            masks.Add(mask);
        }
    }

    /// <summary>
    /// A play is good when it cannot take the trick: it is off-suit while following, it lies under
    /// a higher card of its suit already in the trick, or some later hand is forced to play above
    /// it.
    /// </summary>
    public bool IsGoodPlay(PlayableCard play)
    {
        if(cardsInTrick.Count > 0 && play.suit != cardsInTrick[0].suit)
        {
            return true;
        }
        else if(cardsInTrick.Where(x => x.suit == play.suit).Any(x => x.value > play.value))
        {
            // For example, a 7 played under a 9 of the same suit already in the trick.
            return true;
        }
        else
        {
            // One forced hand is enough; for example, with an empty trick and a Jack led, a hand
            // holding only the Queen and King of that suit must overtake, so HasBetterResponse is
            // false and the play is good.
            for (int handIndex = 0; handIndex < playerCards.Count; handIndex++)
            {
                var hand = playerCards[handIndex];
                var hasBetterPlay = HasBetterResponse(play, hand);

                if (!hasBetterPlay)
                {
                    return true;
                }
            }
            
        }

        return false;
    }

    /// <summary>
    /// True when the hand can stay under the play, being void in the trick suit or holding a lower
    /// card of it; when leading, the trick suit is the play's own suit.
    /// </summary>
    private bool HasBetterResponse(PlayableCard play, List<PlayableCard> cards)
    {
        var trickSuit = cardsInTrick.Count > 0 ? cardsInTrick[0].suit : play.suit;
        if(cards.All(x => x.suit != trickSuit))
        {
            return true;
        }

        var bestPlay = cards.Where(pc => pc.suit == trickSuit)
                            .OrderBy(pc => pc.value)
                            .FirstOrDefault();
        return bestPlay != null && bestPlay.value < play.value;
    }

    /// <summary>
    /// Equality looks only at the masks, hand by hand in seat order; cardsInTrick is left out
    /// because every state from one engine shares the same list.
    /// </summary>
    public override bool Equals(object o)
    {
        var other = o as MonteCarloComplexState;
        if (other == null)
        {
            return false;
        }

        if (masks.Count != other.masks.Count)
        {
            return false;
        }

        for(int maskIndex = 0; maskIndex < masks.Count; maskIndex++)
        {
            if(masks[maskIndex] != other.masks[maskIndex])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The XOR of the masks, cut to int, gives equal states equal hashes; unequal deals may
    /// collide, and Equals then tells them apart.
    /// </summary>
    public override int GetHashCode()
    {
        long hash = 0;
        foreach (var mask in masks)
        {
            hash ^= mask;
        }
        return (int)hash;
    }
}

public class MonteCarloComplexEngine : MonoBehaviour
{
    /// <summary>
    /// Fraction of each later player's hidden cards that counts as known when the base hands are
    /// built.
    /// </summary>
    [Range(0f, 1f)]
    public float knowledgeRatio;
    public int statesSearchedPerFrame = 10;
    public float thinkingTime = 5;

    List<PlayableCard> basicDeck;
    /// <summary>
    /// The cards treated as known for each player still to act; every sampled deal starts from a
    /// copy of these.
    /// </summary>
    List<List<PlayableCard>> baseHands = new List<List<PlayableCard>>();

    List<PlayableCard> cardsInTrick;
    ComplexSubGame game;
    /// <summary>
    /// One counter per entry of validPlays at the same index, incremented for each distinct deal in
    /// which that play is good.
    /// </summary>
    List<int> goodPlays;
    int numberOfCards;

    int numberOfPlayers;
    HashSet<MonteCarloComplexState> searchedStates = new HashSet<MonteCarloComplexState>();
    /// <summary>
    /// Pool of unseen cards dealt out at random; it is reshuffled in place on every sample.
    /// </summary>
    List<PlayableCard> validCards;
    List<PlayableCard> validPlays;

    /// <summary>
    /// The deck is built here, so Setup relies on Start having already run.
    /// </summary>
    void Start()
    {
        basicDeck = PlayableCard.GenerateBasicDeck();
    }

    public void Setup(ComplexSubGame state, System.Action<PlayableCard> actionCallback)
    {
        game = state;

        validPlays = state.CurrentPlayer.FilterValidCards();

        if (validPlays.Count == 1)
        {
            actionCallback(validPlays[0]);
            return;
        }

        goodPlays = new List<int>();
        foreach (var play in validPlays)
        {
            goodPlays.Add(0);
        }

        var playedCards = game.playedCards;
        // The pool starts as every unplayed card not held by the current player; trick cards and
        // known opponent cards are removed below.
        validCards = basicDeck.Where(x => !playedCards.Contains(x)).ToList();
        validCards.RemoveAll(x => game.CurrentPlayer.hand.cards.Contains(x));

        numberOfCards = game.CurrentPlayer.hand.Count;
        // Players still to act after this one, assuming four seats; with two cards already in the
        // trick this is 1.
        numberOfPlayers = 3 - game.currentTrick.plays.Count;
        cardsInTrick = new List<PlayableCard>();
        for (int playIndex = 0; playIndex < game.currentTrick.plays.Count; playIndex++)
        {
            validCards.Remove(game.currentTrick.plays[playIndex].Card);
            cardsInTrick.Add(game.currentTrick.plays[playIndex].Card);
        }

        // As the last to act there are no unknown hands to sample, so the single state decides:
        // the highest-valued good card, or the highest valid card when none is good.
        if(numberOfPlayers == 0)
        {
            var complexState = GenerateState();
            var goodCards = validPlays.Where(card => complexState.IsGoodPlay(card)).ToList();
            if(goodCards.Count == 0)
            {
                goodCards = validPlays;
            }
            var bestCard = goodCards.OrderByDescending(x => x.value).FirstOrDefault();
            actionCallback(bestCard);
            return;
        }

        baseHands = new List<List<PlayableCard>>();
        for (int player = 0; player < numberOfPlayers; player++)
        {
            var playerHand = game.players[(game.currentPlayerIndex + 1 + player) % 4].hand;
            // With 8 cards and a knowledgeRatio of 0.5, four hidden cards count as known.
            var numberOfVisibleCards = Mathf.FloorToInt(playerHand.Count * knowledgeRatio);

            var index = 0;
            baseHands.Add(new List<PlayableCard>());
            foreach (var card in playerHand)
            {
                // Visible cards are always known and do not use up the quota, which is filled by
                // the first hidden cards in hand order.
                if (card.visible)
                {
                    baseHands[player].Add(card);
                    validCards.Remove(card);
                }
                else
                {
                    if (index < numberOfVisibleCards)
                    {
                        baseHands[player].Add(card);
                        validCards.Remove(card);
                        index++;
                    }
                }
            }
        }

        StartCoroutine(RunMonteCarlo(thinkingTime, actionCallback));
    }

    private IEnumerator RunMonteCarlo(float time, System.Action<PlayableCard> actionCallback)
    {
        searchedStates.Clear();
        float t = 0;
        int rep = 0;
        // Fewer cards in hand shorten the search: 4 cards give a factor of 0.5, so 5 seconds
        // become 2.5, and 8 or more cards keep the full time.
        time *= Mathf.Clamp((float)numberOfCards / 8, 0.5f, 1);
        while (t < time)
        {
            for (int i = 0; i < statesSearchedPerFrame; i++)
            {
                var state = GenerateState();
                // A repeated deal only increments rep, so each distinct deal votes once.
                if (searchedStates.Contains(state) == false)
                {
                    searchedStates.Add(state);
                    for (int j = 0; j < validPlays.Count; j++)
                    {
                        var card = validPlays[j];
                        if (state.IsGoodPlay(card))
                        {
                            goodPlays[j] += 1;
                        }
                    }
                }
                else
                {
                    rep++;
                }
            }
            // Time is summed from frame durations, so the budget is in real seconds whatever
            // number of samples fit in each frame.
            t += Time.deltaTime;
            yield return null;
        }
        var sb = new StringBuilder();
        var best = 0;
        for (int i = 0; i < validPlays.Count; i++)
        {
            sb.AppendFormat("[{0} : {1}] ", validPlays[i], goodPlays[i]);
            if (goodPlays[i] > best)
            {
                best = goodPlays[i];
            }
        }
        // Every play that reached the top count is kept as a candidate.
        var bestCards = validPlays.Where((c, i) => goodPlays[i] == best).ToList();
        PlayableCard chosen = null;
        // When no deal ever made a play good, the lowest-weighted card is given up; otherwise the
        // highest-weighted card among the most often good plays is dumped.
        if (best == 0)
        {
            chosen = bestCards.OrderBy(x => GetComplexValue(x)).FirstOrDefault();
        }
        else
        {
            chosen = bestCards.OrderByDescending(x => GetComplexValue(x)).FirstOrDefault();
        }

        actionCallback.Invoke(chosen);
    }

    /// <summary>
    /// Tie-break weight: the KH card 50, any queen 40, a diamond its value plus 10, any other card
    /// its plain value.
    /// </summary>
    private int GetComplexValue(PlayableCard c)
    {
        if(c.value == PlayableCard.Value.Queen)
        {
            return 40;
        }
        else if(c.ToString() == "KH")
        {
            return 50;
        }
        else if(c.suit == PlayableCard.Suit.Diamonds)
        {
            return ((int)c.value) + 10;
        }
        else
        {
            return (int)c.value;
        }
    }

    /// <summary>
    /// Generates a new state by shuffling the unknown cards amongst the other players and spliting the deck between them
    /// </summary>
    private MonteCarloComplexState GenerateState()
    {
        var state = new MonteCarloComplexState();
        // The list is shared with the engine, not copied.
        state.cardsInTrick = cardsInTrick;
        // Shuffling the shared pool in place makes each call deal a different random split.
        TrixUtil.Shuffle(validCards);

        for (int player = 0; player < numberOfPlayers; player++)
        {
            // Each hand is copied so that topping it up leaves baseHands unchanged.
            state.playerCards.Add(new List<PlayableCard>(baseHands[player]));
        }

        // formOn walks through the pool so slices never overlap; with 5 cards in hand and 2 known,
        // a hand takes the next 3 pool cards and formOn moves on by 3.
        int formOn = 0;
        for (int player = 0; player < numberOfPlayers; player++)
        {
            var numberOfCards = this.numberOfCards - state.playerCards[player].Count;
            state.playerCards[player].AddRange(validCards.Skip(formOn).Take(numberOfCards));
            formOn += numberOfCards;
        }

        state.GenerateMask();

        return state;
    }
}
