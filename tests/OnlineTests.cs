// The online jobs (issue 9), each run as the player does it through the host's Lobby and Multi
// scenes and typed commands, with the other players and services played by the host's commands;
// then the rules they rest on: Elo changes, seat finding and partner pairing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the online features through TestHost with simulated Photon, chat and backend services.
/// The host's commands ("room", "join", "leave", "rpc", "chat", "pm", "status", "player") act as
/// the other players and services. Tests assert on room properties, the seat list, the simulated
/// sent messages and the screen text. ToLobby resets and connects a fresh guest, NewRoom creates a
/// room this client masters, and PlayOnline plays every remote seat's part until a condition holds.
/// The last three tests check the rules underneath: Elo changes, seat finding and partner pairing.
/// The shared "Engine" collection keeps them from running in parallel with the offline tests.
/// </summary>
[Collection("Engine")]
public class OnlineTests
{
    static string Run(params string[] lines)
    {
        return TestHost.Run(lines);
    }

    static string Text(string name)
    {
        var text = Commands.Find<Text>(name);
        return text == null ? null : text.text;
    }

    static TrixGame Game
    {
        get { return TrixGameView.Instance == null ? null : TrixGameView.Instance.game; }
    }

    static List<string> Seats
    {
        // One player id per seat, with "" for a seat held by the computer or left empty.
        get { return NetworkedPlayerController.Instance.players; }
    }

    static string Id(string name)
    {
        // "me" is the active profile; any other name is looked up among the players the host's
        // commands created.
        return name == "me" ? PlayerProfile.ActiveProfile.id : Commands.Players[name];
    }

    static List<string> Sent(string method)
    {
        // Each message is formatted as "<target> -> Method(<args>)", as the partnership test shows
        // with RequestAnswer.
        return PhotonSim.sentMessages.Where(m => m.method == method).Select(m => m.ToString()).ToList();
    }

    /// <summary>A new guest in the lobby, connected; with a device country if given.</summary>
    static void ToLobby(string country = null)
    {
        // The country is set between the reset and the boot, so the store has it before the game
        // starts.
        TestHost.Reset();
        BrainCloud.BrainCloudStore.CountryCode = country;
        Program.Start("Bootstrap", null);
        TestHost.NewGuest();
        Run("click Multiplayer", "wait 2");
        // Being inside the lobby shows the simulated connection succeeded.
        Assert.True(PhotonNetwork.insideLobby);
    }

    /// <summary>From the lobby: creates a room through the popup and enters it as its master.</summary>
    static void NewRoom(string name, params string[] choices)
    {
        Run("click CreateRoom", "type RoomName " + name);
        // The choices are popup commands (typing, toggles) run after the name is typed and before
        // Create.
        Run(choices);
        Run("click Create", "wait 2");
        Assert.Equal(name, PhotonNetwork.room.name);
        Assert.True(PhotonNetwork.isMasterClient);
    }

    /// <summary>
    /// Plays on as the master until done: the local seat taps (kingdom, card, doubling done), the
    /// other players' clients send what a player there would (a contract once dealt, a valid card,
    /// doubling done), the computer seats play themselves.
    /// </summary>
    static void PlayOnline(Func<bool> done, int rounds = 3000)
    {
        for (int i = 0; i < rounds && !done(); i++)
        {
            var game = Game;
            if (game != null && game.gameStarted)
            {
                // Remote seats are those held by another player's id; the local seat and empty or
                // computer seats are left out.
                var remote = Enumerable.Range(0, 4).Where(s => Seats[s] != "" && Seats[s] != PhotonNetwork.playerName).ToList();
                if (game.choosingGameType)
                {
                    // A remote seat picks a kingdom only once all hands hold 13 cards, so no
                    // choice is sent while cards are still being dealt; the argument is 1 once
                    // Trix has been played, otherwise 0.
                    if (remote.Contains(game.currentPlayer) && game.players.All(p => p.hand.Count == 13))
                        Run("rpc " + Seats[game.currentPlayer] + " TryChoseKingdom " + (game.playedTrix ? 1 : 0));
                }
                else if (game.currentGame == TrixGame.GameType.Complex && game.complexSubGame.doublingTime)
                {
                    // During doubling, every remote seat reports it is done, passing its own seat
                    // index.
                    Run(remote.Select(s => "rpc " + Seats[s] + " TryFinishedDoubling " + s).ToArray());
                }
                else if (remote.Contains(game.CurrentGamePlayer.playerIndex))
                {
                    var p = game.CurrentGamePlayer;
                    // The first valid card is sent; when none is valid nothing is sent for that
                    // seat this round.
                    var card = p.hand.FirstOrDefault(c => game.IsValidPlay(p, c));
                    if (card != null)
                        Run("rpc " + Seats[p.playerIndex] + " TryPlayCard " + p.playerIndex + " " + card.id);
                }
            }
            // The local seat's commands run every round, whatever the phase.
            Run("click Complex", "tap playable", "click DoneDoubling", "wait 0.5");
        }
        Assert.True(done());
    }

