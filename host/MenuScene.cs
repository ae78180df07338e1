// The Menu scene: the window manager with the main, play, settings, profile, new account and store
// windows, and the popups opened from them.
using System.Collections.Generic;
using CalnoBex;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Menu()
    {
        // Everything the menu needs hangs under one canvas root: the windows under a WindowManager
        // on the "Windows" panel, and the popups on a sibling "Popups" panel.
        var canvas = Root("MenuCanvas").transform;
        var manager = Panel(canvas, "Windows").AddComponent<WindowManager>();
        var windows = manager.transform;

        var main = Window<MainMenuWindow>(windows, "MainMenu", manager);
        Button(main.transform, "Play", main.Play);
        Button(main.transform, "Settings", main.Settings);
        // The Shop button's GameObject is kept on the main window as iapButton, so that window can
        // reach the button itself and not just its click handler.
        main.iapButton = Button(main.transform, "Shop", main.Shop).gameObject;
        Button(main.transform, "Rate", main.Rate);
        Button(main.transform, "Help", main.Help);
        Button(main.transform, "Credits", main.Credits);

        // Main, play and the windows made by the four helpers below are all created with the same
        // manager, under the same "Windows" transform.
        var play = Window<PlayMenuWindow>(windows, "PlayMenu", manager);
        Button(play.transform, "SinglePlayer", play.SinglePlayer);
        Button(play.transform, "Multiplayer", play.Multiplayer);
        Button(play.transform, "Back", play.Back);

        Settings(windows, manager);
        Profile(windows, manager);
        NewAccount(windows, manager);
        Store(windows, manager);

        // Popups, outside the manager: they open over the current window.
        var popups = Panel(canvas, "Popups").transform;
        // A null manager leaves these popups unregistered with any WindowManager.
        var saved = Window<SavedGamePopup>(popups, "SavedGame", null);
        Text(saved.transform, "SavedGameMessage", "Continue your saved game?");
        Button(saved.transform, "ContinuePreviousGame", saved.ContinuePreviousGame);
        Button(saved.transform, "StartNewGame", saved.StartNewGame);
        Button(saved.transform, "Close", saved.Close);
        Popup<NoInternetPopup>(popups, "NoInternet", "No internet connection");
        Popup<LogoutPopup>(popups, "Logout", "You are logged out");
        Popup<RestoredAccountPopup>(popups, "RestoredAccount", "Your account was restored");
    }

    static void Settings(Transform windows, WindowManager manager)
    {
        var settings = Window<SettingsMenuWindow>(windows, "Settings", manager);
        var t = settings.transform;

        // Each Sound and Language panel's ToggleGroup is stored on the settings window and also
        // passed to every toggle in it, so in Unity's group rule turning one on turns its
        // neighbours off; both toggles of a group call the same change handler.
        settings.languageToggle = Panel(t, "Language").AddComponent<ToggleGroup>();
        Title(settings.languageToggle.transform, "Language");
        settings.englishToggle = Toggle(settings.languageToggle.transform, "English", settings.languageToggle, settings.OnLanguageChange);
        settings.arabicToggle = Toggle(settings.languageToggle.transform, "Arabic", settings.languageToggle, settings.OnLanguageChange);

        settings.soundToggle = Panel(t, "Sound").AddComponent<ToggleGroup>();
        Title(settings.soundToggle.transform, "Sound");
        settings.audioOnToggle = Toggle(settings.soundToggle.transform, "On", settings.soundToggle, settings.OnSoundChange);
        settings.audioOffToggle = Toggle(settings.soundToggle.transform, "Off", settings.soundToggle, settings.OnSoundChange);

        // Unlike Language and Sound, the AI level group gets no title text.
        settings.aiLevelToggle = Panel(t, "AiLevel").AddComponent<ToggleGroup>();
        settings.easyAiToggle = Toggle(settings.aiLevelToggle.transform, "Easy", settings.aiLevelToggle, settings.OnAiLevelChange);
        settings.mediumAiToggle = Toggle(settings.aiLevelToggle.transform, "Medium", settings.aiLevelToggle, settings.OnAiLevelChange);
        settings.hardAiToggle = Toggle(settings.aiLevelToggle.transform, "Hard", settings.aiLevelToggle, settings.OnAiLevelChange);

        Button(t, "Profile", settings.Profile);
        Button(t, "Shop", settings.Shop);
        Button(t, "OpenPrivacyPolicy", settings.OpenPrivacyPolicy);
        Button(t, "Back", settings.Back);
    }

    static void Profile(Transform windows, WindowManager manager)
    {
        var profile = Window<ProfileMenuWindow>(windows, "Profile", manager);
        var t = profile.transform;
        // The input's callback drops the typed string and calls SetName with no argument.
        profile.nameInput = Input(t, "ProfileName", s => profile.SetName());
        var facebook = Button(t, "FacebookClick", profile.FacebookClick);
        // facebookLoginImage is the Image on the same object as the Facebook button, not a
        // separate child.
        profile.facebookLoginImage = facebook.GetComponent<Image>();
        Button(t, "Go", profile.Go);
        Button(t, "Back", profile.Back);
    }

    /// <summary>
    /// The first-play window: its own manager holds the choice (0), guest name (1) and Facebook
    /// name (2) pages.
    /// </summary>
    static void NewAccount(Transform windows, WindowManager manager)
    {
        // Because account.internalManager is a second WindowManager, the three pages switch among
        // themselves inside the NewAccount window while the outer manager still sees a single
        // window.
        var account = Window<NewAccountWindow>(windows, "NewAccount", manager);
        var t = account.transform;
        account.internalManager = Panel(t, "Pages").AddComponent<WindowManager>();
        var pages = account.internalManager.transform;

        // The three pages are made in the order Choice, Guest, FacebookName, matching the indices
        // the summary gives them; every page's Back and Go call the same account methods.
        var choice = Window<UguiWindow>(pages, "Choice", account.internalManager);
        Button(choice.transform, "PlayAsGuest", account.PlayAsGuest);
        Button(choice.transform, "FacebookClick", account.FacebookClick);
        Button(choice.transform, "Back", account.Back);

        var guest = Window<UguiWindow>(pages, "Guest", account.internalManager);
        account.guestNameInput = Input(guest.transform, "GuestName", s => account.SetName());
        Button(guest.transform, "Go", account.Go);
        Button(guest.transform, "Back", account.Back);

        var facebook = Window<UguiWindow>(pages, "FacebookName", account.internalManager);
        account.facebookNameInput = Input(facebook.transform, "FacebookNameInput", s => account.SetName());
        Button(facebook.transform, "UseFacebookName", account.UseFacebookName);
        Button(facebook.transform, "Go", account.Go);
        Button(facebook.transform, "Back", account.Back);
    }

    /// <summary>The store; without a manager (the Lobby's) it is a popup of its own.</summary>
    static void Store(Transform windows, WindowManager manager)
    {
        // StoreWindow reads its entries in Awake, so they are made first.
        var go = Panel(windows, "Store");
        Title(go.transform, "Store");
        var entries = new List<ShopEntry>();
        // Each product row's first element is its product id. For an id X this makes a panel X
        // holding a text XPrice that first reads X and is localized by term X, plus buttons BuyX
        // and RestoreX, so each entry's buttons have names of their own.
        foreach (var p in Products)
        {
            string id = p[0];
            var entryGo = Panel(go.transform, id);
            var price = Text(entryGo.transform, id + "Price", id);
            price.gameObject.AddComponent<Localize>().mTerm = id;
            var entry = entryGo.AddComponent<ShopEntry>();
            entry.productId = id;
            // Every entry is given the same bought term.
            entry.boughtLocalizationTerm = "BOUGHT";
            entry.priceText = price;
            Button(entryGo.transform, "Buy" + id, entry.Buy);
            entry.restorePurchaseButton = Button(entryGo.transform, "Restore" + id, entry.Restore).gameObject;
            entries.Add(entry);
        }
        // The StoreWindow component is added only after all entry panels exist, and the list is
        // then handed to it.
        var store = go.AddComponent<StoreWindow>();
        store.entries = entries;
        // The store is made with Panel and AddComponent rather than Window, so it is added to the
        // manager's window list here by hand.
        if (manager != null)
            manager.windows.Add(store);
        // This button comes after the store component because its handler is a store method; it
        // ends up as the last child, below the entries.
        Button(go.transform, "ReturnToMenu", store.ReturnToMenu);
    }
}
