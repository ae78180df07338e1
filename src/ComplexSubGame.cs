/*
 * Runs one trick-taking sub-game of a match. It has two phases: a doubling phase in which queens
 * and the KH card can be marked, then thirteen four-card tricks under follow-suit rules with
 * penalty scoring. TrixGame drives it through RestartGame, PlayCard, FinishedDoubling and Resume.
 * Each play changes the shared card objects held by mainGame and appends to the current Trick;
 * then either the turn passes to the next seat or ClearTrick resolves the trick. Tricks and
 * entries keep only seat and card indices, resolved through mainGame on demand, so SetMainGame
 * must relink them before any score or card lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;

public class ComplexSubGame : Game<PlayableCard, TrixPlayer>
{
    /// <summary>
    /// The owning match, which supplies card objects, players and the round index used for
    /// sub-scores. It is left out of JSON and restored by SetMainGame.
    /// </summary>
    [JsonIgnore]
    public TrixGame mainGame;
    /// <summary>
    /// Once SetMainGame runs, this is the same list object as mainGame.players. It is indexed by
    /// currentPlayerIndex, which relies on seat i sitting at position i.
    /// </summary>
    [JsonIgnore]
    public List<TrixPlayer> players = new List<TrixPlayer>();
    public List<Trick> tricks = new List<Trick>();
    /// <summary>
    /// Card ids marked during the doubling phase. Ids rather than objects are kept so the list goes
    /// through JSON; they are resolved against mainGame.gameCards when needed.
    /// </summary>
    public List<int> doubledCardsIndex = new List<int>();
    public List<PlayableCard> playedCards = new List<PlayableCard>();
    /// <summary>
    /// Distinct seat indices that have finished doubling; reaching four ends the phase.
    /// </summary>
    public List<int> playersThatDoubled = new List<int>();

    /// <summary>
    /// One trick: up to four entries in play order, the winning seat once resolved, and the
    /// per-seat score changes it produced.
    /// </summary>
    public class Trick : IDeserializable
    {
        [JsonIgnore]
        public ComplexSubGame game;
        public List<TrickEntry> plays = new List<TrickEntry>();
        /// <summary>
        /// Stays -1 until ClearTrick picks the winner; Winner and both scoring methods need it set.
        /// </summary>
        public int winnerIndex = -1;
        /// <summary>
        /// Filled with four zeros and then per-seat amounts by AddScoresSolo or
        /// AddScoresPartnership.
        /// </summary>
        public List<int> scores = new List<int>();

        public Trick()
        {
        }

        public Trick(ComplexSubGame g)
        {
            this.game = g;
        }

        public TrixPlayer Winner
        {
            get
            {
                // Enumerable.First throws when no player matches winnerIndex, so this can only be
                // used after ClearTrick.
                return this.game.mainGame.players.First(p => p.playerIndex == this.winnerIndex);
            }
        }

        public PlayableCard.Suit? Suit
        {
            get
            {
                // The led suit is the first entry's suit. Before any play there is none, and
                // IsValidPlay treats that as a free lead.
                if (this.plays.Count == 0)
                {
                    return null;
                }

                return this.plays[0].Card.suit;
            }
        }

        public int TrickScore
        {
            get
            {
                // Adds each card's penalty and a flat -15 per trick. Example: one undoubled
                // diamond (-10) and an undoubled KH (-75) give -85 - 15 = -100; a trick with no
                // penalty cards still costs -15.
                return this.plays.Sum(te => te.NegativeScore) - 15;
            }
        }

        public List<TrickEntry> PositiveScores
        {
            get
            {
                // Returns the entries whose card was doubled, not numbers; callers read
                // PositiveScore from each entry.
                return this.plays.Where(te => te.doubled).ToList();
            }
        }

        public override string ToString()
        {
            // Reads plays[0] to plays[3], so it expects a full trick.
            return String.Format("Trick : [ {0}, {1}, {2}, {3} ] Score : {4}",
                this.plays[0], this.plays[1], this.plays[2], this.plays[3], this.TrickScore);
        }

        public void OnDeserialize()
        {
            // The game references are excluded from JSON, so the trick and its entries are
            // relinked to the complex sub-game held by TrixGameView.Instance. SetMainGame relinks
            // them again to whichever match adopts this sub-game.
            this.game = TrixGameView.Instance.game.complexSubGame;

            foreach (TrickEntry te in this.plays)
            {
                te.game = this.game;
            }
        }
    }

    /// <summary>
    /// One card played into a trick, stored as a seat index and a card id. Card and Player resolve
    /// these through game.mainGame, so game must be set before they are read.
    /// </summary>
    public class TrickEntry
    {
        [JsonIgnore]
        public ComplexSubGame game;
        public int playerIndex;
        public int cardIndex;
        /// <summary>
        /// Captured at play time from doubledCardsIndex, so later changes to that list do not alter
        /// recorded tricks.
        /// </summary>
        public bool doubled;

        public TrickEntry()
        {
        }

        public TrickEntry(ComplexSubGame g, TrixPlayer p, PlayableCard c, bool isDoubled)
        {
            this.playerIndex = p.playerIndex;
            this.cardIndex = c.id;
            this.doubled = isDoubled;
            this.game = g;
        }

        public PlayableCard Card
        {
            get
            {
                return this.game.mainGame.gameCards.First(pc => pc.id == cardIndex);
            }
        }

        public TrixPlayer Player
        {
            get
            {
                return this.game.mainGame.players.First(p => p.playerIndex == playerIndex);
            }
        }

        public int NegativeScore
        {
            get
            {
                // Order matters here. QD is tested before the diamond rule, so it costs -35 (or
                // -60 doubled) rather than -10. Every other diamond costs -10 whether doubled or
                // not, other queens -25 or -50, KH -75 or -150, and any other card nothing.
                if (this.Card.ToString() == "QD")
                {
                    return this.doubled ? -60 : -35;
                }
                else if (this.Card.suit == PlayableCard.Suit.Diamonds)
                {
                    return -10;
                }
                else if (this.Card.value == PlayableCard.Value.Queen)
                {
                    return this.doubled ? -50 : -25;
                }
                else if (this.Card.ToString() == "KH")
                {
                    return this.doubled ? -150 : -75;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int PositiveScore
        {
            get
            {
                // A bonus exists only for doubled cards: 25 for any queen, QD included, and 75 for
                // KH; everything else pays nothing.
                if (!this.doubled)
                {
                    return 0;
                }

                if (this.Card.value == PlayableCard.Value.Queen)
                {
                    return 25;
                }
                else if (this.Card.ToString() == "KH")
                {
                    return 75;
                }
                else
                {
                    return 0;
                }
            }
        }

        public override string ToString()
        {
            // A leading + marks a doubled card.
            return String.Format("{0}{1}", this.doubled ? "+" : string.Empty, Card);
        }
    }

    [JsonIgnore]
    public Action onGameBegin;
    [JsonIgnore]
    public Action onDoublingBegin;
    [JsonIgnore]
    public Action onDoublingEnded;
    [JsonIgnore]
    public Action<TrixPlayer, PlayableCard> onDoubledCard;
    [JsonIgnore]
    public Action<TrixPlayer> onPlayerTurn;
    [JsonIgnore]
    public Action<Trick> onTrickCleared;

    /// <summary>
    /// The seat to act, also used as the index into players. SetLeadPlayer sets it to the lead,
    /// each play advances it modulo 4, and ClearTrick hands it to the trick winner.
    /// </summary>
    public int currentPlayerIndex;
    public bool gameStarted;

    /// <summary>
    /// True from RestartGame until EndDoublingPhase. While it is set, PlayCard toggles doubles
    /// instead of playing cards.
    /// </summary>
    public bool doublingTime;

    public Trick currentTrick;

    #region Accessors

    public List<PlayableCard> DoubledCards
    {
        get
        {
            // Resolves the stored ids to card objects, in the order they were doubled.
            return this.doubledCardsIndex.Select(p => this.mainGame.gameCards.First(gc => gc.id == p)).ToList();
        }
    }

    public TrixPlayer CurrentPlayer
    {
        get
        {
            return this.players[this.currentPlayerIndex];
        }
    }

    #endregion

    #region Game

    public void SetLeadPlayer(TrixPlayer tp)
    {
        this.currentPlayerIndex = tp.playerIndex;
    }

    /// <summary>
    /// Starts a fresh deal of this sub-game in the doubling phase. It clears tricks and doubles,
    /// fires the begin and doubling-begin events, then marks the doublable cards playable. The lead
    /// seat must already be set through SetLeadPlayer.
    /// </summary>
    public override void RestartGame()
    {
        this.tricks = new List<Trick>();
        this.currentTrick = new Trick(this);
        this.doubledCardsIndex = new List<int>();
        this.doublingTime = true;
        this.playersThatDoubled.Clear();
        this.gameStarted = true;

        if (this.onGameBegin != null)
        {
            this.onGameBegin();
        }

        if (this.onDoublingBegin != null)
        {
            this.onDoublingBegin();
        }

        this.SetValidDoubleCards();
    }

    /// <summary>
    /// Replays the UI events for the saved phase without changing game state. It does nothing once
    /// gameStarted is false.
    /// </summary>
    public override void Resume()
    {
        if (this.gameStarted)
        {
            if (this.doublingTime)
            {
                if (this.onDoublingBegin != null)
                {
                    this.onDoublingBegin();
                }

                this.SetValidDoubleCards();
            }
            else
            {
                this.SetValidCards(this.CurrentPlayer);

                if (this.onPlayerTurn != null)
                {
                    this.onPlayerTurn(this.CurrentPlayer);
                }
            }
        }
    }

    /// <summary>
    /// The guard makes a second call return at once, since FinishedDoubling and direct callers can
    /// both reach here. Doubled cards are revealed before onDoublingEnded fires; then the lead seat
    /// gets its valid cards and its turn.
    /// </summary>
    public void EndDoublingPhase()
    {
        if (!this.doublingTime)
        {
            return;
        }

        this.doublingTime = false;

        this.SetupDoubledCards();

        if (this.onDoublingEnded != null)
        {
            this.onDoublingEnded();
        }

        this.SetValidCards(this.CurrentPlayer);

        if (this.onPlayerTurn != null)
        {
            this.onPlayerTurn(this.CurrentPlayer);
        }
    }

    /// <summary>
    /// Solo scoring for a resolved trick. Each doubled card's bonus goes to the seat that played
    /// it, and the trick's penalty goes to the winner. The results are added to each player's score
    /// and to the current round's sub-score.
    /// </summary>
    private void AddScoresSolo(Trick t)
    {
        for (int i = 0; i < 4; ++i)
        {
            t.scores.Add(0);
        }

        foreach (TrickEntry te in t.PositiveScores)
        {
            if (te.playerIndex == t.winnerIndex)
            {
                // Haha subsequent penalty card goes to the last trick winner that isnt the same
                int indexCorrection = t.winnerIndex;

                // tricks already holds this trick, because ClearTrick adds it first, so the scan
                // skips it and walks back to the latest trick taken by a different seat. Example:
                // winners 2, 0, and now 0 again, taking its own doubled KH. The scan skips both 0s
                // and gives +75 to seat 2. If no other seat has won a trick, the bonus stays with
                // the winner.
                for (int i = tricks.Count - 1; i >= 0; --i)
                {
                    if (tricks[i].winnerIndex != t.winnerIndex)
                    {
                        indexCorrection = tricks[i].winnerIndex;
                        break;
                    }
                }

                t.scores[indexCorrection] += te.PositiveScore;
            }
            else
            {
                t.scores[te.playerIndex] += te.PositiveScore;
            }
        }

        // trick winner takes the trick's penalty
        t.scores[this.currentTrick.winnerIndex] += this.currentTrick.TrickScore;

        // Now add up all the points
        for (int i = 0; i < 4; ++i)
        {
            // score is the match total. subScores is indexed by mainGame.CurrentRound, which is
            // dealsCount - 1, so the first deal records into slot 0.
            this.players[i].score += t.scores[i];
            this.players[i].subScores[mainGame.CurrentRound] += t.scores[i];
        }
    }

    /// <summary>
    /// Partnership scoring. A doubled card taken by its own side cannot reward that side, so the
    /// bonus goes to the next seat, which is on the other team because teams are split by seat
    /// parity.
    /// </summary>
    private void AddScoresPartnership(Trick t)
    {
        for (int i = 0; i < 4; ++i)
        {
            t.scores.Add(0);
        }

        foreach (TrickEntry te in t.PositiveScores)
        {
            // SameTeam is also true when the winner played the card itself. Example: seat 2 played
            // a doubled queen and seat 0 won, so 25 goes to seat (2 + 1) % 4 = 3. Had seat 1 won,
            // seat 2 would keep the 25.
            if (this.mainGame.SameTeam(te.Player, t.Winner))
            {
                // Give points to the next opponent
                int indexCorrection = (te.playerIndex + 1) % 4;
                t.scores[indexCorrection] += te.PositiveScore;
            }
            else
            {
                t.scores[te.playerIndex] += te.PositiveScore;
            }
        }

        // trick winner takes the trick's penalty
        t.scores[this.currentTrick.winnerIndex] += this.currentTrick.TrickScore;

        // Now add up all the points
        for (int i = 0; i < 4; ++i)
        {
            this.players[i].score += t.scores[i];
            this.players[i].subScores[mainGame.CurrentRound] += t.scores[i];
        }
    }

    /// <summary>
    /// Runs once the fourth card is in. It records the trick, picks the winner, scores the trick
    /// and notifies listeners. Then it either ends the sub-game after 13 tricks or gives the lead
    /// to the winner.
    /// </summary>
    private void ClearTrick()
    {
        this.tricks.Add(this.currentTrick);
        int currentWinningCardValue = -1;

        foreach (TrickEntry te in this.currentTrick.plays)
        {
            // Only cards of the led suit can win, and the highest NumericalCardValue among them
            // takes the trick. The first entry always matches the led suit, so winnerIndex is
            // always set here.
            if (te.Card.suit == this.currentTrick.Suit)
            {
                int value = te.Card.NumericalCardValue();

                if (value > currentWinningCardValue)
                {
                    this.currentTrick.winnerIndex = te.playerIndex;
                    currentWinningCardValue = value;
                }
            }
        }

        if (this.mainGame.scoreType == TrixGame.ScoringType.Solo)
        {
            this.AddScoresSolo(this.currentTrick);
        }
        else
        {
            this.AddScoresPartnership(this.currentTrick);
        }

        if (this.onTrickCleared != null)
        {
            this.onTrickCleared(this.currentTrick);
        }

        // Setting gameStarted to false lets TrixGame.Resume see this sub-game as finished.
        if (this.tricks.Count == 13)
        {
            // End game and start other game
            if (this.onGameEnded != null)
            {
                this.onGameEnded();
            }

            this.gameStarted = false;
        }
        else
        {
            // The trick winner leads the next trick.
            this.currentPlayerIndex = this.currentTrick.winnerIndex;
            this.currentTrick = new Trick(this);
            this.SetValidCards(this.CurrentPlayer);

            if (this.onPlayerTurn != null)
            {
                this.onPlayerTurn(this.CurrentPlayer);
            }
        }
    }

    /// <summary>
    /// During doubling, a valid card toggles its doubled mark. Otherwise the card leaves its
    /// owner's hand face up, goes into the current trick with its doubled flag, and play moves to
    /// the next seat or the trick is resolved.
    /// </summary>
    public override void PlayCard(TrixPlayer p, PlayableCard c)
    {
        // An invalid play is ignored without any event.
        if (this.IsValidPlay(p, c))
        {
            if (this.doublingTime)
            {
                this.DoubledCard(c);
            }
            else
            {
                c.Owner = null;
                c.played = true;
                c.visible = true;
                c.playable = false;

                currentTrick.plays.Add(new TrickEntry(this, p, c, this.doubledCardsIndex.Contains(c.id)));
                playedCards.Add(c);

                p.hand.Remove(c);

                if (this.onCardPlayed != null)
                {
                    this.onCardPlayed(p, c);
                }

                if (this.currentTrick.plays.Count == 4)
                {
                    this.ClearTrick();
                }
                else
                {
                    // Seats rotate by index, wrapping from 3 to 0.
                    this.currentPlayerIndex = (this.currentPlayerIndex + 1) % 4;

                    this.SetValidCards(this.CurrentPlayer);

                    if (this.onPlayerTurn != null)
                    {
                        this.onPlayerTurn(this.CurrentPlayer);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks player as ready to end doubling phase.
    /// </summary>
    public void FinishedDoubling(TrixPlayer tp)
    {
        // Repeat calls from the same seat are ignored, so only four distinct seats can end the
        // phase.
        if (!this.playersThatDoubled.Contains(tp.playerIndex))
        {
            this.playersThatDoubled.Add(tp.playerIndex);
        }

        if (this.playersThatDoubled.Count == 4)
        {
            this.EndDoublingPhase();
        }
    }

    public override bool IsValidPlay(TrixPlayer p, PlayableCard c)
    {
        // In the doubling phase any queen or the KH card passes, whatever the seat or hand;
        // ownership is not checked here.
        if (this.doublingTime)
        {
            // Only doublable cards are Queens and King of hearts
            if (c.value == PlayableCard.Value.Queen || c.ToString() == "KH")
            {
                return true;
            }

            return false;
        }

        // Outside doubling, only the seat to act may play, and only a card from its own hand.
        if (p.playerIndex != this.currentPlayerIndex || !p.hand.cards.Contains(c))
        {
            return false;
        }

        if (this.currentTrick.Suit.HasValue)
        {
            // A player holding any card of the led suit must follow it.
            if (p.SuitCount(this.currentTrick.Suit.Value) > 0)
            {
                return c.suit == this.currentTrick.Suit.Value;
            }
        }

        // First play of the trick, or player can't comply with current trick, anything goes
        return true;
    }

    #endregion

    #region Doubling phase

    private void DoubledCard(PlayableCard c)
    {
        // Works as a toggle: choosing a queen twice leaves it undoubled.
        if (this.doubledCardsIndex.Contains(c.id))
        {
            this.doubledCardsIndex.Remove(c.id);
        }
        else
        {
            this.doubledCardsIndex.Add(c.id);
        }
    }

    private void SetupDoubledCards()
    {
        foreach (int pci in this.doubledCardsIndex)
        {
            // Each doubled card becomes visible, and listeners learn which player owns it.
            PlayableCard doubledCard = this.mainGame.gameCards.First(p => p.id == pci);
            doubledCard.visible = true;

            if (this.onDoubledCard != null)
            {
                this.onDoubledCard(doubledCard.Owner, doubledCard);
            }
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Sets playable on every card in the match. Only the given player's own cards that pass
    /// IsValidPlay become true; every other player's cards are switched off.
    /// </summary>
    private void SetValidCards(TrixPlayer p)
    {
        foreach (PlayableCard pc in mainGame.gameCards)
        {
            if ((pc.Owner == p) && this.IsValidPlay(p, pc))
            {
                pc.playable = true;
            }
            else
            {
                pc.playable = false;
            }
        }
    }

    /// <summary>
    /// Marks every queen and the KH card in every hand playable, and all other cards not playable.
    /// </summary>
    private void SetValidDoubleCards()
    {
        foreach (PlayableCard pc in mainGame.gameCards)
        {
            if (pc.value == PlayableCard.Value.Queen || pc.ToString() == "KH")
            {
                pc.playable = true;
            }
            else
            {
                pc.playable = false;
            }
        }
    }

    /// <summary>
    /// Links this sub-game to its match and relinks the current and past tricks, whose game
    /// references are not serialized. AfterCreationSetup calls it after construction and after
    /// RebuildGame.
    /// </summary>
    public void SetMainGame(TrixGame tg)
    {
        this.mainGame = tg;
        this.players = tg.players;

        if (this.currentTrick != null)
        {
            this.currentTrick.game = this;

            foreach (TrickEntry te in this.currentTrick.plays)
            {
                te.game = this;
            }
        }

        foreach (Trick t in this.tricks)
        {
            t.game = this;

            foreach (TrickEntry te in t.plays)
            {
                te.game = this;
            }
        }
    }

    #endregion
}