    [Fact]
    public void Job1_LobbyListsAndFiltersRooms_RefusesRankAndPassword_QuickPlayCreateRejoin_LikePopupOnThirdVisit()
    {
        TestHost.Start();
        TestHost.NewGuest();
        // Each room command creates a simulated room; its key=value pairs become room properties,
        // such as speed, rank, password, state and kept players.
        Run("room Alpha players=Ali s=Fast", "room Beta players=Bob rr=3", "room Gamma players=Cara pw=secret",
            "room Over players=Eve st=finished", "room Comeback players=Fay pl=me", "room Quick players=Gus rr=1",
            "click Multiplayer", "wait 2");
        string lobby = TestHost.Screen();
        // Seven online: the six room players (Ali, Bob, Cara, Eve, Fay, Gus) plus this player.
        Assert.Contains("PlayerCount: 7 players online", lobby);
        Assert.Contains("Room: Alpha Waiting Fast Solo Unranked 1/4 [JoinRoom]", lobby);
        // The finished room is never listed, and the ranked room Beta is hidden while the regular
        // list is shown.
        Assert.DoesNotContain("Room: Over", lobby);
        Assert.DoesNotContain("Room: Beta", lobby);
        // Comeback keeps a seat for this player, so the lobby offers a rejoin.
        Assert.Contains("RejoinMessage: Rejoin your game in room Comeback?", lobby);

        // Ranked rooms: Beta (Professional) is above a beginner's rank
        Run("click RejoinRoom/Close", "toggle RankedRooms", "wait 0.1", "click Beta/JoinRoom", "wait 1");
        Assert.Null(PhotonNetwork.room);
        Assert.Contains("NotEnoughRankMessage", TestHost.Screen());

        // A wrong password keeps the player out and shows the message; the right one joins and
        // loads Multi.
        Run("click NotEnoughRank/Close", "toggle RegularRooms", "wait 0.1", "click Gamma/JoinRoom", "type Password guess", "click Join", "wait 1");
        Assert.Null(PhotonNetwork.room);
        Assert.Equal("Wrong password", Text("WrongPassword"));
        Run("type Password secret", "click Join", "wait 2");
        Assert.Equal("Gamma", PhotonNetwork.room.name);
        Assert.Equal("Multi", Application.loadedLevelName);

        // Second visit: quick play joins the ranked room of the player's rank
        Run("click OnExitClick", "wait 2", "click Quickplay", "wait 2");
        Assert.Equal("Quick", PhotonNetwork.room.name);

        // Third visit: the like popup comes after a moment
        Run("click OnExitClick", "wait 1");
        Assert.Null(Text("FacebookLikeMessage"));
        Run("wait 2");
        Assert.NotNull(Text("FacebookLikeMessage"));

        // No matching room left: quick play creates one with the popup's defaults
        Run("click FacebookLike/Close", "leave Gus", "click Quickplay", "wait 2");
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal("Slow", PhotonNetwork.room.customProperties["s"]);
        Assert.Equal("waiting", PhotonNetwork.room.customProperties["st"]);

        Run("click OnExitClick", "wait 2");
        NewRoom("Mine", "type RoomPassword 1234", "toggle Fast", "toggle Partnership", "toggle Ranked");
        var props = PhotonNetwork.room.customProperties;
        // The rank is stored as the int value of Lobby.RoomRank.Beginner, so the comparison needs
        // that cast.
        Assert.Equal(new object[] { "Fast", "Partnership", "1234", (int)Lobby.RoomRank.Beginner },
            new[] { props["s"], props["m"], props["pw"], props["rr"] });

        // Rejoin the room that kept the seat
        Run("click OnExitClick", "wait 2", "click RejoinRoom/Join", "wait 2");
        Assert.Equal("Comeback", PhotonNetwork.room.name);

        // A locked room that could not be made (the name is taken) leaves no password to the next one
        Run("click OnExitClick", "wait 2", "click CreateRoom", "type RoomName Alpha", "type RoomPassword 1234", "click Create", "wait 2");
        NewRoom("Open");
        Assert.Equal("", PhotonNetwork.room.customProperties["pw"]);
    }

