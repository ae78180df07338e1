using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeartsGame : Game<PlayableCard, HeartsPlayer>
{
    /// <summary>
    /// One card played in a trick and the player who played it. Score counts 1 per heart and 13 for
    /// the queen of spades, so a full deck holds 26 points.
    /// </summary>
    public class TrickEntry
    {
        public HeartsPlayer player;
        public PlayableCard card;

        public TrickEntry(HeartsPlayer p, PlayableCard c)
        {
            this.player = p;
            this.card = c;
        }

        public int Score
        {
            get
            {
                if (card.suit == PlayableCard.Suit.Hearts)
                {
                    return 1;
                }
                else if (card.ToString() == "QS")
                {
                    return 13;
                }

                return 0;
            }
        }
    }

    public class Trick
    {
        public List<TrickEntry> plays = new List<TrickEntry>();
        public HeartsPlayer winner;

        /// <summary>
        /// The led suit is the suit of the first card played. It is null until someone plays.
        /// </summary>
        public PlayableCard.Suit? Suit
        {
            get
            {
                if (plays.Count == 0)
                {
                    return null;
                }

                return plays[0].card.suit;
            }
        }

        public int TrickScore
        {
            get
            {
                return plays.Sum(te => te.Score);
            }
        }
    }

    public List<HeartsPlayer> players = new List<HeartsPlayer>();
    public List<Trick> tricks = new List<Trick>();
    public Trick currentTrick;
    public bool brokeHearts;

    private int currentPlayerIndex;

    public bool gameStarted = false;

    public Action onCardsDealt;
    public Action onHeartsBroken;
    public Action<HeartsPlayer> onPlayerTurn;
    public Action<Trick> onTrickCleared;

    /// <summary>
    /// The player whose turn it is. currentPlayerIndex always stays in 0..3.
    /// </summary>
    public HeartsPlayer CurrentPlayer { get { return players[currentPlayerIndex]; } }

    public HeartsGame()
    {
        for (int i = 0; i < 4; i++)
        {
            players.Add(new HeartsPlayer(i, this));
        }

        gameStarted = false;
    }

    /// <summary>
    /// An Ace counts as 13 whatever its enum value. Every other card counts as its enum value.
    /// </summary>
    private int NumericalCardValue(PlayableCard pc)
    {
        if (pc.value == PlayableCard.Value.Ace)
        {
            return 13;
        }

        return (int)pc.value;
    }

    public int GetPlayerScore(int playerIndex)
    {
        return GetPlayerScore(players[playerIndex]);
    }

    public int GetPlayerScore(HeartsPlayer hp)
    {
        return tricks.Sum(t => t.winner == hp ? t.TrickScore : 0);
    }

    /// <summary>
    /// Rejects a player who is not on turn or a card not in hand. Then it applies the rules in
    /// order: follow suit; on the first trick a player with no card of the led suit may not play
    /// points; the lead of the first trick must be the two of clubs; hearts may be led only once
    /// they are broken. A hand that holds nothing else may play them.
    /// </summary>
    public override bool IsValidPlay(HeartsPlayer p, PlayableCard c)
    {
        if (p.playerIndex != currentPlayerIndex || !p.hand.cards.Contains(c))
        {
            return false;
        }

        // tricks only grows in ClearTrick, so this stays true for all four plays of the first
        // trick.
        bool firstLead = tricks.Count == 0;

        // Suit has been led
        if (currentTrick.Suit.HasValue)
        {
            // No more cards of that suit
            if (p.SuitCount(currentTrick.Suit.Value) == 0)
            {
                // If it's the first lead, no points whatsoever
                if (firstLead)
                {
                    return (c.suit != PlayableCard.Suit.Hearts && c.ToString() != "QS") || p.hand.All(h => h.suit == PlayableCard.Suit.Hearts || h.ToString() == "QS");
                }

                // after first lead you can play anything
                return true;
            }
            // The suit has been led but the player has available cards from that suit: only valid
            return c.suit == currentTrick.Suit.Value;
        }

        // First play of the game: 2 of clubs
        if (firstLead)
        {
            return c.ToString() == "2C";
        }

        // Hearts have been broken: you can play anything
        if (brokeHearts)
        {
            return true;
        }

        // No hearts have been broken yet: a heart is valid only from a hand of hearts
        return c.suit != PlayableCard.Suit.Hearts || p.SuitCount(PlayableCard.Suit.Hearts) == p.hand.Count;
    }

    /// <summary>
    /// An invalid play is ignored without notice. Callers check IsValidPlay first if they need to
    /// react.
    /// </summary>
    public override void PlayCard(HeartsPlayer p, PlayableCard c)
    {
        if (IsValidPlay(p, c))
        {
            currentTrick.plays.Add(new TrickEntry(p, c));
            p.hand.Remove(c);

            if (onCardPlayed != null)
            {
                onCardPlayed(p, c);
            }

            // Next player's turn
            if (currentTrick.plays.Count == 4)
            {
                ClearTrick();
            }
            else
            {
                currentPlayerIndex = (currentPlayerIndex + 1 == 4) ? 0 : (currentPlayerIndex + 1);
                if (onPlayerTurn != null)
                {
                    onPlayerTurn(CurrentPlayer);
                }
            }
        }
    }

    /// <summary>
    /// The winner is the highest card of the led suit, and cards of other suits never win. Hearts
    /// become broken only when the trick clears, not at the moment a heart is played.
    /// </summary>
    private void ClearTrick()
    {
        Debug.Log("Clear");
        tricks.Add(currentTrick);

        int highestValueInSuit = -1;

        foreach (TrickEntry te in currentTrick.plays)
        {
            // Only relevant cards
            if (te.card.suit == currentTrick.Suit.Value)
            {
                int cardValue = NumericalCardValue(te.card);

                if (cardValue > highestValueInSuit)
                {
                    currentTrick.winner = te.player;
                    highestValueInSuit = cardValue;
                }
            }

            if (!brokeHearts && te.card.suit == PlayableCard.Suit.Hearts)
            {
                brokeHearts = true;
                if (onHeartsBroken != null)
                {
                    onHeartsBroken();
                }
            }
        }

        // Listeners get the finished trick with its winner before currentTrick is replaced.
        if (onTrickCleared != null)
        {
            onTrickCleared(currentTrick);
        }

        // 52 cards dealt four ways make 13 tricks, which ends the game.
        if (tricks.Count == 13)
        {
            if (onGameEnded != null)
            {
                onGameEnded();
            }

            gameStarted = false;
        }
        else
        {
            currentPlayerIndex = currentTrick.winner.playerIndex;
            currentTrick = new Trick();

            if (onPlayerTurn != null)
            {
                onPlayerTurn(CurrentPlayer);
            }
        }
        
    }

    public override void RestartGame()
    {
        gameStarted = true;
        // Dealing sets the first player to whoever holds the two of clubs. That player's turn is
        // announced after the trick state is reset.
        DealCards();

        tricks = new List<Trick>();
        currentTrick = new Trick();
        brokeHearts = false;

        if (onPlayerTurn != null)
        {
            onPlayerTurn(CurrentPlayer);
        }
    }

    private void DealCards()
    {
        CardCollection<PlayableCard> deck = new CardCollection<PlayableCard>(PlayableCard.GenerateBasicDeck());
        deck.Shuffle();

        int playerIndex = 0;

        // Deals in turn, one card per seat, so each seat ends with 13 cards.
        while (deck.cards.Count > 0)
        {
            PlayableCard card = deck.Draw();
            players[playerIndex].hand.Add(card);

            // First card always starts with this
            if (card.ToString() == "2C")
            {
                currentPlayerIndex = playerIndex;
            }

            playerIndex = (playerIndex + 1) % 4;
        }

        foreach (HeartsPlayer hp in players)
        {
            hp.hand.Order();
        }

        if (onCardsDealt != null)
        {
            onCardsDealt();
        }
    }
}
