// The Trix table (shared by the Single scene and, later, the online Multi scene) and the Hearts
// table: the game view with its event handler, the seats and their hands, the sub-game views, the
// player frames, the top bar, the scoreboard and the popups between deals.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>What the Trix table holds, for scenes that add to it.</summary>
    public class TrixTable
    {
        /// <summary>
        /// The scene root the table was built under, set when the table is created.
        /// </summary>
        public Transform root;
        /// <summary>
        /// The game view on the "Game" object, next to the event handler.
        /// </summary>
        public TrixGameView gameView;
        /// <summary>
        /// The handler is typed as the base class; Multi casts it back to TrixNetworker.
        /// </summary>
        public TrixEventHandler eventHandler;
        /// <summary>
        /// Seat views indexed by seat, in the same order as gameView.players.
        /// </summary>
        public TrixPlayerView[] seats;
        public TrixUIView ui;
        /// <summary>
        /// The same array as ui.playerFrames, not a copy.
        /// </summary>
        public PlayerFrame[] frames;
        public UITopBar topBar;
        public TrixScoreboard scoreboard;
    }

    /// <summary>
    /// The Single scene is just the table with seat 0 local and three AI seats. The returned
    /// TrixTable is not used.
    /// </summary>
    static void Single()
    {
        var root = Root("SingleCanvas").transform;
        Table<TrixSinglePlayerEvents>(root, new[]
        {
            TrixPlayerView.Type.Local, TrixPlayerView.Type.AI, TrixPlayerView.Type.AI, TrixPlayerView.Type.AI
        });
    }

    // Seat positions on the table, seat 0 (the point of view) at the bottom.
    static readonly float[,] SeatXY = { { 0, -300 }, { 400, 0 }, { 0, 300 }, { -400, 0 } };

    /// <summary>
    /// The Trix table under root with THandler as the event handler; seat 0 is the point of view.
    /// </summary>
    public static TrixTable Table<THandler>(Transform root, TrixPlayerView.Type[] seatTypes) where THandler : TrixEventHandler
    {
        var table = new TrixTable { root = root };

        var game = Panel(root, "Game");
        table.eventHandler = game.AddComponent<THandler>();
        table.gameView = game.AddComponent<TrixGameView>();
        // The simulation engine shares the handler's object. Its two settings are fixed here.
        var simulation = game.AddComponent<MonteCarloComplexEngine>();
        simulation.knowledgeRatio = 0.5f;
        simulation.thinkingTime = 0.5f;
        // CardPrefab makes a new 52-sprite decksheet on each call, so this table and the Hearts
        // table each get their own.
        table.gameView.cardPrefab = CardPrefab();
        table.gameView.cardsStorage = Spot(root, "CardsStorage", 0, 0);
        // The loop below fills this list in seat order, so gameView.players[i] is seat i.
        table.gameView.players = new List<TrixPlayerView>();

        // Seats: hands, trick slots, won-card piles and doubled-card rows
        var seats = Panel(root, "Seats").transform;
        // The trick view and the doubled view get four-entry arrays, which the seat loop fills at
        // the seat's index.
        var trickView = Add<ComplexSubGameTrickView>(root, "Trick");
        trickView.cardPositions = new Transform[4];
        trickView.playerPositions = new Transform[4];
        var doubledView = Add<ComplexSubGameDoubledCardsView>(root, "Doubled");
        doubledView.cardPositions = new HorizontalLayoutGroup[4];
        table.seats = new TrixPlayerView[4];
        // The doubling panel is built inactive, and only seat 0 refers to it.
        var doublingPanel = Panel(root, "Doubling", false);
        for (int i = 0; i < 4; i++)
        {
            // Seat 1 at (400, 0) gets its trick slot at (100, 0), its won pile at (600, 0) and its
            // doubled row at (200, 0).
            float x = SeatXY[i, 0], y = SeatXY[i, 1];
            var seat = Spot(seats, "Hand" + i, x, y);
            var seatView = seat.gameObject.AddComponent<TrixPlayerView>();
            // seatTypes needs at least four entries, or this line throws. Single and Multi both
            // pass exactly four.
            seatView.playerType = seatTypes[i];
            seatView.handView = seat.gameObject.AddComponent<HandView>();
            // Only the point of view can double; the other seats get null.
            seatView.doublingPanel = i == 0 ? doublingPanel : null;
            table.seats[i] = seatView;
            table.gameView.players.Add(seatView);

            trickView.cardPositions[i] = Spot(trickView.transform, "Slot" + i, x / 4, y / 4);
            trickView.playerPositions[i] = Spot(trickView.transform, "Won" + i, x * 1.5f, y * 1.5f);
            var row = Spot(doubledView.transform, "Doubled" + i, x / 2, y / 2);
            doubledView.cardPositions[i] = row.gameObject.AddComponent<HorizontalLayoutGroup>();
            // There are five inactive slots per doubled row, at x = 0, 30, 60, 90 and 120 along
            // the row.
            for (int j = 0; j < 5; j++)
                Spot(row, "DoubledSlot" + j, j * 30, 0).gameObject.SetActive(false);
        }
        // The done button sits inside the inactive doubling panel and is bound to seat 0's view.
        Button(doublingPanel.transform, "DoneDoubling", table.seats[0].DoneDoubling);
        var complexView = Add<ComplexSubGameView>(root, "Complex");
        // The complex view is made after the loop, so both views are pointed at it only now.
        trickView.gameView = complexView;
        doubledView.gameView = complexView;

        // Trix castles: one row per suit, in suit order
        var trixView = Add<TrixSubGameView>(root, "Castles");
        trixView.castleRows = new Transform[4];
        // The rows are named by casting the index to PlayableCard.Suit and are spaced 60 apart
        // from y = 90, so suit 3 lands at y = -90.
        for (int s = 0; s < 4; s++)
            trixView.castleRows[s] = Spot(trixView.transform, "Castle" + (PlayableCard.Suit)s, 0, 90 - 60 * s);

        // The drop area gets an Image. Its indicator is a CanvasGroup child, with the table root
        // as its location.
        var drop = Add<CardDropArea>(root, "DropArea");
        drop.gameObject.AddComponent<Image>();
        drop.areaIndicator = Add<CanvasGroup>(drop.transform, "DropIndicator");
        drop.areaIndicatorLocation = root;

        // PlayerFrames fills table.ui and table.frames, TopBar fills topBar and Scoreboard fills
        // scoreboard. The kingdom view is not kept in the table.
        PlayerFrames(table, root);
        TopBar(table, root);
        Kingdom(root);
        Scoreboard(table, root);

        var inter = Add<InterGamePopup>(root, "InterGame");
        inter.panel = Panel(inter.transform, "InterGamePanel");
        inter.kingdomPassesOnMessage = Text(inter.panel.transform, "NextKingdom", "The kingdom passes to the next player").gameObject;
        inter.sameKingdomMessage = Text(inter.panel.transform, "SameKingdom", "Same kingdom, next contract").gameObject;
        // The seconds text starts empty.
        inter.secondsText = Text(inter.panel.transform, "NextDealIn");

        var lastTrick = Add<ComplexLastTrickView>(root, "LastTrick");
        lastTrick.panel = Panel(lastTrick.transform, "LastTrickPanel");
        lastTrick.trickText = Text(lastTrick.panel.transform, "LastTrickText");

        // Single ignores the result, while Multi reads eventHandler from it.
        return table;
    }

    static void PlayerFrames(TrixTable table, Transform root)
    {
        var ui = Add<TrixUIView>(root, "UI");
        table.ui = ui;
        // The delay and the flag are fixed values here.
        ui.betweenRoundDelay = 5;
        ui.showDelay = true;
        ui.playerFrames = new PlayerFrame[4];
        ui.scoreIndicator = new TrixScoreView[4];
        // table.frames now holds the same array that the loop fills.
        table.frames = ui.playerFrames;

        for (int i = 0; i < 4; i++)
        {
            var go = Panel(ui.transform, "Frame" + i);
            go.AddComponent<Outline>();
            var frame = go.AddComponent<PlayerFrame>();
            // Frame i shows the player of seat i.
            frame.index = i;
            frame.defaultPlayerPicture = Blank();
            frame.invitePicture = Blank();
            // There are two male and two female AI pictures, all blank.
            frame.maleAiPictures = new List<Sprite> { Blank(), Blank() };
            frame.femaleAiPictures = new List<Sprite> { Blank(), Blank() };
            frame.playerName = Text(go.transform, "Name" + i);
            frame.playerPhoto = Add<RawImage>(go.transform, "Photo");
            frame.playerPicture = Image(go.transform, "Picture");
            frame.friendIcon = Image(go.transform, "FriendIcon");
            frame.timerCanvasGroup = Add<CanvasGroup>(go.transform, "Timer");
            frame.turnFill = Image(frame.timerCanvasGroup.transform, "TurnFill");
            // The Button goes straight on the frame, without the helper, so there is no Image and
            // no click sound. A click calls OnFrameClick.
            var click = go.AddComponent<Button>();
            click.onClick.AddListener(() => frame.OnFrameClick());
            ui.playerFrames[i] = frame;

            var score = Add<TrixScoreView>(ui.transform, "ScoreView" + i);
            score.animator = score.gameObject.AddComponent<Animator>();
            score.text = Text(score.transform, "Score" + i);
            ui.scoreIndicator[i] = score;
        }

        // The Solo or Partnership choice of a new game
        ui.gameTypeSelectionPanel = Panel(ui.transform, "ScoringChoice");
        // Solo is 0 and Partnership is 1.
        Button(ui.gameTypeSelectionPanel.transform, "Solo", () => ui.SelectSoloOrPartnership(0));
        Button(ui.gameTypeSelectionPanel.transform, "Partnership", () => ui.SelectSoloOrPartnership(1));
    }

    static void TopBar(TrixTable table, Transform root)
    {
        var bar = Add<UITopBar>(root, "TopBar");
        table.topBar = bar;
        var t = bar.transform;
        bar.currentGameType = Text(t, "Contract");
        bar.currentKingdom = Text(t, "Kingdom");
        bar.currentKingdomLocalizationKey = "CURRENT_KINGDOM";
        Button(t, "OnScoreClick", bar.OnScoreClick);
        var sound = Button(t, "OnSoundClick", bar.OnSoundClick);
        // The sound button also carries a Toggle on the same object, stored as soundViewToggle,
        // while its click goes to OnSoundClick.
        bar.soundViewToggle = sound.gameObject.AddComponent<Toggle>();
        bar.lastTrickButton = Button(t, "OnLastTrickClick", bar.OnLastTrickClick);
        bar.inviteButton = Button(t, "OnInviteClick", bar.OnInviteClick);
        Button(t, "OnExitClick", bar.OnExitClick);
    }

    static void Kingdom(Transform root)
    {
        var kingdom = Add<KingdomSelectionView>(root, "Kingdom");
        kingdom.selectionWarningText = Text(kingdom.transform, "KingdomWarning", "Choosing the contract");
        kingdom.selectionPanel = Panel(kingdom.transform, "KingdomPanel");
        // The enum values are passed as ints.
        Button(kingdom.selectionPanel.transform, "Trix", () => kingdom.SelectGameType((int)TrixGame.GameType.Trix));
        Button(kingdom.selectionPanel.transform, "Complex", () => kingdom.SelectGameType((int)TrixGame.GameType.Complex));
    }

    /// <summary>
    /// The scoreboard: one row a player (Solo) or team (Partnership): name, the eight deals, total.
    /// </summary>
    static void Scoreboard(TrixTable table, Transform root)
    {
        var board = Add<TrixScoreboard>(root, "Scoreboard");
        table.scoreboard = board;
        var slide = board.gameObject.AddComponent<ShownByTrigger>();
        slide.animator = board.gameObject.AddComponent<Animator>();
        // The chained assignment gives both the slide and the scoreboard the same "Open" trigger.
        slide.openTrigger = board.openTrigger = "Open";
        board.closeTrigger = "Close";

        var solo = Add<SoloScoreboard>(board.transform, "SoloScoreboard");
        // Solo has four rows, one per player. Partnership has two, one per team.
        ScoreRows(solo.transform, 4, out solo.playerNames, out solo.playerSubScores, out solo.playerFinalScores, out solo.winnerCircles);
        var team = Add<PartnershipScoreboard>(board.transform, "PartnershipScoreboard");
        ScoreRows(team.transform, 2, out team.playerNames, out team.playerSubScores, out team.playerFinalScores, out team.winnerCircles);
        board.soloPanel = solo;
        board.partnershipPanel = team;
        Button(board.transform, "Hide", board.Hide);
    }

    static void ScoreRows(Transform panel, int rows, out Text[] names, out Text[] subScores, out Text[] finals, out Image[] winners)
    {
        names = new Text[rows];
        // This holds eight deals per row. Solo needs 32 texts and Partnership needs 16.
        subScores = new Text[rows * 8];
        finals = new Text[rows];
        winners = new Image[rows];
        for (int i = 0; i < rows; i++)
        {
            var row = Panel(panel, "Row" + i);
            row.AddComponent<ScreenRow>();
            names[i] = Text(row.transform, "RowName" + i);
            for (int deal = 0; deal < 8; deal++)
                subScores[deal * rows + i] = Text(row.transform, "Deal" + deal);
            finals[i] = Text(row.transform, "Total" + i);
            // Each row gets a winner image, blank like the others.
            winners[i] = Image(row.transform, "Winner" + i);
        }
    }

    // ---------------------------------------------------------------- Hearts

    static void Hearts()
    {
        // Hearts has no event handler or networking; the game view holds the seats directly in a
        // fixed array.
        var root = Root("HeartsCanvas").transform;
        var gameView = Add<HeartsGameView>(root, "Game");
        gameView.cardPrefab = CardPrefab();
        gameView.cardsStorage = Spot(root, "CardsStorage", 0, 0);
        gameView.players = new HeartsPlayerView[4];

        var trick = Add<HeartsTrickView>(root, "Trick");
        trick.gameView = gameView;
        trick.cardPositions = new Transform[4];
        trick.playerPositions = new Transform[4];

        var ui = Add<HeartsUIView>(root, "UI");
        ui.turnIndicator = new GameObject[4];
        ui.scoreIndicator = new HeartsTrickScoreView[4];
        ui.heartsBroken = Text(ui.transform, "HeartsBroken", "Hearts broken").gameObject;

        var seats = Panel(root, "Seats").transform;
        for (int i = 0; i < 4; i++)
        {
            float x = SeatXY[i, 0], y = SeatXY[i, 1];
            var seat = Spot(seats, "Hand" + i, x, y);
            var seatView = seat.gameObject.AddComponent<HeartsPlayerView>();
            // The seat types are fixed here: seat 0 is local and the rest are AI.
            seatView.playerType = i == 0 ? HeartsPlayerView.Type.Local : HeartsPlayerView.Type.AI;
            seatView.handView = seat.gameObject.AddComponent<HandView>();
            gameView.players[i] = seatView;

            trick.cardPositions[i] = Spot(trick.transform, "Slot" + i, x / 4, y / 4);
            trick.playerPositions[i] = Spot(trick.transform, "Won" + i, x * 1.5f, y * 1.5f);

            // Indicators are numbered from 1, so seat 0 reads "Player 1 to play".
            ui.turnIndicator[i] = Text(ui.transform, "Turn" + i, "Player " + (i + 1) + " to play").gameObject;
            var score = Add<HeartsTrickScoreView>(ui.transform, "TrickScoreView" + i);
            score.animator = score.gameObject.AddComponent<Animator>();
            score.text = Text(score.transform, "TrickScore" + i);
            ui.scoreIndicator[i] = score;
        }

        // The first menu's only button is BeginGame.
        ui.firstMenu = Panel(ui.transform, "FirstMenu");
        Button(ui.firstMenu.transform, "BeginGame", ui.BeginGame);

        var scores = Add<HeartsScoreView>(ui.transform, "Scores");
        ui.scoreView = scores;
        scores.panel = Panel(scores.transform, "ScorePanel");
        scores.playerNames = new Text[4];
        scores.playerScores = new Text[4];
        // There is one score row per seat, each with a name text and a points text.
        for (int i = 0; i < 4; i++)
        {
            var row = Panel(scores.panel.transform, "Row" + i);
            row.AddComponent<ScreenRow>();
            scores.playerNames[i] = Text(row.transform, "PlayerName" + i);
            scores.playerScores[i] = Text(row.transform, "Points" + i);
        }
        // The restart button sits inside the score panel.
        Button(scores.panel.transform, "OnRestartClick", scores.OnRestartClick);
    }
}