    [Fact]
    public void Job2_RankedSoloGame_SeatsEarlyStartMasterRpcsTimerLeaveRejoin_EloWindowAtTheEnd()
    {
        ToLobby();
        NewRoom("Table", "toggle Fast", "toggle Ranked");
        // The number after a name is that player's Elo, as the end-of-game line for Ali shows.
        Run("join Ali 1100", "join Bob 1050", "wait 1");
        // Seats fill in join order, leaving seat 3 empty for the computer.
        Assert.Equal(new[] { Id("me"), Id("Ali"), Id("Bob"), "" }, Seats);

        // Early start: refused, then timed out, then accepted by everyone seated
        Run("rpc Ali RequestGameStart", "wait 0.5", "click No", "wait 0.5");
        Assert.NotNull(Text("EarlyStartFailedMessage"));
        // Only Ali accepts, so after 21 seconds the attempt lapses without a game.
        Run("wait 4", "click StartGame", "rpc Ali AcceptEarlyStart", "wait 21");
        Assert.False(EarlyStart.Instance.IsTryingToStart);
        Assert.Null(Game);
        Run("wait 4", "click StartGame", "rpc Ali AcceptEarlyStart", "rpc Bob AcceptEarlyStart", "wait 1");
        var game = Game;
        Assert.NotNull(game);
        var views = TrixGameView.Instance.players;
        // Seat 3 has no player, so its view is played by the AI.
        Assert.Equal(new[] { TrixPlayerView.Type.Local, TrixPlayerView.Type.Remote, TrixPlayerView.Type.Remote, TrixPlayerView.Type.AI },
            views.Select(v => v.playerType));

        // A slow player: the turn timer plays for him, through the master's RPC
        PlayOnline(() => game.gameStarted && !game.choosingGameType && game.CurrentGamePlayer.playerIndex == 1
            && !(game.currentGame == TrixGame.GameType.Complex && game.complexSubGame.doublingTime));
        int plays = Sent("PlayCardRPC").Count;
        // Ali sends nothing for six seconds, so the turn timer plays for him and the master sends
        // another PlayCardRPC.
        Run("wait 6");
        Assert.NotEqual(1, game.CurrentGamePlayer.playerIndex);
        Assert.True(Sent("PlayCardRPC").Count > plays);

        // Bob leaves during a doubling: the computer takes his seat and doubles for him, the first
        // trick begins; he comes back to it
        PlayOnline(() => game.currentGame == TrixGame.GameType.Complex && game.complexSubGame.doublingTime);
        // Bob leaves while doubling is open; once Ali and the local seat finish and eight seconds
        // pass, the computer has doubled for his seat and the first trick has begun.
        Run("leave Bob", "rpc Ali TryFinishedDoubling 1", "click DoneDoubling", "wait 8");
        Assert.Equal("", Seats[2]);
        Assert.Equal(TrixPlayerView.Type.AI, views[2].playerType);
        Assert.False(game.complexSubGame.doublingTime);
        Assert.True(game.complexSubGame.tricks.Count == 0 && game.complexSubGame.currentTrick.plays.Count > 0);
        // Bob rejoins into his old seat and becomes remote again.
        Run("join Bob", "wait 1");
        Assert.Equal(Id("Bob"), Seats[2]);
        Assert.Equal(TrixPlayerView.Type.Remote, views[2].playerType);

        PlayOnline(() => !game.gameStarted && game.dealsCount == 8);
        Run("wait 1", "click Hide", "wait 1");
        string changes = Text("EloChanges");
        // The local player starts at 1000, so mine is the change.
        int mine = PlayerProfile.ActiveProfile.statistics.elo - 1000;
        // For example mine = -8 gives "Sami: 1000 -> 992 (-8)"; the format shows a sign for gains
        // and losses and a bare 0 otherwise.
        Assert.Contains(string.Format("Sami: 1000 -> {0} ({1:+0;-0;0})", 1000 + mine, mine), changes);
        // Exactly one ChangeElo must go to Ali, and its first argument is his change.
        var ali = PhotonSim.sentMessages.Single(m => m.method == "ChangeElo" && m.target == Id("Ali"));
        Assert.Contains(string.Format("Ali: 1100 -> {0}", 1100 + (int)ali.args[0]), changes);
        Run("click OK", "wait 2");
        Assert.Equal("Lobby", Application.loadedLevelName);
    }

