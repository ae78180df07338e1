// The game's rules (issue 7), driven through the model classes with dealt hands of our choosing:
// Trix castles, skips and scores; Complex doubling, tricks, following suit and the scoring of doubled
// cards; Hearts validity; the AI engine's rule order and levels; a saved game mid-trick restored.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class RulesTests
{
    const string Hearts = "2H 3H 4H 5H 6H 7H 8H 9H TH JH QH KH AH";
    const string Clubs = "2C 3C 4C 5C 6C 7C 8C 9C TC JC QC KC AC";
    const string Diamonds = "2D 3D 4D 5D 6D 7D 8D 9D TD JD QD KD AD";
    const string Spades = "2S 3S 4S 5S 6S 7S 8S 9S TS JS QS KS AS";

    // Complex deal: seat 0 holds 7H (kingdom and lead); seat 1 has no clubs or hearts, seat 3 only
    // diamonds; seat 2 holds KH and only two low clubs.
    static readonly string[] ComplexDeal =
    {
        "4C 5C 6C 7C 8C 9C TC JC QC KC AC 7H 8H", Spades, "2C 3C 2H 3H 4H 5H 6H 9H TH JH QH KH AH", Diamonds,
    };

    /// <summary>
    /// A table view holding a new game (cards find their owners through it), the hands dealt as
    /// given, the first deal's kingdom holder (7H) choosing the contract.
    /// </summary>
    static TrixGame Deal(TrixGame.ScoringType scoring, TrixGame.GameType contract, params string[] hands)
    {
        TestHost.Reset();
        var view = new GameObject("Game").AddComponent<TrixGameView>();
        var game = view.game = new TrixGame(scoring);
        game.DealCards(hands.Select(h => h.Split(' ').Select(n => Card(game, n)).ToList()).ToList());
        game.RestartGame();
        game.ChooseGameType(contract);
        return game;
    }

    static PlayableCard Card(TrixGame game, string name)
    {
        return game.gameCards.First(c => c.ToString() == name);
    }

    static void Play(TrixGame game, int seat, string card)
    {
        game.PlayCard(game.players[seat], Card(game, card));
    }

    static bool Valid(TrixGame game, int seat, string card)
    {
        return game.IsValidPlay(game.players[seat], Card(game, card));
    }

    static int[] Scores(TrixGame game)
    {
        return game.players.Select(p => p.score).ToArray();
    }

    /// <summary>Each player in turn plays its first valid card until the sub-game ends.</summary>
    static void PlayOut(TrixGame game, Game<PlayableCard, TrixPlayer> subGame)
    {
        for (int i = 0; i < 200 && game.CurrentGame == subGame && (subGame is TrixSubGame ? game.trixSubGame.gameStarted : game.complexSubGame.gameStarted); i++)
        {
            var p = game.CurrentGamePlayer;
            game.PlayCard(p, p.FilterValidCards().First());
        }
    }

    [Fact]
    public void Trix_OnlyJackOpensACastle_ThenBuildsUpAndDownInSequence_BadPlaysRefused()
    {
        var game = Deal(TrixGame.ScoringType.Solo, TrixGame.GameType.Trix, Hearts, Clubs, Diamonds, Spades);
        Assert.Equal(0, game.CurrentGamePlayer.playerIndex);
        Assert.False(Valid(game, 0, "QH"));
        Assert.False(Valid(game, 0, "TH"));
        Assert.True(Valid(game, 0, "JH"));
        Play(game, 0, "QH");
        Play(game, 1, "JC");
        Assert.Equal(13, game.players[0].hand.Count);
        Assert.Equal(13, game.players[1].hand.Count);
        Assert.Equal(0, game.CurrentGamePlayer.playerIndex);

        Play(game, 0, "JH");
        Assert.False(Valid(game, 0, "QH"));
        Play(game, 1, "JC");
        Play(game, 2, "JD");
        Play(game, 3, "JS");
        Assert.True(Valid(game, 0, "QH"));
        Assert.True(Valid(game, 0, "TH"));
        Assert.False(Valid(game, 0, "KH"));
        Assert.False(Valid(game, 0, "9H"));
        Play(game, 0, "QH");
        Play(game, 1, "TC");
        Play(game, 2, "QD");
        Play(game, 3, "TS");
        Assert.True(Valid(game, 0, "KH"));
        Assert.True(Valid(game, 0, "TH"));
        Assert.False(Valid(game, 0, "AH"));
        Play(game, 0, "TH");
        Assert.Equal("QH JH TH", string.Join(" ", game.trixSubGame.castles["Hearts"].Cards));
        Assert.Equal("JC TC", string.Join(" ", game.trixSubGame.castles["Clubs"].Cards));
        Assert.True(Valid(game, 1, "9C"));
        Assert.True(Valid(game, 1, "QC"));
        Assert.False(Valid(game, 1, "8C"));
    }

    [Fact]
    public void Trix_PlayersWithoutAValidCardAreSkipped()
    {
        var game = Deal(TrixGame.ScoringType.Solo, TrixGame.GameType.Trix,
            "JC JD 3H 4H 5H 6H 7H 8H 9H TH JH QH KH", "2H 2C 3C 4C 5C 6C 7C 8C 9C TC QC KC AC",
            "AH 2D 3D 4D 5D 6D 7D 8D 9D TD QD KD AD", Spades);
        var skipped = new List<int>();
        game.trixSubGame.onPlayerSkip += p => skipped.Add(p.playerIndex);

        Play(game, 0, "JH");
        Assert.Equal(new[] { 1, 2 }, skipped);
        Assert.Equal(3, game.CurrentGamePlayer.playerIndex);
        Play(game, 3, "JS");
        Assert.Equal(0, game.CurrentGamePlayer.playerIndex);
        Play(game, 0, "JC");
        Assert.Equal(1, game.CurrentGamePlayer.playerIndex);

        // A skipped lead counts its turn: in Partnership the twos show after the fourth.
        game = Deal(TrixGame.ScoringType.Partnership, TrixGame.GameType.Trix,
            "2H 3H 4H 5H 6H 7H 8H 9H TH QH KH AH 2C", "JH 3C 4C 5C 6C 7C 8C 9C TC JC QC KC AC", Diamonds, Spades);
        Play(game, 1, "JH");
        Play(game, 2, "JD");
        Assert.False(Card(game, "2S").visible);
        Play(game, 3, "JS");
        Assert.True(Card(game, "2S").visible);
    }

    [Fact]
    public void Trix_FinishingOrderScores200_150_100_AndTheLastWith50_ThenComplexIsNext()
    {
        var game = Deal(TrixGame.ScoringType.Solo, TrixGame.GameType.Trix, Hearts, Clubs, Diamonds, Spades);
        bool ended = false;
        game.trixSubGame.onGameEnded += () => ended = true;
        PlayOut(game, game.trixSubGame);

        Assert.True(ended);
        Assert.False(game.trixSubGame.gameStarted);
        Assert.Equal(new[] { 200, 150, 100, 50 }, game.trixSubGame.playersScore);
        Assert.Equal(new[] { 200, 150, 100, 50 }, Scores(game));
        Assert.Equal(new[] { 200, 150, 100, 50 }, game.players.Select(p => p.subScores[0]));
        Assert.Single(game.players[3].hand);
        Assert.Equal(TrixGame.GameType.Complex, game.nextGameType);
    }

    [Fact]
    public void Complex_DoublingTogglesQueensAndKingOfHearts_EndsWhenAllFourAreDone()
    {
        var game = Deal(TrixGame.ScoringType.Solo, TrixGame.GameType.Complex, ComplexDeal);
        var complex = game.complexSubGame;
        Assert.True(complex.doublingTime);
        Assert.True(Valid(game, 2, "KH"));
        Assert.True(Valid(game, 3, "QD"));
        Assert.False(Valid(game, 2, "AH"));
        Assert.False(Valid(game, 0, "5C"));

        Play(game, 2, "KH");
        Play(game, 2, "KH");
        Play(game, 2, "KH");
        Play(game, 3, "QD");
        Play(game, 2, "AH");
        Play(game, 0, "5C");
        Assert.Equal(new[] { "KH", "QD" }, complex.DoubledCards.Select(c => c.ToString()));
        Assert.Equal(13, game.players[0].hand.Count);
        Assert.Empty(complex.currentTrick.plays);

        game.FinishedDoubling(game.players[0]);
        game.FinishedDoubling(game.players[0]);
        game.FinishedDoubling(game.players[1]);
        game.FinishedDoubling(game.players[2]);
        Assert.True(complex.doublingTime);
        game.FinishedDoubling(game.players[3]);
        Assert.False(complex.doublingTime);
        Assert.All(complex.DoubledCards, c => Assert.True(c.visible));
        Assert.Equal(0, game.CurrentGamePlayer.playerIndex);

        // Play has begun: a second press no longer doubles.
        Play(game, 0, "QC");
        Assert.DoesNotContain(complex.DoubledCards, c => c.ToString() == "QC");
        Assert.Equal("QC", complex.currentTrick.plays.Single().Card.ToString());
    }

    /// <summary>The two doubled-card tricks of the Complex deal, up to (not including) trick 2's last two cards.</summary>
    static TrixGame ComplexUpToTrick2(TrixGame.ScoringType scoring)
    {
        var game = Deal(scoring, TrixGame.GameType.Complex, ComplexDeal);
        Play(game, 2, "KH");
        Play(game, 3, "QD");
        for (int i = 0; i < 4; i++)
            game.FinishedDoubling(game.players[i]);

        // Trick 1: 5C led; the spade ace does not win it, nor the doubled QD.
        Assert.False(Valid(game, 1, "AS"));
        Play(game, 1, "AS");
        Assert.Equal(0, game.CurrentGamePlayer.playerIndex);
        Play(game, 0, "5C");
        Assert.True(Valid(game, 1, "AS"));
        Play(game, 1, "AS");
        Assert.False(Valid(game, 2, "2H"));
        Assert.True(Valid(game, 2, "2C"));
        Play(game, 2, "2H");
        Assert.Equal(13, game.players[2].hand.Count);
        Play(game, 2, "2C");
        Play(game, 3, "QD");
        Assert.Equal(0, game.complexSubGame.tricks[0].winnerIndex);
        Assert.Equal(0, game.CurrentGamePlayer.playerIndex);

        // Trick 2 begins: 8H led, a spade thrown.
        Play(game, 0, "8H");
        Play(game, 1, "2S");
        return game;
    }

    [Theory]
    [InlineData(TrixGame.ScoringType.Solo, new[] { -75, 0, 0, 25 }, new[] { 0, 0, -175, 25 })]
    [InlineData(TrixGame.ScoringType.Partnership, new[] { -75, 0, 0, 25 }, new[] { -75, 0, -175, 100 })]
    public void Complex_TrickToHighestOfLedSuit_DoubledCardsScored_DealCosts500(TrixGame.ScoringType scoring, int[] afterTrick1, int[] afterTrick2)
    {
        var game = ComplexUpToTrick2(scoring);
        // Doubled QD (-60) and -15 to the winner of trick 1; +25 to its doubler.
        Assert.Equal(afterTrick1, Scores(game));

        // Trick 2: seat 2 takes its own doubled KH (-150), a diamond (-10) and -15. Its +75 goes, in
        // Solo, to the last other trick winner; in Partnership, as its team took it, to the next seat.
        Play(game, 2, "KH");
        Play(game, 3, "2D");
        Assert.Equal(2, game.complexSubGame.tricks[1].winnerIndex);
        Assert.Equal(2, game.CurrentGamePlayer.playerIndex);
        Assert.Equal(afterTrick2, Scores(game));

        PlayOut(game, game.complexSubGame);
        Assert.Equal(13, game.complexSubGame.tricks.Count);
        Assert.False(game.complexSubGame.gameStarted);
        Assert.Equal(-500, game.players.Sum(p => p.subScores[0]));
        Assert.Equal(TrixGame.GameType.Trix, game.nextGameType);
    }

    [Fact]
    public void Complex_GameSavedMidTrickRestoresToTheSameState()
    {
        var game = ComplexUpToTrick2(TrixGame.ScoringType.Solo);
        string state = game.ExportGame(), trix = game.ExportTrixSubgame(), complex = game.ExportComplexSubgame();

        var restored = TrixGame.RebuildGame(state, trix, complex);
        TrixGameView.Instance.game = restored;
        Assert.Equal(state, restored.ExportGame());
        Assert.Equal(trix, restored.ExportTrixSubgame());
        Assert.Equal(complex, restored.ExportComplexSubgame());
        Assert.Equal(new[] { "8H", "2S" }, restored.complexSubGame.currentTrick.plays.Select(p => p.Card.ToString()));
        Assert.Equal(new[] { "KH", "QD" }, restored.complexSubGame.DoubledCards.Select(c => c.ToString()));
        Assert.Equal(game.players.Select(p => string.Join(" ", p.hand)), restored.players.Select(p => string.Join(" ", p.hand)));

        // It plays on as the saved game would have.
        Play(restored, 2, "KH");
        Play(restored, 3, "2D");
        Assert.Equal(new[] { 0, 0, -175, 25 }, Scores(restored));
    }

    /// <summary>
    /// A Hearts game after its deal, the hands replaced by the given ones: hands[0] goes to the
    /// player the deal made the leader, then on round the table.
    /// </summary>
    static HeartsGame HeartsDeal(out HeartsPlayer[] seats, params string[] hands)
    {
        TestHost.Reset();
        var game = new HeartsGame();
        game.RestartGame();
        int lead = game.CurrentPlayer.playerIndex;
        seats = new HeartsPlayer[4];
        for (int k = 0; k < 4; k++)
        {
            seats[k] = game.players[(lead + k) % 4];
            seats[k].hand.Reset();
            seats[k].hand.Add(hands[k].Split(' ').Select(PlayableCard.FromString));
        }
        return game;
    }

    [Fact]
    public void Hearts_FirstLead2C_NoPointsOnFirstTrick_HeartsLedOnlyOnceBroken_UnlessTheHandHoldsNothingElse()
    {
        HeartsPlayer[] s;
        var game = HeartsDeal(out s,
            "2C 3C 4D 5D 6D 7D 8D 9D TD JD QD KD AD",
            "2D 3D QS 2H 3H 4H 5H 6H 7H 8H 9H TH JH",
            "KC 5C QH KH AH 2S 3S 4S 5S 6S 7S 8S 9S",
            "4C 6C 7C 8C 9C TC JC QC AC TS JS KS AS");
        System.Func<HeartsPlayer, string, bool> valid = (p, c) => game.IsValidPlay(p, PlayableCard.FromString(c));
        System.Action<HeartsPlayer, string> play = (p, c) => game.PlayCard(p, PlayableCard.FromString(c));

        Assert.False(valid(s[0], "3C"));
        Assert.False(valid(s[0], "4D"));
        Assert.False(valid(s[1], "2D"));
        Assert.True(valid(s[0], "2C"));
        play(s[0], "2C");
        // Void in clubs on the first trick: no heart, no QS.
        Assert.False(valid(s[1], "2H"));
        Assert.False(valid(s[1], "QS"));
        Assert.True(valid(s[1], "2D"));
        play(s[1], "2H");
        Assert.Equal(13, s[1].hand.Count);
        play(s[1], "2D");
        Assert.False(valid(s[2], "2S"));
        Assert.True(valid(s[2], "5C"));
        play(s[2], "KC");
        play(s[3], "6C");
        Assert.Same(s[2], game.tricks[0].winner);
        Assert.Same(s[2], game.CurrentPlayer);

        // Hearts not broken: not led.
        Assert.False(valid(s[2], "QH"));
        Assert.True(valid(s[2], "2S"));
        play(s[2], "5C");
        play(s[3], "4C");
        play(s[0], "3C");
        Assert.True(valid(s[1], "QS"));
        play(s[1], "2H");
        Assert.True(game.brokeHearts);
        Assert.Same(s[2], game.CurrentPlayer);
        Assert.True(valid(s[2], "QH"));
        Assert.Equal(1, game.GetPlayerScore(s[2]));

        // A hand of nothing but points may play them: on the first trick, and as a lead before
        // hearts are broken.
        game = HeartsDeal(out s, Clubs, "QS 2H 3H 4H 5H 6H 7H 8H 9H TH JH QH KH", Diamonds, "AH 2S 3S 4S 5S 6S 7S 8S 9S TS JS KS AS");
        play(s[0], "2C");
        Assert.True(valid(s[1], "QS"));
        Assert.True(valid(s[1], "2H"));
        game = HeartsDeal(out s, "2C 3C 4C 5C 6C 7C 8C 9C TC JC QC KC KH", Diamonds, Spades, "AC AH 2H 3H 4H 5H 6H 7H 8H 9H TH JH QH");
        play(s[0], "2C");
        play(s[1], "2D");
        play(s[2], "2S");
        play(s[3], "AC");
        Assert.Same(s[3], game.CurrentPlayer);
        Assert.False(game.brokeHearts);
        Assert.True(valid(s[3], "2H"));
    }

    [Fact]
    public void Ai_RulesAskedInOrder_ALevelAboveTheEnginesIsSkipped()
    {
        // Seat 0 leads Trix holding JH and JS with QS: the paired-jack rule picks JS; without it the
        // next rule picks the jack of the suit with the lowest card (JH).
        var game = Deal(TrixGame.ScoringType.Solo, TrixGame.GameType.Trix,
            "2H 3H 4H 5H 6H 7H 8H 9H TH JH JS QS KS", Clubs, Diamonds, "QH KH AH 2S 3S 4S 5S 6S 7S 8S 9S TS AS");
        var engine = new TrixAiEngine(null);
        PlayableCard choice = null;
        System.Func<AiLevel, string> ask = level =>
        {
            engine.SetAiLevel(level);
            engine.GetPlay(game, c => choice = c);
            return choice.ToString();
        };

        Assert.Equal("JS", ask(AiLevel.Easy));
        engine.playRules.OfType<TrixRulePreferPairedJacks>().Single().minimumLevel = AiLevel.Hard;
        Assert.Equal("JH", ask(AiLevel.Easy));
        Assert.Equal("JH", ask(AiLevel.Medium));
        Assert.Equal("JS", ask(AiLevel.Hard));

        // Complex, seat 0 to lead with no heart left and the clubs gone from the other hands: it
        // leads a diamond, which the others can follow.
        game = Deal(TrixGame.ScoringType.Partnership, TrixGame.GameType.Complex,
            "7H AC 2C 3C 4C 5C 6C 7C 8C 9C TC 2D 3D", "KC 2H 2S 3S 4S 5S 6S 7S 8S 9S TS JS QS",
            "JC 3H KS AS 4D 5D 6D 7D 8D 9D TD JD QD", "QC 4H 5H 6H 8H 9H TH JH QH KH AH KD AD");
        for (int i = 0; i < 4; i++)
            game.FinishedDoubling(game.players[i]);
        foreach (string card in "AC KC JC QC 7H 2H 3H 4H".Split(' '))
            Play(game, game.CurrentGamePlayer.playerIndex, card);
        var rule = engine.playRules.Find(r => r.GetType().Name == "ComplexRuleDontLeadTrickWithExaustedSuit");
        Assert.Equal("2D", rule.GetPlay(game)?.ToString());
    }
}
