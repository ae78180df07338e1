// The online scenes: the Lobby (room list, quick play, room creation and the popups around it,
// leaderboards, the profile card, the lobby chat) and Multi (the Trix table played through the
// network handler, with early start, partner selection, the turn timer, Elo, invites and the room chat).
using System.Collections.Generic;
using CalnoBex;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // ---------------------------------------------------------------- Lobby

    static void Lobby()
    {
        // Every object of the lobby scene hangs under this root, and the scene adds no other
        // roots; the services built in Services outlive the scene, while these objects do not.
        var canvas = Root("LobbyCanvas").transform;
        // The Lobby component exists before any button so that each Button call below can bind a
        // click straight to one of its methods.
        var lobby = Add<global::Lobby>(canvas, "Lobby");
        lobby.gameVersion = "1.0";

        var panel = Panel(canvas, "LobbyPanel");
        lobby.lobbyPanel = panel;
        var p = panel.transform;
        lobby.quickplayButton = Button(p, "Quickplay", lobby.Quickplay);
        // Quickplay is built non-interactable, and nothing in this builder turns it back on.
        lobby.quickplayButton.interactable = false;
        // The returned Button is not kept. Only its click reaches lobby.CreateRoom, which is a
        // different method from the Scenes.CreateRoom popup builder called further down.
        Button(p, "CreateRoom", lobby.CreateRoom);
        // The previous room's marker: no method of the game joins it, so it only shows.
        lobby.previousGameButton = Panel(p, "PreviousGame");
        // The field holds the button's GameObject rather than the Button component, so activating
        // or deactivating it shows or hides the whole button.
        lobby.profileButton = Button(p, "OpenProfile", lobby.OpenProfile).gameObject;
        Button(p, "OpenLeaderboard", lobby.OpenLeaderboard);
        Button(p, "Disconnect", lobby.Disconnect);
        lobby.adsSpacer = Panel(p, "AdsSpacer");
        RoomList(p);

        // Each popup below is a Window built with a null manager, so each stands alone under this
        // shared Popups parent. Each also gets a title text from Window before its own message and
        // buttons are added.
        var popups = Panel(canvas, "Popups").transform;
        CreateRoom(popups);
        var password = Window<EnterPasswordPopup>(popups, "EnterPassword", null);
        password.enterPasswordObject = Text(password.transform, "EnterPasswordMessage", "This room has a password").gameObject;
        password.wrongPasswordObject = Text(password.transform, "WrongPassword", "Wrong password").gameObject;
        // No end-edit callback is attached; only the field reference is handed to the popup.
        password.roomPasswordText = Input(password.transform, "Password", null);
        Button(password.transform, "Join", password.Join);
        Button(password.transform, "Close", password.Close);
        var rejoin = Window<RejoinRoomPopup>(popups, "RejoinRoom", null);
        rejoin.insideText = Text(rejoin.transform, "RejoinMessage");
        Button(rejoin.transform, "Join", rejoin.Join);
        Button(rejoin.transform, "Close", rejoin.Close);
        // Popup adds the message text and a Close button bound to the window's own Close. The
        // returned window is not kept.
        Popup<NotEnoughRankPopup>(popups, "NotEnoughRank", "Your rank is too low for this room");
        Popup<NoProfilePopup>(popups, "NoProfile", "This player has no profile");
        // The same builder makes the invite popup of the Multi scene.
        GameInvite(popups);
        var like = Window<FacebookLikePopup>(popups, "FacebookLike", null);
        Text(like.transform, "FacebookLikeMessage", "Like our page?");
        Button(like.transform, "Yes", like.Yes);
        Button(like.transform, "Close", like.Close);
        Store(popups, null);

        // The leaderboard and the profile card sit directly on the canvas, outside the Popups
        // parent.
        Leaderboard(canvas);
        ProfileCard(canvas);
        // "Lobby" matches the lobbyChannelName that the ChatController service is given in
        // Services. Multi passes an empty channel instead.
        Chat(canvas, "Lobby");
    }

    /// <summary>
    /// The room list: the player count, the ranked/regular filter and one row a room.
    /// </summary>
    static void RoomList(Transform parent)
    {
        var list = Add<LobbyRoomList>(parent, "RoomList");
        var t = list.transform;
        // The ranked header and its two toggles are built whether or not this flag is set.
        list.hasRankedPlay = true;
        list.playerCount = Text(t, "PlayerCount");
        list.rankedHeader = Panel(t, "RoomType");
        // Both room-type toggles share this group, so turning one on turns the other off.
        var group = list.rankedHeader.AddComponent<ToggleGroup>();
        list.rankedToggle = Toggle(list.rankedHeader.transform, "RankedRooms", group, null);
        list.regularToggle = Toggle(list.rankedHeader.transform, "RegularRooms", group, null);
        // Regular rooms are selected at start, and ranked is left off.
        list.regularToggle.isOn = true;
        list.entryParent = Panel(t, "Rooms").transform;

        // One row template is built here and stored in list.prefab; every row field is filled in
        // before it is handed over.
        var go = Engine.Prefab("Room");
        go.AddComponent<ScreenRow>();
        var entry = go.AddComponent<LobbyRoomListEntry>();
        entry.background = Image(go.transform, "Background");
        entry.nameText = Text(go.transform, "RoomName");
        entry.statusText = Text(go.transform, "Status");
        entry.speedText = Text(go.transform, "Speed");
        entry.gameTypeText = Text(go.transform, "Mode");
        entry.rankText = Text(go.transform, "Rank");
        entry.playerCountText = Text(go.transform, "Players");
        entry.lockedRoomImage = Image(go.transform, "Locked");
        // The helper gets a null action, so it attaches no listener; it still adds the Image and
        // the click sound.
        entry.joinButton = Button(go.transform, "JoinRoom", null);
        // The listener is bound to this entry's own JoinRoom.
        entry.joinButton.onClick.AddListener(entry.JoinRoom);
        list.prefab = entry;
    }

    static void CreateRoom(Transform popups)
    {
        var create = Window<CreateRoomPopup>(popups, "CreateRoom", null);
        var t = create.transform;
        // Both lambdas drop the edited string, because SetRoomName and SetPassword take no
        // argument.
        create.roomNameText = Input(t, "RoomName", s => create.SetRoomName());
        create.roomPasswordText = Input(t, "RoomPassword", s => create.SetPassword());
        create.buyLockedRoomIapButton = Button(t, "OpenIapWindow", create.OpenIapWindow).gameObject;
        // Fast and Slow share this group, so exactly one can be on once Slow is switched on below.
        create.gameSpeedToggle = Panel(t, "Speed").AddComponent<ToggleGroup>();
        Toggle(create.gameSpeedToggle.transform, "Fast", create.gameSpeedToggle, null);
        // isOn is set only after both toggles are in the group, so Slow starts as the chosen
        // speed.
        Toggle(create.gameSpeedToggle.transform, "Slow", create.gameSpeedToggle, null).isOn = true;
        create.gameTypeToggle = Panel(t, "Mode").AddComponent<ToggleGroup>();
        // Solo starts as the chosen mode, and Partnership is left off.
        Toggle(create.gameTypeToggle.transform, "Solo", create.gameTypeToggle, null).isOn = true;
        Toggle(create.gameTypeToggle.transform, "Partnership", create.gameTypeToggle, null);
        // This toggle has no group, so it turns on and off by itself, apart from the speed and
        // mode choices.
        create.rankedGameToggle = Toggle(t, "Ranked", null, null);
        Button(t, "Create", create.Create);
        Button(t, "Close", create.Close);
    }

    static void GameInvite(Transform popups)
    {
        var invite = Window<GameInvitePopup>(popups, "GameInvite", null);
        invite.popupText = Text(invite.transform, "InviteMessage");
        // Unlike the other popups, this one keeps all three of its buttons as fields.
        invite.yesButton = Button(invite.transform, "Join", invite.Join);
        invite.noButton = Button(invite.transform, "Reject", invite.Reject);
        invite.closeButton = Button(invite.transform, "Close", invite.Close);
    }

    /// <summary>
    /// Leaderboards: world, country and friends tabs, paging, one row an entry.
    /// </summary>
    static void Leaderboard(Transform parent)
    {
        var go = Panel(parent, "Leaderboard");
        var board = go.AddComponent<LeaderboardView>();
        // SlidePanel adds a ShownByTrigger with its own Animator on this panel; its "Open" trigger
        // is read back into the board. The close trigger is given separately as a literal.
        board.openTrigger = SlidePanel(go, "Open").openTrigger;
        board.closeTrigger = "Close";
        var t = go.transform;
        // "Leaderboard" is not a key of TitleTerms, so the title shows the plain name with no
        // Localize component.
        Title(t, "Leaderboard");
        board.worldLeaderboardButton = Button(t, "ShowWorldLeaderboard", board.ShowWorldLeaderboard);
        board.countryLeaderboardButton = Button(t, "ShowCountryLeaderboard", board.ShowCountryLeaderboard);
        board.friendsLeaderboardButton = Button(t, "ShowFriendsLeaderboard", board.ShowFriendsLeaderboard);
        // Loading and content are separate CanvasGroups, each with its own child objects.
        board.loadingObject = Add<CanvasGroup>(t, "Loading");
        Text(board.loadingObject.transform, "LoadingText", "Loading...");
        board.leaderboardContent = Add<CanvasGroup>(t, "Content");
        board.layoutGroup = Panel(board.leaderboardContent.transform, "Entries").transform;
        Button(t, "SkipLeft", board.SkipLeft);
        Button(t, "MoveLeft", board.MoveLeft);
        Button(t, "MoveRight", board.MoveRight);
        Button(t, "SkipRight", board.SkipRight);
        Button(t, "Hide", board.Hide);

        // This is the row template of the leaderboard, set up the same way as the room-list row.
        var row = Engine.Prefab("Entry");
        row.AddComponent<ScreenRow>();
        var entry = row.AddComponent<LeaderboardViewEntry>();
        entry.animator = row.AddComponent<Animator>();
        // The parameter only names the "IsSelf" bool on the row's animator.
        entry.isSelfParameter = new BitStrap.BoolAnimationParameter { name = "IsSelf" };
        entry.positionText = Text(row.transform, "Position");
        entry.nameText = Text(row.transform, "PlayerName");
        entry.scoreText = Text(row.transform, "Score");
        entry.pictureMask = Panel(row.transform, "PictureMask");
        entry.picture = Add<RawImage>(entry.pictureMask.transform, "Picture");
        // A 1×1 texture stands in for a missing picture, since art is left blank.
        entry.defaultPlayerImage = new Texture2D(1, 1);
        board.viewEntryPrefab = entry;
    }

    /// <summary>A room player's profile card: name, country, Elo, rankings, friend button.</summary>
    static void ProfileCard(Transform parent)
    {
        var go = Panel(parent, "PlayerProfile");
        var card = go.AddComponent<PlayerProfileWindow>();
        // The slide is set up as on the leaderboard, with an "Open" trigger and a literal "Close".
        card.openTrigger = SlidePanel(go, "Open").openTrigger;
        card.closeTrigger = "Close";
        var t = go.transform;
        card.defaultFlagSprite = Blank();
        card.defaultUserPicture = new Texture2D(1, 1);
        card.profilePicture = Add<RawImage>(t, "ProfilePicture");
        card.nameText = Text(t, "ProfileName");
        card.countryText = Text(t, "Country");
        card.countryFlag = Image(t, "Flag");
        card.eloText = Text(t, "Elo");
        card.worldRankingText = Text(t, "WorldRanking");
        card.countryRankingText = Text(t, "CountryRanking");
        // A click on the friend button goes to card.OnClick. Its label text is a child of the
        // button.
        card.addFriendButton = Button(t, "AddFriend", card.OnClick);
        card.addFriendButtonText = Text(card.addFriendButton.transform, "AddFriendText");
        Button(t, "Hide", card.Hide);
    }

    /// <summary>
    /// The chat of a channel (empty: the current room's): a handle that slides the panel in and
    /// out; the panel holds the messages, one row a sender's run of messages, and the input.
    /// </summary>
    static void Chat(Transform parent, string channel)
    {
        var go = Panel(parent, "Chat");
        var chat = go.AddComponent<ChatGUI>();
        // "Lobby" joins the lobby channel, and an empty string means the current room's chat.
        chat.roomToConnect = channel;
        chat.inScreenAmount = 0.1f;
        chat.delayBetweenMessages = 1f;
        // There are three possible sender-title colours in RGBA: orange, blue and green.
        chat.possibleTitleColors = new List<Color> { new Color(1, 0.5f, 0, 1), new Color(0, 0.6f, 1, 1), new Color(0.4f, 0.8f, 0.2f, 1) };
        // The handle is a child of the chat root, not of ChatPanel.
        Button(go.transform, "OnHandleClick", chat.OnHandleClick);
        var panel = Panel(go.transform, "ChatPanel");
        // The Animator passed here is added to the chat root, so SlidePanel's ?? keeps it and adds
        // none to ChatPanel. The root's animator drives the panel.
        SlidePanel(panel, "SlideIn", go.AddComponent<Animator>());
        chat.scroll = panel.AddComponent<ScrollRect>();
        chat.messageGroup = Add<HorizontalLayoutGroup>(panel.transform, "Messages");
        chat.chatInput = Input(panel.transform, "ChatInput", null);
        Button(panel.transform, "SendChatMessage", chat.SendChatMessage);
        // The close button lives inside the panel. Only its GameObject is stored.
        chat.clickToCloseCollider = Button(panel.transform, "CloseChat", chat.Close).gameObject;
        chat.topSpacer = Panel(go.transform, "TopSpacer");
        chat.bottomSpacer = Panel(go.transform, "BottomSpacer");

        // This is the message row template; it holds just a sender text and a message text.
        var row = Engine.Prefab("Message");
        row.AddComponent<ScreenRow>();
        var entry = row.AddComponent<ChatEntry>();
        entry.sender = Text(row.transform, "Sender");
        entry.message = Text(row.transform, "Text");
        chat.chatEntryPrefab = entry;
    }

    /// <summary>A panel an animator slides in and out; on screen while the last trigger is open.</summary>
    static ShownByTrigger SlidePanel(GameObject go, string open, Animator animator = null)
    {
        var slide = go.AddComponent<ShownByTrigger>();
        // With no animator given, for example from Leaderboard or ProfileCard, one is added to the
        // same object. Chat passes its root's Animator instead.
        slide.animator = animator ?? go.AddComponent<Animator>();
        slide.openTrigger = open;
        // The component is returned so that callers can read openTrigger back, as Leaderboard and
        // ProfileCard do.
        return slide;
    }

    // ---------------------------------------------------------------- Multi

    /// <summary>
    /// The Trix table with the network handler: its view carries the RPCs of the handler, the seats,
    /// early start, the turn timer and partner selection; the seats other than the local one are
    /// remote until the master hands them to the computer.
    /// </summary>
    static void Multi()
    {
        var root = Root("MultiCanvas").transform;
        // The local seat is seat 0, and seats 1 to 3 start as Remote.
        var table = Table<TrixNetworker>(root, new[]
        {
            TrixPlayerView.Type.Local, TrixPlayerView.Type.Remote, TrixPlayerView.Type.Remote, TrixPlayerView.Type.Remote
        });
        // Table put the handler, the game view and the simulation engine together on its "Game"
        // object; the networked components below join them there.
        var game = table.eventHandler.gameObject;
        // A single PhotonView is shared by the handler and every networked component added below.
        var view = game.AddComponent<PhotonView>();
        ((TrixNetworker)table.eventHandler).photonView = view;
        game.AddComponent<NetworkedPlayerController>().photonView = view;
        var early = game.AddComponent<EarlyStart>();
        early.photonView = view;
        game.AddComponent<PlayTimer>().photonView = view;
        var partners = game.AddComponent<PartnerSelectionController>();
        partners.photonView = view;
        // Only early start and partner selection are observed, so only they take part in the
        // view's serialization; the timer and the player controller share the view without being
        // listed.
        view.ObservedComponents = new List<Component> { early, partners };

        var start = Add<StartGameUI>(root, "StartGame");
        // The start text is linked to this localization key.
        start.startGameLocalizationKey = "START_GAME_PLAYERS";
        start.startGameText = Text(start.transform, "StartGamePlayers");
        // The field holds the button's GameObject, not the Button.
        start.startButton = Button(start.transform, "StartGame", start.StartGame).gameObject;
        PartnerSelection(root);
        EloWindow(root);
        InviteWindow(root);

        var popups = Panel(root, "Popups").transform;
        var ask = Window<StartGamePopup>(popups, "EarlyStart", null);
        Text(ask.transform, "EarlyStartMessage", "Start the game now?");
        Button(ask.transform, "Yes", ask.Yes);
        Button(ask.transform, "No", ask.No);
        // Popup returns the window, so showTime can be set on the same line.
        Popup<StartGameFailedPopup>(popups, "EarlyStartFailed", "The game could not start early").showTime = 3;
        var leave = Window<LeaveGamePopup>(popups, "LeaveGame", null);
        Text(leave.transform, "LeaveGameMessage", "Leaving a ranked game costs Elo. Leave?");
        Button(leave.transform, "Yes", leave.Yes);
        Button(leave.transform, "No", leave.No);
        // This is the same invite popup the Lobby builds.
        GameInvite(popups);

        ProfileCard(root);
        // The empty channel gives the room's chat rather than the lobby's.
        Chat(root, string.Empty);
    }

    /// <summary>
    /// Partner selection: the three other players to ask, the time left, and the question asked of
    /// this player (accept or refuse) or the wait for an answer.
    /// </summary>
    static void PartnerSelection(Transform root)
    {
        var view = Add<PartnerSelectionView>(root, "PartnerSelection");
        view.wantsToPartnerLocalizationKey = "WANTS_TO_PARTNER";
        view.waitingAnswerKey = "WAITING_ANSWER";
        // The main popup holds the message, the time left and the Players layout. The question
        // popup is a separate sibling.
        view.mainPopup = Panel(view.transform, "ChoosePartner");
        Text(view.mainPopup.transform, "ChoosePartnerMessage", "Choose your partner");
        view.timeLeftText = Text(view.mainPopup.transform, "TimeLeft");
        view.layoutGroup = Add<HorizontalLayoutGroup>(view.mainPopup.transform, "Players");
        // A Header child is created in the Players layout before any row.
        Panel(view.layoutGroup.transform, "Header");
        view.askPopup = Panel(view.transform, "PartnerQuestion");
        view.askPopupTitle = Text(view.askPopup.transform, "PartnerQuestionText");
        // Accept is at index 0 and Refuse at index 1 of the list.
        view.buttons = new List<Button>
        {
            Button(view.askPopup.transform, "AcceptInvite", view.AcceptInvite),
            Button(view.askPopup.transform, "RefuseInvite", view.RefuseInvite),
        };

        // This is the partner row template; its Ask button is wired to the entry like the
        // room-list join button.
        var row = Engine.Prefab("Partner");
        row.AddComponent<ScreenRow>();
        row.AddComponent<CanvasGroup>();
        var entry = row.AddComponent<PartnerSelectionViewEntry>();
        entry.nameText = Text(row.transform, "PartnerName");
        // The helper gets a null action, so the only click listener is the entry's Ask.
        Button(row.transform, "Ask", null).onClick.AddListener(entry.Ask);
        view.entryPrefab = entry;
    }

    /// <summary>The Elo changes of a ranked game; OK leaves the room.</summary>
    static void EloWindow(Transform root)
    {
        var window = Add<EloChangeWindow>(root, "EloChange");
        window.panel = Panel(window.transform, "EloChangePanel");
        // "EloChange" is not in TitleTerms, so the title stays the literal name.
        Title(window.panel.transform, "EloChange");
        window.changesText = Text(window.panel.transform, "EloChanges");
        // OK is bound to the window's Close.
        Button(window.panel.transform, "OK", window.Close);
    }

    /// <summary>The online friends to invite, one button a friend showing the invite state.</summary>
    static void InviteWindow(Transform root)
    {
        var window = Add<InvitePlayerWindow>(root, "InvitePlayer");
        window.panel = Panel(window.transform, "InvitePlayerPanel");
        Title(window.panel.transform, "InviteFriends");
        window.entryParent = Panel(window.panel.transform, "Friends").transform;
        Button(window.panel.transform, "Close", window.Close);

        // The invite row carries only a Text and a Button on one object, with no entry script. It
        // is built without the Button helper, so it has no Image and no click sound.
        var entry = Engine.Prefab("Invite");
        entry.AddComponent<Text>();
        entry.AddComponent<Button>();
        window.entryPrefab = entry;
    }
}