    [Fact]
    public void Job2_PartnershipSelection_AskRefuseAccept_ThenLeavingTheRankedGameCostsElo()
    {
        ToLobby();
        NewRoom("Pairs", "toggle Partnership", "toggle Ranked");
        Run("join Ali", "join Bob", "join Cara", "wait 1");
        // Each other player is listed with an Ask button.
        Assert.Contains("Partner: Cara [Ask]", TestHost.Screen());

        Run("click Ali/Ask", "wait 0.5");
        Assert.Equal("Waiting for an answer...", Text("PartnerQuestionText"));
        Assert.Empty(TestHost.Errors);
        // Asking Ali sends him a RequestAnswer carrying this player's id.
        Assert.Contains(Id("Ali") + " -> RequestAnswer(" + Id("me") + ")", Sent("RequestAnswer"));
        Run("rpc Ali InviteAnswer false", "wait 0.5");
        // After Ali refuses, he is offered again.
        Assert.Contains("Partner: Ali [Ask]", TestHost.Screen());

        Run("rpc Bob AskForPartnership $me", "wait 0.5");
        Assert.Equal("Bob wants to be your partner", Text("PartnerQuestionText"));
        Run("click RefuseInvite", "wait 0.5");
        // Refusing Bob's request sends him InviteRefused.
        Assert.Contains(Id("Bob") + " -> InviteRefused()", Sent("InviteRefused"));

        // Cara accepts: she sits across; the seats hold after the selection time
        Run("click Cara/Ask", "rpc Cara InviteAnswer true", "wait 3");
        Assert.NotNull(Game);
        Run("wait 20");
        // The partner is seated opposite: this player in seat 0, Cara in seat 2.
        Assert.Equal(new[] { Id("me"), Id("Ali"), Id("Cara"), Id("Bob") }, Seats);
        Assert.Null(Text("ChoosePartnerMessage"));

        Run("click OnExitClick", "click LeaveGame/Yes", "wait 2", "toggle RankedRooms", "wait 0.1");
        // Leaving a ranked game costs 16 Elo: 1000 becomes 984.
        Assert.Equal(1000 - 16, PlayerProfile.ActiveProfile.statistics.elo);
        // The room keeps playing and is listed as Playing with its speed, mode and rank.
        Assert.Contains("Room: Pairs Playing Slow Partnership Beginner", TestHost.Screen());
    }

    [Fact]
    public void Job3_ChatInLobbyAndRoom_SendReceiveGroupBySender_EmptyRefused()
    {
        ToLobby();
        Run("player Ali 1100", "player Bob 1000", "chat Lobby Ali Hi all", "wait 1", "click OnHandleClick",
            "type ChatInput Hello Ali", "click SendChatMessage", "wait 1",
            "chat Lobby Ali Hi Sami", "chat Lobby Ali how are you?", "chat Lobby Bob hey", "wait 1");
        string chat = TestHost.Screen();
        // Consecutive messages from one sender merge into one line joined by " / "; the server's
        // join notice comes first, and the player's own messages are shown as "You".
        Assert.Contains("Message: Server You joined the chat\nMessage: Ali Hi all\nMessage: You Hello Ali\n"
            + "Message: Ali Hi Sami / how are you?\nMessage: Bob hey\n", chat.Replace("\r", ""));

        Run("wait 1", "type ChatInput ", "click SendChatMessage", "wait 1");
        // An empty message sends nothing, so the screen is unchanged.
        Assert.Equal(chat, TestHost.Screen());

        Run("click CloseChat");
        NewRoom("Chatters");
        Run("join Ali", "wait 1", "click OnHandleClick", "type ChatInput Good luck", "click SendChatMessage", "chat room Ali Thanks", "wait 1");
        string room = TestHost.Screen();
        Assert.Contains("Message: You Good luck\nMessage: Ali Thanks", room.Replace("\r", ""));
        // Room chat does not show lobby messages.
        Assert.DoesNotContain("Hi all", room);
    }

