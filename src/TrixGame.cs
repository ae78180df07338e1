/*
 * Runs a four-player match. It owns the players and the shared card objects, deals hands, and lets
 * the kingdom holder pick TrixSubGame or ComplexSubGame; play and validity checks are then
 * forwarded to that sub-game. When a sub-game ends, the other one is selected automatically on the
 * next deal. AdvanceKingdom then passes the choice to the next seat, until eight deals have been
 * made and winners are computed. Sub-games are serialized apart from the match, so RebuildGame
 * deserializes all three and calls AfterCreationSetup to restore the links excluded from JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using UnityEngine;
using I2.Loc;

public class TrixGame : Game<PlayableCard, TrixPlayer>
{
    public enum ScoringType
    {
        None,
        Solo,
        Partnership,
    }

    public enum GameType
    {
        Trix,
        Complex,
    }

    /// <summary>
    /// A runtime collection built from cards by AfterCreationSetup; card lookups by id across the
    /// match go through it.
    /// </summary>
    [JsonIgnore]
    public CardCollection<PlayableCard> gameCards;

    /// <summary>
    /// Selects the scoring method in ComplexSubGame and the winner rule in AdvanceKingdom; any
    /// value other than Solo takes the partnership branches.
    /// </summary>
    public ScoringType scoreType;

    public List<TrixPlayer> players = new List<TrixPlayer>();
    public List<PlayableCard> cards = new List<PlayableCard>();

    [JsonIgnore]
    public TrixSubGame trixSubGame;
    [JsonIgnore]
    public ComplexSubGame complexSubGame;

    public GameType currentGame;

    public List<TrixPlayer> winners = new List<TrixPlayer>();

    [JsonIgnore]
    public Action onGameBegin;
    [JsonIgnore]
    public Action onCardsDealt;
    [JsonIgnore]
    public Action onAnyGameEnded;
    [JsonIgnore]
    public Action<TrixPlayer> onKingdomChoice;
    [JsonIgnore]
    public Action<GameType> onAutomaticGameTypeSelection;
    [JsonIgnore]
    public Action onKingdomChosen;

    #region Getters
    /// <summary>
    /// Maps currentGame to the sub-game that receives PlayCard, IsValidPlay and Resume.
    /// </summary>
    public Game<PlayableCard, TrixPlayer> CurrentGame
    {
        get {
            if (this.currentGame == GameType.Complex)
            {
                return this.complexSubGame;
            }
            else
            {
                return this.trixSubGame;
            }
        }
    }

    public int CurrentRound
    {
        get
        {
            // The zero-based index of the current deal into each player's subScores. After the
            // first deal dealsCount is 1, so this gives round 0.
            return this.dealsCount - 1;
        }
    }

    public string CurrentKingdomName
    {
        get
        {
            // Right-to-left locales show playerRawName, which comes from ScriptLocalization.Get,
            // instead of the Localized name.
            if (LocalizationManager.IsRight2Left)
            {
                return this.players[this.currentPlayer].playerRawName;
            }
            else
            {
                return this.players[this.currentPlayer].playerName;
            }
        }
    }

    public GameType CurrentGameType
    {
        get
        {
            return (this.CurrentGame is TrixSubGame) ? GameType.Trix : GameType.Complex;
        }
    }

    public string CurrentGameName
    {
        get
        {
            return this.CurrentGameType.ToString();
        }
    }

    public TrixPlayer CurrentGamePlayer
    {
        get
        {
            // While a kingdom choice is pending, the acting player is the kingdom holder rather
            // than the sub-game's current player.
            if (this.choosingGameType)
            {
                return this.players[this.currentPlayer];
            }

            return (this.CurrentGame is TrixSubGame) ? this.trixSubGame.CurrentPlayer : this.complexSubGame.CurrentPlayer;
        }
    }

    public bool gameStarted;
    #endregion

    public TrixGame()
    {
    }

    #region Default game creation
    /// <summary>
    /// Creates a new match: four seated players, random localized names, a deck and both sub-games,
    /// all linked through AfterCreationSetup. Seats 0 and 2 draw from the female name pool and
    /// seats 1 and 3 from the male pool, so each pool needs at least two names.
    /// </summary>
    public TrixGame(ScoringType scoringType)
    {
        this.scoreType = scoringType;

        for (int i = 0; i < 4; ++i)
        {
            this.players.Add(new TrixPlayer(i, this));
        }

        int maleNameCount = int.Parse(ScriptLocalization.Get("NAMES/MALE_COUNT", false));
        int femaleNameCount = int.Parse(ScriptLocalization.Get("NAMES/FEMALE_COUNT", false));

        List<int> availableMaleNames = new List<int>();
        List<int> availableFemaleNames = new List<int>();

        for (int i = 0; i < maleNameCount; ++i)
        {
            availableMaleNames.Add(i);
        }

        for (int i = 0; i < femaleNameCount; ++i)
        {
            availableFemaleNames.Add(i);
        }

        this.SetRandomName(this.players[0], availableFemaleNames, "NAMES/FEMALE_NAME_{0:00}");
        this.SetRandomName(this.players[1], availableMaleNames, "NAMES/MALE_NAME_{0:00}");
        this.SetRandomName(this.players[2], availableFemaleNames, "NAMES/FEMALE_NAME_{0:00}");
        this.SetRandomName(this.players[3], availableMaleNames, "NAMES/MALE_NAME_{0:00}");

        this.cards = PlayableCard.GenerateBasicDeck();

        this.trixSubGame = new TrixSubGame();
        this.complexSubGame = new ComplexSubGame();

        this.gameStarted = false;
        this.AfterCreationSetup();
    }

    private void SetRandomName(TrixPlayer p, List<int> numbers, string format)
    {
        // Draws without repetition, because the chosen entry is removed, so seat 2 cannot repeat
        // seat 0's name. Example: a drawn number 3 with the male format gives the key
        // NAMES/MALE_NAME_03.
        int randIndex = UnityEngine.Random.Range(0, numbers.Count);
        string key = string.Format(format, numbers[randIndex]);
        numbers.RemoveAt(randIndex);

        p.playerName = key.Localized();
        p.playerRawName = ScriptLocalization.Get(key, false);
    }
    #endregion

    #region Game Logic
    /// <summary>
    /// Teams are formed by seat parity, 0 with 2 and 1 with 3. Example: seats 1 and 3 give 1 % 2 ==
    /// 3 % 2, so the result is true.
    /// </summary>
    public bool SameTeam(TrixPlayer p1, TrixPlayer p2)
    {
        return (p1.playerIndex % 2) == (p2.playerIndex % 2);
    }

    private int NumericalCardValue(PlayableCard pc)
    {
        return (int)pc.value;
    }

    /// <summary>
    /// Rebuilds everything excluded from JSON: the card collection, the player links and the
    /// sub-game links. It also subscribes the sub-game end handlers. The constructor and
    /// RebuildGame each call it once per instance.
    /// </summary>
    private void AfterCreationSetup()
    {
        this.gameCards = new CardCollection<PlayableCard>(this.cards);

        foreach (TrixPlayer tp in this.players)
        {
            tp.SetupGame(this);
        }

        this.trixSubGame.SetMainGame(this);
        this.complexSubGame.SetMainGame(this);

        this.trixSubGame.onGameEnded += OnTrixGameEnded;
        this.complexSubGame.onGameEnded += OnComplexGameEnded;
    }

    /// <summary>
    /// Schedules the Trix sub-game if this kingdom has not played it yet; otherwise it clears the
    /// schedule so the next deal asks for a new kingdom choice. onAnyGameEnded fires either way.
    /// </summary>
    private void OnComplexGameEnded()
    {
        if (!this.playedTrix)
        {
            this.nextGameType = GameType.Trix;
        }
        else
        {
            this.nextGameType = null;
        }

        if (this.onAnyGameEnded != null)
        {
            this.onAnyGameEnded();
        }
    }

    private void OnTrixGameEnded()
    {
        if (!this.playedComplex)
        {
            this.nextGameType = GameType.Complex;
        }
        else
        {
            this.nextGameType = null;
        }

        if (this.onAnyGameEnded != null)
        {
            this.onAnyGameEnded();
        }
    }

    /// <summary>
    /// Passes the kingdom to the next seat. Once eight deals have been made, it ends the match and
    /// fills winners; otherwise it reopens the sub-game choice for the new kingdom holder.
    /// </summary>
    public void AdvanceKingdom()
    {
        this.currentPlayer = (currentPlayer + 1) % 4;

        this.nextGameType = null;

        if (this.dealsCount == 8)
        {
            if (this.scoreType == ScoringType.Solo)
            {
                // Solo: every player tied for the top score wins.
                int topScore = this.players.Max(p => p.score);

                this.winners = this.players.Where(p => p.score == topScore).ToList();
            }
            else
            {
                // Partnership compares the sum of seats 0 and 2 with the sum of seats 1 and 3, and
                // on a tie both teams are added. Example: team1 -200 and team2 -150 give topScore
                // -150, so the winners are seats 1 and 3.
                int team1 = this.players[0].score + this.players[2].score;
                int team2 = this.players[1].score + this.players[3].score;
                int topScore = Mathf.Max(team1, team2);

                if (team1 == topScore)
                {
                    this.winners.Add(this.players[0]);
                    this.winners.Add(this.players[2]);
                }

                if (team2 == topScore)
                {
                    this.winners.Add(this.players[1]);
                    this.winners.Add(this.players[3]);
                }
            }

            Debug.Log("GAME ENDED");

            this.gameStarted = false;

            if (this.onGameEnded != null)
            {
                this.onGameEnded();
            }
        }
        else
        {
            this.choosingGameType = true;
            this.playedTrix = false;
            this.playedComplex = false;
        }
    }

    public int GetPlayerScore(int playerIndex, int round)
    {
        // round indexes subScores the same way as CurrentRound.
        return this.players[playerIndex].subScores[round];
    }

    public int GetPlayerScore(int playerIndex)
    {
        return this.players[playerIndex].score;
    }

    public override bool IsValidPlay(TrixPlayer p, PlayableCard c)
    {
        return this.CurrentGame.IsValidPlay(p, c);
    }

    public override void PlayCard(TrixPlayer p, PlayableCard c)
    {
        this.CurrentGame.PlayCard(p, c);
    }

    /// <summary>
    /// Marks player as ready to end doubling phase.
    /// </summary>
    public void FinishedDoubling(TrixPlayer tp)
    {
        // Forwarded only while the complex sub-game is current and still doubling; otherwise the
        // call is ignored.
        if (this.currentGame == GameType.Complex && this.complexSubGame.doublingTime)
        {
            this.complexSubGame.FinishedDoubling(tp);
        }
    }
    #endregion
    #region Trix specific stuff
    /// <summary>
    /// Starts the match in the kingdom-choice state with neither sub-game played. The deal and the
    /// first choice follow from DealCards.
    /// </summary>
    public override void RestartGame()
    {
        this.gameStarted = true;

        this.choosingGameType = true;
        this.playedTrix = false;
        this.playedComplex = false;

        if (this.onGameBegin != null)
        {
            this.onGameBegin();
        }
    }

    /// <summary>
    /// Each hand first fires its change notification. Then the saved step is replayed: the pending
    /// kingdom choice, the end of a finished sub-game, or the running sub-game's own Resume.
    /// </summary>
    public override void Resume()
    {
        foreach (TrixPlayer p in this.players)
        {
            p.hand.FireChanged();
        }

        if (this.choosingGameType)
        {
            if (this.onKingdomChoice != null)
            {
                this.onKingdomChoice(this.players[this.currentPlayer]);
            }
        }
        else if (this.currentGame == GameType.Trix ? !this.trixSubGame.gameStarted : !this.complexSubGame.gameStarted)
        {
            // A sub-game that has already ended is reported again through onAnyGameEnded.
            if (this.onAnyGameEnded != null)
            {
                this.onAnyGameEnded();
            }
        }
        else
        {
            this.CurrentGame.Resume();
        }
    }

    /// <summary>
    /// Accepted only while a choice is pending, and the kingdom holder leads the chosen sub-game.
    /// onKingdomChosen fires before the sub-game's RestartGame. choosingGameType stays true during
    /// that call, so listeners reading CurrentGamePlayer then still get the kingdom holder.
    /// </summary>
    public void ChooseGameType(GameType t)
    {
        if (!this.choosingGameType)
        {
            return;
        }

        if (t == GameType.Trix)
        {
            this.playedTrix = true;
            this.currentGame = GameType.Trix;
            this.trixSubGame.SetLeadPlayer(this.players[this.currentPlayer]);
        }
        else
        {
            this.playedComplex = true;
            this.currentGame = GameType.Complex;
            this.complexSubGame.SetLeadPlayer(this.players[this.currentPlayer]);
        }

        if (this.onKingdomChosen != null)
        {
            this.onKingdomChosen();
        }

        this.CurrentGame.RestartGame();
        this.choosingGameType = false;
    }

    /// <summary>
    /// The kingdom holder's seat, not the seat to act inside a sub-game. It is set by the 7H search
    /// on the first deal and rotated by AdvanceKingdom.
    /// </summary>
    public int currentPlayer;
    /// <summary>
    /// Deals made so far, incremented by DealCards. It drives CurrentRound and ends the match at 8.
    /// </summary>
    public int dealsCount;

    public bool choosingGameType;

    public bool playedTrix;
    public bool playedComplex;
    /// <summary>
    /// The sub-game to select automatically on the next deal, or null when the next deal should ask
    /// for a kingdom choice.
    /// </summary>
    public GameType? nextGameType;

    /// <summary>
    /// Returns every card to an unowned, hidden, unplayable and unplayed state.
    /// </summary>
    public void ResetCards()
    {
        foreach (PlayableCard pc in this.gameCards)
        {
            pc.Owner = null;
            pc.visible = false;
            pc.playable = false;
            pc.played = false;
        }
    }

    /// <summary>
    /// Shuffles a copy of all cards and deals them round-robin, so the k-th drawn card goes to seat
    /// k % 4. ResetCards runs after the copy is made but before dealing, so the Owner set here is
    /// kept. The returned hands are not yet in the players' hands; DealCards puts them there.
    /// </summary>
    public List<List<PlayableCard>> GenerateHands()
    {
        CardCollection<PlayableCard> deck = new CardCollection<PlayableCard>();
        deck.Add(this.gameCards);
        deck.Shuffle();

        int currentPlayerIndex = 0;

        this.ResetCards();

        List<List<PlayableCard>> playerHands = new List<List<PlayableCard>>();

        for (int i = 0; i < 4; ++i)
        {
            playerHands.Add(new List<PlayableCard>());
        }

        while (deck.cards.Count > 0)
        {
            PlayableCard card = deck.Draw();
            playerHands[currentPlayerIndex].Add(card);
            card.Owner = this.players[currentPlayerIndex];
            currentPlayerIndex = (currentPlayerIndex + 1) % 4;
        }

        return playerHands;
    }

    /// <summary>
    /// Loads the given hands, counts the deal, then starts the next choice. On the first deal the
    /// 7H holder chooses; a pending nextGameType is selected automatically; otherwise the current
    /// kingdom holder chooses.
    /// </summary>
    public void DealCards(List<List<PlayableCard>> playerHands)
    {
        for (int i = 0; i < 4; ++i)
        {
            // playerHands[i] goes to seat i. Owner is set again here, so hands passed in do not
            // need owners already set.
            playerHands[i].Sort();
            this.players[i].hand.Reset();
            this.players[i].hand.Add(playerHands[i]);

            foreach (PlayableCard pc in playerHands[i])
            {
                pc.Owner = this.players[i];
            }
        }

        foreach (TrixPlayer p in this.players)
        {
            p.hand.Order();
        }

        this.dealsCount++;

        if (this.onCardsDealt != null)
        {
            this.onCardsDealt();
        }

        if (this.dealsCount == 1)
        {
            // We need to determine who holds the 7H.
            for (int i = 0; i < this.players.Count; ++i)
            {
                if (this.players[i].hand.FirstOrDefault(pc => pc.ToString() == "7H") != null)
                {
                    this.currentPlayer = i;
                    break;
                }
            }

            if (this.onKingdomChoice != null)
            {
                this.onKingdomChoice(this.players[this.currentPlayer]);
            }
        }
        else if (nextGameType == null)
        {
            if (this.onKingdomChoice != null)
            {
                this.onKingdomChoice(players[currentPlayer]);
            }
        }
        else
        {
            if (this.onAutomaticGameTypeSelection != null)
            {
                this.onAutomaticGameTypeSelection(this.nextGameType.Value);
            }
        }
    }
    #endregion

    #region Serialisation
    public string ExportGame()
    {
        return JsonWriter.Serialize(this);
    }

    public string ExportTrixSubgame()
    {
        return JsonWriter.Serialize(this.trixSubGame);
    }

    public string ExportComplexSubgame()
    {
        return JsonWriter.Serialize(this.complexSubGame);
    }

    /// <summary>
    /// The three strings are the outputs of ExportGame, ExportTrixSubgame and ExportComplexSubgame.
    /// The sub-games and the card collection are excluded from the match JSON, so
    /// AfterCreationSetup relinks them after loading.
    /// </summary>
    public static TrixGame RebuildGame(string state, string trixSubState, string complexSubState)
    {
        TrixGame newGame = JsonReader.Deserialize<TrixGame>(state);
        newGame.trixSubGame = JsonReader.Deserialize<TrixSubGame>(trixSubState);
        newGame.complexSubGame = JsonReader.Deserialize<ComplexSubGame>(complexSubState);

        newGame.AfterCreationSetup();

        return newGame;
    }
    #endregion
}
