// The offline jobs (issue 8), each run as the player does it: through the host's scene builders and
// typed commands, asserting on what the game holds and what the screen shows (the log only for ads
// and analytics, whose only output it is).
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Profile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the game's offline features end to end through TestHost. Each test starts the host,
/// sometimes on a temporary data directory, and feeds it typed commands (click, tap, type, toggle,
/// wait). It then asserts on the game model read through TrixGameView.Instance, on UI elements
/// found by name through Commands.Find, on the rendered screen text, and on the host's log for ads
/// and analytics. The helpers chain: StartSingle opens a game, PlayUntil repeats the local player's
/// moves until a condition holds, and LeaveAndContinue exits and resumes the saved game after
/// checking that the hands survive. The shared "Engine" collection stops xUnit from running these
/// tests in parallel with OnlineTests, which drives the same static host.
/// </summary>
[Collection("Engine")]
public class OfflineJobTests
{
    static Button Button(string name)
    {
        return Commands.Find<Button>(name);
    }

    static string Text(string name)
    {
        var text = Commands.Find<Text>(name);
        // A missing label gives null instead of throwing, so tests can assert whether a label is
        // on screen at all, as with NextDealIn and HeartsBroken.
        return text == null ? null : text.text;
    }

    static TrixGame Game
    {
        // Null whenever no game view exists, in the menu or before a game has loaded; RunUntil(()
        // => Game != null) relies on this to wait for a resumed game.
        get { return TrixGameView.Instance == null ? null : TrixGameView.Instance.game; }
    }

    static string Hand(TrixPlayer p)
    {
        // Cards are joined by their ToString in hand order, so two equal strings mean the same
        // cards in the same order, which is what a resume must restore.
        return string.Join(" ", p.hand.Select(c => c.ToString()));
    }

    /// <summary>From the play menu: opens a single player game with that scoring.</summary>
    static TrixGame StartSingle(string scoring)
    {
        // The scoring argument is used as a button name ("Solo" or "Partnership"); the waits give
        // the Single scene and the first deal time to start before Game is read.
        TestHost.Run("click SinglePlayer", "wait 1", "click " + scoring, "wait 3");
        Assert.NotNull(Game);
        return Game;
    }

    /// <summary>The local player's part, as gen.py plays it: choose Complex, tap, done doubling.</summary>
    static void PlayUntil(Func<bool> done, int rounds = 1500)
    {
        // Every iteration sends the same four commands whatever the game's phase. The condition is
        // checked before each round, so the loop ends as soon as it holds or after rounds
        // iterations.
        for (int i = 0; i < rounds && !done(); i++)
            TestHost.Run("click Complex", "tap playable", "click DoneDoubling", "wait 1");
        // Fails the test when the round limit ran out before done held.
        Assert.True(done());
    }

    /// <summary>Leaves and continues the saved game: the hands come back as they were, and it resumes.</summary>
    static TrixGame LeaveAndContinue(TrixGame game)
    {
        // The hands are captured before leaving so the resumed game can be compared against them.
        var hands = game.players.Select(Hand).ToList();
        // OnExitClick leaves the table; Play and SinglePlayer reach the saved-game choice, and
        // ContinuePreviousGame loads the save.
        TestHost.Run("click OnExitClick", "wait 1", "click Play", "click SinglePlayer", "click ContinuePreviousGame");
        // The resumed game may take several frames to appear, so the host runs until the view
        // holds a game again.
        Assert.True(TestHost.RunUntil(() => Game != null));
        Assert.Equal(hands, Game.players.Select(Hand).ToList());
        // The game is read again from the view after the reload, so callers replace their own
        // reference with the returned one.
        TestHost.Run("wait 2");
        return Game;
    }