    [Fact]
    public void Job4_ProfileCardOfARoomPlayer_AddAndRemoveFriend_FriendsStatus()
    {
        ToLobby();
        // The values after the name are Elo and country code.
        Run("player Ali 1250 LB", "player Bob 1100 LB");
        NewRoom("Friends");
        Run("join Ali", "wait 1", "click Frame1", "wait 1");
        // Ali's 1250 is the highest Elo, so he is #1 both in the world and in his country.
        Assert.Equal(new[] { "Ali", "LB", "1250", "#1", "#1", "Add friend" },
            new[] { "ProfileName", "Country", "Elo", "WorldRanking", "CountryRanking", "AddFriendText" }.Select(Text));

        Run("click AddFriend", "wait 1");
        Assert.True(PlayerProfile.ActiveProfile.IsFriend(Id("Ali")));
        Assert.Equal("Remove friend", Text("AddFriendText"));

        // With status 2 Ali is offered for invites; with status 3 he is not.
        Run("status Ali 2", "wait 1");
        Assert.Equal(new[] { Id("Ali") }, InviteController.Instance.InvitableFriends());
        Run("status Ali 3", "wait 1");
        Assert.Empty(InviteController.Instance.InvitableFriends());

        Run("click AddFriend", "wait 1");
        Assert.False(PlayerProfile.ActiveProfile.IsFriend(Id("Ali")));
        Assert.Equal("Add friend", Text("AddFriendText"));

        // Bob's card, still looking Bob up, is left for Ali's: Ali's stays
        Run("join Bob", "wait 0.1", "click Frame2", "click Frame1", "wait 1");
        Assert.Equal(new[] { "Ali", "1250" }, new[] { "ProfileName", "Elo" }.Select(Text));
    }

    [Fact]
    public void Job5_InviteAnOnlineFriendFromAnEmptySeat_StatusFollows_InviteReceivedRejectedThenJoined()
    {
        ToLobby();
        Run("player Cara 1000");
        NewRoom("Invites");
        // Ali is made a friend, then leaves and is given status 2 so he can be invited from an
        // empty seat.
        Run("join Ali", "wait 1", "click Frame1", "wait 1", "click AddFriend", "wait 1", "click Hide", "leave Ali", "status Ali 2", "wait 1");

        Run("click Frame2", "click Ali/Invite", "wait 0.5");
        Assert.Equal("Ali (Invited)", Text("Invite"));
        // The invite is a private message "Invite|<sender name>|<room>".
        Assert.Contains(ChatSim.sentPrivateMessages, m => m.target == Id("Ali") && (string)m.message == "Invite|Sami|Invites");
        Run("pm Ali Reject|$Ali", "wait 1");
        Assert.Equal("Ali (Rejected)", Text("Invite"));
        Run("click Ali/Invite", "join Ali", "wait 1");
        Assert.Equal("Ali (Joined)", Text("Invite"));

        // Received in the lobby: refused, then accepted
        Run("click InviteFriends/Close", "click OnExitClick", "wait 2", "room CaraRoom players=Cara", "wait 1", "pm Cara Invite|Cara|CaraRoom", "wait 1");
        Assert.Equal("Cara invites you to room CaraRoom", Text("InviteMessage"));
        Run("click Reject", "wait 0.5");
        // Rejecting replies "Reject|<own id>" to the inviter.
        Assert.Contains(ChatSim.sentPrivateMessages, m => m.target == Id("Cara") && (string)m.message == "Reject|" + Id("me"));
        Run("pm Cara Invite|Cara|CaraRoom", "wait 1", "click GameInvite/Join", "wait 2");
        Assert.Equal("CaraRoom", PhotonNetwork.room.name);
    }

    [Fact]
    public void Job6_LeaderboardsWorldCountryFriends_AndPaging()
    {
        ToLobby("LB");
        var names = "Ali Bob Cara Dana Emad Fadi Ghada Hadi Iman Jad Kamal Lina Maha Nabil Omar Rami".Split(' ');
        for (int i = 0; i < names.Length; i++)
            Run(string.Format("player {0} {1} {2}", names[i], i < 8 ? 1400 - 50 * i : 950 - 50 * (i - 8), i % 2 == 0 ? "LB" : "JO"));
        // Each row becomes rank and name joined, so "Entry: 9 Sami ..." reads "9Sami".
        Func<string> rows = () => string.Join(",", TestHost.Screen().Split('\n').Where(l => l.StartsWith("Entry: ")).Select(l => l.Split(' ')[1] + l.Split(' ')[2]));

        Run("click OpenLeaderboard", "wait 1");
        // The world board opens on an eight-row page around the player's own rank.
        Assert.Equal("6Fadi,7Ghada,8Hadi,9Sami,10Iman,11Jad,12Kamal,13Lina", rows());
        Run("click MoveRight", "wait 1");
        // MoveRight stops at the last full page: from ranks 6 to 13 it shows ranks 10 to 17,
        // because there are only 17 entries.
        Assert.Equal("10Iman,11Jad,12Kamal,13Lina,14Maha,15Nabil,16Omar,17Rami", rows());
        Run("click SkipLeft", "wait 1");
        Assert.StartsWith("1Ali,2Bob,", rows());
        Run("click MoveRight", "wait 1");
        // From the first page, MoveRight moves a full eight ranks, to ranks 9 to 16.
        Assert.Equal("9Sami,10Iman,11Jad,12Kamal,13Lina,14Maha,15Nabil,16Omar", rows());
        Run("click MoveLeft", "wait 1");
        Assert.StartsWith("1Ali,2Bob,", rows());

        Run("click ShowCountryLeaderboard", "wait 1");
        // LB holds the even-index players plus this player, nine in all, so the page around rank 5
        // runs from 2 to 9.
        Assert.Equal("2Cara,3Emad,4Ghada,5Sami,6Iman,7Kamal,8Maha,9Omar", rows());

        BrainCloud.BrainCloudStore.AddFriend(Id("me"), Id("Bob"));
        BrainCloud.BrainCloudStore.AddFriend(Id("me"), Id("Iman"));
        Run("click ShowFriendsLeaderboard", "wait 1");
        // Friends are Bob (1350) and Iman (950), ranked with this player's 1000.
        Assert.Equal("1Bob,2Sami,3Iman", rows());
    }

    // ---------------------------------------------------------------- rules

    [Fact]
    public void EloChange_WinnersGainLosersLose_ScaledByDistanceFromTheAverage()
    {
        TestHost.Reset();
        // A room with the four players is needed so PhotonSim.Find can return their player
        // objects.
        PhotonSim.AddLobbyRoom("R", null, "a", "b", "c", "d");
        var players = new[] { "a", "b", "c", "d" }.Select(PhotonSim.Find).ToList();
        var elo = new GameObject("Elo").AddComponent<EloController>();
        // Sets each player's elo property, then returns the changes in seat order.
        Func<int[], string[], int[]> change = (elos, winners) =>
        {
            for (int i = 0; i < 4; i++)
                players[i].customProperties["elo"] = elos[i];
            var result = elo.CalculateEloChange(players, winners.Select(PhotonSim.Find).ToList());
            return players.Select(p => result[p]).ToArray();
        };

        // With equal ratings each winner gains 8 and each loser loses 8.
        Assert.Equal(new[] { 8, -8, 8, -8 }, change(new[] { 1000, 1000, 1000, 1000 }, new[] { "a", "c" }));
        // Average 1000: the favourite gains nothing and the outsider loses nothing; the middle ones half
        Assert.Equal(new[] { 0, -8, -8, 0 }, change(new[] { 1400, 1000, 1000, 600 }, new[] { "a" }));
        // When the outsider d wins, d gains 16, the favourite a loses 16, and the middle players
        // lose 8 each.
        Assert.Equal(new[] { -16, -8, -8, 16 }, change(new[] { 1400, 1000, 1000, 600 }, new[] { "d" }));
        // Rounded in the player's favour: up for a winner, down for a loser
        Assert.Equal(new[] { 9, -8, 9, -10 }, change(new[] { 1000, 1000, 1000, 1040 }, new[] { "a", "c" }));
    }