    /// <summary>
    /// Hands each test its own directory from the host and deletes it recursively afterwards, even
    /// when an assertion throws. A second TestHost.Start within one test can reuse the saved data,
    /// but nothing leaks into other tests.
    /// </summary>
    static void InDir(Action<string> test)
    {
        string dir = TestHost.TempDir();
        try
        {
            test(dir);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void Job1_SignsInAnonymouslyLoadsSettingsAndOpensMenu_SecondRunFindsSamePlayer()
    {
        InDir(dir =>
        {
            // Starting on the data directory lands in Bootstrap first; the wait below is what
            // carries it to Menu.
            TestHost.Start(data: dir);
            Assert.Equal("Bootstrap", Application.loadedLevelName);
            TestHost.Run("wait 2");
            Assert.Equal("Menu", Application.loadedLevelName);
            var profile = PlayerProfile.ActiveProfile;
            Assert.False(string.IsNullOrEmpty(profile.profileId));
            Assert.False(string.IsNullOrEmpty(profile.settings.entityId));
            Assert.NotNull(Button("Play"));
            // The guest is named here so the second run can check that the name was saved with the
            // profile.
            TestHost.Run("click Play", "click PlayAsGuest", "type GuestName Sami", "click Go", "wait 1");

            // Errors from the first run are checked before the restart, so a failure points at the
            // run that caused it.
            Assert.Empty(TestHost.Errors);
            // A second start on the same directory acts as a relaunch; equal profile and entity
            // ids prove the anonymous identity was restored rather than created again.
            TestHost.Start(data: dir);
            TestHost.Run("wait 2");
            Assert.Equal(profile.profileId, PlayerProfile.ActiveProfile.profileId);
            Assert.Equal(profile.settings.entityId, PlayerProfile.ActiveProfile.settings.entityId);
            Assert.Equal("Sami", PlayerProfile.ActiveProfile.DisplayName);
            TestHost.Run("click Play");
            Assert.NotNull(Button("SinglePlayer"));
            Assert.Empty(TestHost.Errors);
        });
    }

    [Fact]
    public void Job2_NamesGuestRenamesLinksFacebook_AndAnotherDeviceRestoresThatProfile()
    {
        InDir(dir =>
        {
            TestHost.Start(data: dir);
            // "type GuestName" with no text leaves the name empty, so Go is refused: the input
            // stays and the play menu does not open.
            TestHost.Run("wait 2", "click Play", "click PlayAsGuest", "type GuestName", "click Go");
            Assert.NotNull(Commands.Find<InputField>("GuestName"));
            Assert.Null(Button("SinglePlayer"));

            TestHost.Run("type GuestName Sami", "click Go", "wait 1");
            Assert.NotNull(Button("SinglePlayer"));
            Assert.Equal("Sami", PlayerProfile.ActiveProfile.DisplayName);

            // The Profile field is prefilled with the current name before the rename is typed.
            TestHost.Run("click Back", "click Settings", "click Profile");
            Assert.Equal("Sami", Commands.Find<InputField>("ProfileName").text);
            TestHost.Run("type ProfileName Samir", "click Go", "wait 1");
            Assert.Equal("Samir", PlayerProfile.ActiveProfile.DisplayName);
            Assert.NotNull(Commands.Find<SettingsMenuWindow>("Settings"));

            // The host's facebook command provides a logged-in account with id 1001; linking it
            // stores that id in PlayerPrefs under BC_FbId.
            TestHost.Run("facebook 1001 Sami", "click Profile", "click FacebookClick", "wait 1");
            Assert.True(Facebook.Unity.FB.IsLoggedIn);
            Assert.Equal("1001", PlayerPrefs.GetString("BC_FbId"));
            string owner = PlayerProfile.ActiveProfile.profileId;

            // Another device: no saved player there, the same backend.
            File.Delete(Path.Combine(dir, "prefs.json"));
            Assert.Empty(TestHost.Errors);
            TestHost.Start(data: dir);
            // With the local prefs gone, startup creates a new anonymous profile (a different id).
            // Only the Facebook click in the play menu brings back the linked profile, with its
            // renamed name and the RestoredAccount popup.
            TestHost.Run("facebook 1001 Sami", "wait 2");
            Assert.NotEqual(owner, PlayerProfile.ActiveProfile.profileId);
            TestHost.Run("click Play", "click FacebookClick", "wait 2");
            Assert.Equal(owner, PlayerProfile.ActiveProfile.profileId);
            Assert.Equal("Samir", PlayerProfile.ActiveProfile.DisplayName);
            Assert.NotNull(Commands.Find<RestoredAccountPopup>("RestoredAccount"));
            Assert.Empty(TestHost.Errors);
        });
    }

    [Theory]
    [InlineData(TrixGame.ScoringType.Solo)]
    [InlineData(TrixGame.ScoringType.Partnership)]
    public void Job3_SinglePlayerGamePlaysEightDealsToScoreboardAndExitsToMenu(TrixGame.ScoringType scoring)
    {
        TestHost.Start();
        // NewGuest leaves a guest named Sami, which is the name seat 0 must carry in the game.
        TestHost.NewGuest();
        var game = StartSingle(scoring.ToString());
        Assert.Equal(scoring, game.scoreType);
        Assert.Equal("Sami", game.players[0].playerName);
        // Leaving right after the start checks that a resume works before any card has been
        // played.
        game = LeaveAndContinue(game);

        // A finished game is one with eight deals counted and gameStarted false; the Hide button
        // then shows the scoreboard is up.
        PlayUntil(() => game.dealsCount == 8 && !game.gameStarted);
        TestHost.Run("wait 1");
        Assert.NotNull(Button("Hide"));

        // Every Trix deal pays 200+150+100+50 and every Complex deal costs 500 (13 tricks, the
        // penalty cards; doubling only moves points): four of each, in any order.
        var dealSums = Enumerable.Range(0, 8).Select(d => game.players.Sum(p => p.subScores[d])).ToList();
        Assert.Equal(4, dealSums.Count(s => s == 500));
        Assert.Equal(4, dealSums.Count(s => s == -500));
        // Each player's total must equal the sum of their eight per-deal scores.
        foreach (var p in game.players)
            Assert.Equal(p.subScores.Sum(), p.score);

        string screen = TestHost.Screen();
        if (scoring == TrixGame.ScoringType.Solo)
        {
            // In Solo the winners are all players tied at the top score; the comparison is
            // order-sensitive, so game.winners must list them in player order.
            int top = game.players.Max(p => p.score);
            Assert.Equal(game.players.Where(p => p.score == top), game.winners);
            foreach (var p in game.players)
                Assert.Contains("Row" + p.playerIndex + ": " + p.playerName + " " + string.Join(" ", p.subScores) + " " + p.score, screen);
        }
        else
        {
            // In Partnership, seats 0 and 2 form one team and seats 1 and 3 the other.
            var teams = new[] { game.players[0].score + game.players[2].score, game.players[1].score + game.players[3].score };
            // The winning team, or both teams on a tie, is expanded to its two seat indexes; for
            // example team totals {300, -300} give winners 0 and 2.
            var winners = new[] { 0, 1 }.Where(t => teams[t] == teams.Max()).SelectMany(t => new[] { t, t + 2 });
            Assert.Equal(winners.OrderBy(i => i), game.winners.Select(p => p.playerIndex).OrderBy(i => i));
            for (int t = 0; t < 2; t++)
            {
                var deals = Enumerable.Range(0, 8).Select(d => game.players[t].subScores[d] + game.players[t + 2].subScores[d]);
                // One scoreboard row per team: both names joined by " + ", the team's summed score
                // for each deal, then the team total.
                Assert.Contains("Row" + t + ": " + game.players[t].playerName + " + " + game.players[t + 2].playerName + " " + string.Join(" ", deals) + " " + teams[t], screen);
            }
        }
        // The analytics entry carries the mode and the total of the computer in seat 1; the
        // expected text stops after that score.
        Assert.True(TestHost.Logged("[Flurry] SinglePlayerFinish {game_mode=" + scoring + ", ai_1_score=" + game.players[1].score));

        TestHost.Run("click Hide", "wait 2");
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.NotNull(Button("Play"));
        // The save from the leave is gone with the ended game: SinglePlayer opens a new one.
        TestHost.Run("click Play", "click SinglePlayer");
        Assert.Equal("Single", Application.loadedLevelName);
        Assert.Empty(TestHost.Errors);
    }

    [Fact]
    public void Job4_AiLevelChosenInSettingsReachesTheAi()
    {
        TestHost.Start();
        TestHost.NewGuest();
        // The AI level is chosen with the Hard toggle in Settings and stored in the profile's
        // settings data.
        TestHost.Run("click Back", "click Settings", "toggle Hard", "click Back", "click Play");
        Assert.Equal(AiLevel.Hard, PlayerProfile.ActiveProfile.settings.data.AiLevel);

        StartSingle("Solo");
        // Once a computer seat thinks, Hard has set the simulation's knowledge and time from the
        // configuration.
        var simulation = UnityEngine.Object.FindObjectOfType<MonteCarloComplexEngine>();
        PlayUntil(() => simulation.thinkingTime == GameConfigurations.Instance.hardAiTime, 30);
        Assert.Equal(GameConfigurations.Instance.hardAiKnowledge, simulation.knowledgeRatio);
        Assert.Empty(TestHost.Errors);
    }

    [Fact]
    public void Job5_LeaveMidwayResumesFromSavedGamePopup_OrStartsANewOne()
    {
        TestHost.Start();
        TestHost.NewGuest();
        // Left while the first deal is on its way: Continue deals, and the game goes on.
        TestHost.Run("click SinglePlayer", "wait 1", "click Solo", "wait 1.5");
        var game = LeaveAndContinue(Game);
        TestHost.Run("wait 1");
        // After the resume the deal completes: every player holds 13 cards.
        Assert.All(game.players, p => Assert.Equal(13, p.hand.Count));
        // Plays into Complex until two tricks are done and a card already lies on the current one,
        // so the next leave happens in the middle of a trick.
        PlayUntil(() => game.currentGame == TrixGame.GameType.Complex && game.complexSubGame.tricks.Count >= 2 && game.complexSubGame.currentTrick.plays.Count > 0);

        // The exported game and sub-game strings capture the whole state, so comparing them after
        // the resume checks more than the hands.
        string saved = game.ExportGame(), complex = game.ExportComplexSubgame();
        var hands = game.players.Select(Hand).ToList();
        // With a save present, SinglePlayer stays in Menu and offers ContinuePreviousGame instead
        // of opening a table.
        TestHost.Run("click OnExitClick", "wait 1", "click Play", "click SinglePlayer");
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.NotNull(Button("ContinuePreviousGame"));

        TestHost.Run("click ContinuePreviousGame");
        Assert.True(TestHost.RunUntil(() => Game != null));
        var resumed = Game;
        Assert.Equal(saved, resumed.ExportGame());
        Assert.Equal(complex, resumed.ExportComplexSubgame());
        Assert.Equal(hands, resumed.players.Select(Hand).ToList());
        Assert.Equal(TrixGame.GameType.Complex, resumed.currentGame);
        int played = resumed.complexSubGame.playedCards.Count;
        // More than four further cards must be played after the resume, proving that play goes on
        // beyond the restored trick.
        PlayUntil(() => resumed.complexSubGame.playedCards.Count > played + 4, 30);

        // Left at a contract choice, then between deals (the popup shown): each goes on.
        PlayUntil(() => resumed.choosingGameType && resumed.players.All(p => p.hand.Count == 13));
        var atChoice = LeaveAndContinue(resumed);
        PlayUntil(() => !atChoice.choosingGameType, 30);
        // The NextDealIn label appears only between deals, which is when the third leave happens.
        PlayUntil(() => Text("NextDealIn") != null);
        int deals = atChoice.dealsCount;
        var betweenDeals = LeaveAndContinue(atChoice);
        // The next deal is laid out at the seats before the hands take it.
        Assert.True(TestHost.RunUntil(() => TrixGameView.Instance.modelToView.Count > 0));
        Assert.All(betweenDeals.players, p => Assert.Empty(p.hand));
        // The deal count must rise past the value taken before leaving, so the interrupted deal
        // really starts.
        PlayUntil(() => betweenDeals.dealsCount > deals, 30);

        // StartNewGame discards the save: the Game key leaves PlayerPrefs, no game is loaded, and
        // the scoring choice is offered again.
        TestHost.Run("click OnExitClick", "wait 1", "click Play", "click SinglePlayer", "click StartNewGame", "wait 2");
        Assert.Equal("Single", Application.loadedLevelName);
        Assert.False(PlayerPrefs.HasKey("Game"));
        Assert.Null(Game);
        Assert.NotNull(Button("Solo"));
        Assert.Empty(TestHost.Errors);
    }

    [Fact]
    public void Job6_HeartsHandPlaysToItsScores()
    {
        // The host starts in the Hearts scene here, and BeginGame deals the hand.
        TestHost.Start("Hearts");
        TestHost.Run("wait 1", "click BeginGame", "wait 3");
        var game = HeartsGameView.instance.game;
        // Cards already led by computer seats sit in the current trick, so hands plus trick must
        // make up all 52.
        Assert.Equal(52, game.players.Sum(p => p.hand.Count) + game.currentTrick.plays.Count);
        var me = game.players[0];
        bool refused = false;
        for (int i = 0; i < 400 && game.tricks.Count < 13; i++)
        {
            // Once: a card the rules refuse leaves the turn open, and a valid one is then played.
            var bad = game.CurrentPlayer == me ? me.hand.FirstOrDefault(c => !game.IsValidPlay(me, c)) : null;
            if (!refused && bad != null)
            {
                int held = me.hand.Count;
                // The refused tap and then a playable tap remove exactly one card, so the refused
                // card played nothing and left the turn open.
                TestHost.Run("tap " + bad, "tap playable");
                Assert.Equal(held - 1, me.hand.Count);
                refused = true;
            }
            TestHost.Run("tap playable", "wait 1");
            // The HeartsBroken label must be shown exactly when the model says hearts are broken.
            Assert.Equal(game.brokeHearts, Text("HeartsBroken") != null);
        }
        TestHost.Run("wait 4");
        Assert.True(refused);

        Assert.Equal(13, game.tricks.Count);
        Assert.False(game.gameStarted);
        // 26 is the penalty total of a standard Hearts hand: thirteen hearts at one point each and
        // the queen of spades at thirteen.
        Assert.Equal(26, Enumerable.Range(0, 4).Sum(game.GetPlayerScore));
        string screen = TestHost.Screen();
        for (int i = 0; i < 4; i++)
            Assert.Contains("Row" + i + ": Player " + (i + 1) + " -" + game.GetPlayerScore(i), screen);
        Assert.NotNull(Button("OnRestartClick"));
        Assert.Empty(TestHost.Errors);
    }

    static bool Muted()
    {
        // True only when every AudioSource under the AudioController is muted; with no sources at
        // all, All also returns true.
        return UnityEngine.Object.FindObjectOfType<AudioController>().GetComponentsInChildren<AudioSource>().All(s => s.mute);
    }

    [Fact]
    public void Job7_SettingsSwitchLanguageAndSound_TopBarToggle_SavedToBackend()
    {
        InDir(dir =>
        {
            TestHost.Start(data: dir);
            TestHost.NewGuest();
            TestHost.Run("click Back", "click Settings");
            Assert.Equal("Settings", Text("SettingsTitle"));
            Assert.False(Muted());
            // The Off toggle mutes all game audio.
            TestHost.Run("toggle Off", "wait 1");
            Assert.True(Muted());
            TestHost.Run("toggle Arabic");
            Assert.True(I2.Loc.LocalizationManager.IsRight2Left);
            string title = Text("SettingsTitle");
            Assert.NotEqual("Settings", title);
            // Fixed for display: the letters in their joined presentation forms.
            Assert.All(title.Where(char.IsLetter), c => Assert.InRange(c, '\uFB50', '\uFEFF'));
            // Leaving Settings with Back is what stores the choices in the profile data checked
            // below.
            TestHost.Run("click Back", "wait 1");
            Assert.Equal(GameLanguage.Arabic, PlayerProfile.ActiveProfile.settings.data.Language);
            Assert.False(PlayerProfile.ActiveProfile.settings.data.Audio);

            // Next run, same data: the settings come back from the backend (the language only
            // through the save on close).
            Assert.Empty(TestHost.Errors);
            // A restart on the same directory must restore Arabic, right-to-left text, a localized
            // menu title and muted audio.
            TestHost.Start(data: dir);
            TestHost.Run("wait 2");
            var settings = PlayerProfile.ActiveProfile.settings.data;
            Assert.Equal(GameLanguage.Arabic, settings.Language);
            Assert.True(I2.Loc.LocalizationManager.IsRight2Left);
            Assert.NotEqual("Trix", Text("MainMenuTitle"));
            Assert.False(settings.Audio);
            Assert.True(Muted());
            TestHost.Run("click Settings");
            Assert.True(Commands.Find<Toggle>("Arabic").isOn);
            Assert.True(Commands.Find<Toggle>("Off").isOn);

            // The table's top bar shows the sound off and turns it back on.
            TestHost.Run("click Back", "click Play", "click SinglePlayer", "wait 1");
            // On the top bar the toggle is on while sound is off, and clicking it turns sound on.
            var soundToggle = Commands.Find<Toggle>("OnSoundClick");
            Assert.True(soundToggle.isOn);
            TestHost.Run("click OnSoundClick", "wait 1");
            Assert.False(soundToggle.isOn);
            // settings is the reference read after the restart, so the top-bar click must change
            // that same settings object.
            Assert.True(settings.Audio);
            Assert.False(Muted());

            Assert.Empty(TestHost.Errors);
            // A third run checks that the sound turned back on at the table was saved as well.
            TestHost.Start(data: dir);
            TestHost.Run("wait 2");
            Assert.True(PlayerProfile.ActiveProfile.settings.data.Audio);
            Assert.Empty(TestHost.Errors);
        });
    }

    [Fact]
    public void Job8_UnpaidPurchaseStaysUnbought()
    {
        TestHost.Start();
        // No payment flag is set in this test, so the purchase is declined.
        TestHost.Run("wait 2", "click Shop", "click BuyNoAds", "wait 1");
        Assert.Equal("NoAds", Text("NoAdsPrice"));
        Assert.NotNull(Button("RestoreNoAds"));
        Assert.False(IAPDatabase.Instance.HasBoughtIap("NoAds"));
        Assert.True(TestHost.Logged("[Crashlytics] PurchaseFailed: PaymentDeclined"));
        // A declined purchase must not send the purchase analytics event.
        Assert.False(TestHost.Logged("[Flurry] IAPPurchase"));
        TestHost.Run("click ReturnToMenu");
        Assert.NotNull(Button("Play"));
        Assert.Empty(TestHost.Errors);
    }

    [Fact]
    public void Job8_PaidNoAdsPurchaseShowsBoughtStopsAds_AndStaysBoughtNextRun()
    {
        InDir(dir =>
        {
            TestHost.Start(data: dir);
            // Both test flags make ad requests succeed, so banner and interstitial entries appear
            // in the log.
            AudienceNetwork.AdView.TestFill = true;
            UnityEngine.Advertisements.Advertisement.TestReady = true;
            TestHost.NewGuest();
            Assert.True(TestHost.Logged("[Ads] banner ios_MenuBanner"));

            // Both the store module and the backend must accept the payment for the purchase to
            // complete.
            UnityEngine.Purchasing.StandardPurchasingModule.TestPurchasesPay = true;
            BrainCloudWrapper.TestPurchasesPay = true;
            TestHost.Run("click Back", "click Shop", "click BuyNoAds", "wait 1");
            Assert.Equal("Bought", Text("NoAdsPrice"));
            Assert.Null(Button("RestoreNoAds"));
            // Buying NoAds leaves the full package's label unchanged.
            Assert.Equal("FullPackage", Text("FullPackagePrice"));
            Assert.True(PlayerProfile.ActiveProfile.HasNoAdsIap);
            Assert.True(TestHost.Logged("[Ads] banner ios_MenuBanner removed"));
            Assert.True(TestHost.Logged("[Flurry] IAPPurchase {type=NoAds}"));

            // A game and back to the menu: no interstitial, no banner any more.
            TestHost.Log.Clear();
            TestHost.Run("click ReturnToMenu", "click Play", "click SinglePlayer", "wait 1", "click Solo", "wait 3", "click OnExitClick", "wait 2");
            Assert.Equal("Menu", Application.loadedLevelName);
            Assert.False(TestHost.Logged("[Ads] show"));
            // No interstitial was shown and the menu banner was not placed again.
            Assert.False(TestHost.Logged("[Ads] banner ios_MenuBanner at"));

            // Next run: the profile's currency from the backend holds it.
            Assert.Empty(TestHost.Errors);
            TestHost.Start(data: dir);
            TestHost.Run("wait 2", "click Shop");
            Assert.Equal("Bought", Text("NoAdsPrice"));
            Assert.Null(Button("RestoreNoAds"));
            // The full package was never bought, so its restore button is still offered.
            Assert.NotNull(Button("RestoreFullPackage"));
            Assert.Empty(TestHost.Errors);
        });
    }

    [Fact]
    public void Job9_InterstitialsAtTheirMomentsBannersPerSceneAndAnalyticsEvents()
    {
        TestHost.Start();
        UnityEngine.Advertisements.Advertisement.TestReady = true;
        AudienceNetwork.AdView.TestFill = true;
        TestHost.NewGuest();
        // After login the menu shows its banner and no interstitial.
        Assert.True(TestHost.Logged("[Ads] banner ios_MenuBanner at 1030"));
        Assert.False(TestHost.Logged("[Ads] show"));

        TestHost.Log.Clear();
        var game = StartSingle("Solo");
        Assert.True(TestHost.Logged("[Flurry] SinglePlayerClick {}"));
        Assert.True(TestHost.Logged("[Flurry] SinglePlayerBegin {game_mode=Solo}"));
        Assert.True(TestHost.Logged("[Ads] banner ios_MenuBanner removed"));
        // In the game scene no banner is being loaded.
        Assert.False(TestHost.Logged("loading banner"));

        // The middle of the game (the fourth deal ended) shows the game's video placement.
        PlayUntil(() => TestHost.Logged("[Ads] show"));
        Assert.Equal(4, game.dealsCount);
        Assert.Equal(new[] { "[Ads] show video" }, TestHost.Log.Where(m => m.StartsWith("[Ads] show")));

        TestHost.Log.Clear();
        TestHost.Run("click OnExitClick", "wait 2");
        // Leaving logs the mode as single_player and the game's CurrentRound as current_kingdom.
        Assert.True(TestHost.Logged("[Flurry] LeftGame {game_mode=single_player, current_kingdom=" + game.CurrentRound + "}"));
        // Back in the menu from a game: the interstitial without a placement of its own, the banner.
        Assert.Equal(new[] { "[Ads] show default" }, TestHost.Log.Where(m => m.StartsWith("[Ads] show")));
        Assert.True(TestHost.Logged("[Ads] banner ios_MenuBanner at 1030"));
        Assert.Empty(TestHost.Errors);
    }
}