    [Fact]
    public void SeatFinding_LeaverKeepsSeatNewcomerSkipsIt_KeptSeatLapses20sIntoTheGame()
    {
        ToLobby();
        NewRoom("Seats");
        // Bob leaves before the game starts, so Cara skips his kept seat 2 and takes seat 3.
        Run("join Ali", "join Bob", "wait 1", "leave Bob", "join Cara", "wait 1");
        Assert.Equal(new[] { Id("me"), Id("Ali"), "", Id("Cara") }, Seats);
        // The kept seat is listed under "pl" by the leaver's id.
        Assert.Equal(new[] { Id("Bob") }, (string[])PhotonNetwork.room.customProperties["pl"]);
        Assert.Equal(4, PhotonNetwork.room.customProperties["np"]);
        Run("join Bob", "wait 1");
        Assert.Equal(Id("Bob"), Seats[2]);
        // Bob's return takes his kept seat and clears the list.
        Assert.Empty((string[])PhotonNetwork.room.customProperties["pl"]);

        // Once the game runs, a seat is kept for 20 s only
        Assert.NotNull(Game);
        // Once the game runs, Ali's seat is still kept ten seconds after he leaves.
        Run("leave Ali", "wait 10");
        Assert.Equal(new[] { Id("Ali") }, (string[])PhotonNetwork.room.customProperties["pl"]);
        // After 21 seconds in all the seat has lapsed, and Dana takes seat 1.
        Run("wait 11", "join Dana", "wait 1");
        Assert.Equal(Id("Dana"), Seats[1]);

        // Every seat taken or kept: a newcomer gets none, and leaves none behind
        Run("leave Cara", "join Eve", "wait 1");
        // Cara's seat is kept, so Eve gets no seat, and her leaving keeps none for her.
        Assert.Equal(new[] { Id("me"), Id("Dana"), Id("Bob"), "" }, Seats);
        Run("leave Eve", "wait 1", "join Cara", "wait 1");
        // Cara's rejoin raises exactly this error, and she still ends up back in seat 3.
        Assert.Equal(new[] { "More players than spots in the room!" }, TestHost.Errors);
        Assert.Equal(new[] { Id("me"), Id("Dana"), Id("Bob"), Id("Cara") }, Seats);
    }

    [Fact]
    public void PartnerPairing_NoAnswerSeatsEveryoneOnce()
    {
        ToLobby();
        NewRoom("Timeout", "toggle Partnership");
        // Bob asks, then drops and comes back before anyone answers
        Run("join Ali", "join Bob", "join Cara", "wait 1", "rpc Bob AskForPartnership $me", "wait 0.5", "leave Bob", "join Bob", "wait 21");
        Assert.Empty(TestHost.Errors);
        // Every player is seated exactly once, in some order.
        Assert.Equal(new[] { "Ali", "Bob", "Cara", "me" }.Select(Id).OrderBy(s => s), Seats.OrderBy(s => s));
        // The view is drawn from this player's seat.
        Assert.Equal(Seats.IndexOf(Id("me")), TrixGameView.Instance.playerPointOfView);

        // Three start early and the draw pairs a player with the computer's seat
        ToLobby();
        NewRoom("Early", "toggle Partnership");
        Run("join Ali", "join Bob", "wait 1", "click StartGame", "rpc Ali AcceptEarlyStart", "rpc Bob AcceptEarlyStart", "wait 1");
        // Seeding Unity's random generator before the selection ends makes the draw that places
        // the computer's seat repeatable.
        UnityEngine.Random.InitState(3);
        Run("wait 21");
        Assert.NotNull(Game);
        // The three players take seats, and one empty seat is left for the computer.
        Assert.Equal(new[] { "", "Ali", "Bob", "me" }.Select(n => n == "" ? n : Id(n)).OrderBy(s => s), Seats.OrderBy(s => s));
        // SpotToIndex maps that empty seat to its view, which must be an AI.
        Assert.Equal(TrixPlayerView.Type.AI, TrixGameView.Instance.players[TrixGameView.Instance.SpotToIndex(Seats.IndexOf(""))].playerType);

        // In another's room the master ends the selection, not this client's timer
        ToLobby();
        // Here this client joined Dana's room and is not the master: Dana starts the selection,
        // and 21 seconds later this client has sent no EndSelectionRPC.
        Run("room Four players=Dana,Ali,Bob m=Partnership", "wait 1", "click Four/JoinRoom", "wait 2", "rpc Dana StartSelectionRPC", "wait 21");
        Assert.Empty(Sent("EndSelectionRPC"));
    }
}
