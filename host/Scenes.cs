// The scenes of the game as the engine would load them: for each scene name, the objects, their
// components, the references between them (the fields the scripts read) and the buttons wired to
// the public methods they call. Art is left blank. Tests build their scenes through here too.
using System;
using System.Collections.Generic;
using System.Linq;
using CalnoBex;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    /// <summary>
    /// One builder a scene.
    /// </summary>
    public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>
    {
        { "Bootstrap", Bootstrap },
        { "Menu", Menu },
        { "Single", Single },
        { "Hearts", Hearts },
        { "Lobby", Lobby },
        { "Multi", Multi },
    };

    /// <summary>Store products: id, store SKU, sold in single player, the backend currencies it grants.</summary>
    public static readonly string[][] Products =
    {
        new[] { "NoAds", "com.example.trix.noads", "true", "noAds" },
        new[] { "FullPackage", "com.example.trix.fullpackage", "true", "noAds", "lockedRooms" },
        new[] { "LockedRooms", "com.example.trix.lockedrooms", "false", "lockedRooms" },
    };

    public static readonly string[] AudioNames =
    {
        "Click", "DealCards", "PlayCard", "PlayerSkip", "OnPlayerTurn", "TimerEnds", "DoubledKing", "MessageReceived"
    };

    public static void Register()
    {
        Engine.SceneBuilder = Build;
    }

    public static void Build(string name)
    {
        Action builder;
        if (Builders.TryGetValue(name, out builder))
            builder();
        else
            Debug.LogWarning("The host has no scene named " + name);
    }

    // ---------------------------------------------------------------- Bootstrap

    static void Bootstrap()
    {
        Services();
        Root("Bootstrap").AddComponent<global::Bootstrap>();
    }

    /// <summary>
    /// The services the Bootstrap scene holds, kept across scene loads.
    /// </summary>
    public static void Services()
    {
        Service<GameConfigurations>();
        Service<BraincloudAuthenticator>();
        Service<BraincloudController>();
        Service<FacebookManager>();

        var audio = Service<AudioController>();
        audio.audioEntries = AudioNames.Select(n => new AudioController.AudioEntry { name = n }).ToList();

        var ads = Service<AdsController>();
        var unityAds = Add<UnityAdsProvider>(ads.transform, "UnityAds");
        unityAds.placements = new List<UnityAdsPlacement>
        {
            new UnityAdsPlacement { id = "SinglePlayerGameMiddle", placementId = "video" },
        };
        var chartboost = Add<ChartboostProvider>(ads.transform, "Chartboost");
        var audience = Add<AudienceNetworkProvider>(ads.transform, "AudienceNetwork");
        audience.iosPlacementIds = new List<AudienceNetworkProvider.NetworkPlacementIds>();
        audience.androidPlacementIds = new List<AudienceNetworkProvider.NetworkPlacementIds>();
        foreach (string id in new[] { "EnterLobby", "EnterMenuFromGame", "SinglePlayerGameMiddle", "MenuBanner", "GameBanner" })
        {
            audience.iosPlacementIds.Add(new AudienceNetworkProvider.NetworkPlacementIds { id = id, placementId = "ios_" + id });
            audience.androidPlacementIds.Add(new AudienceNetworkProvider.NetworkPlacementIds { id = id, placementId = "android_" + id });
        }
        ads.interstitialProviders = new List<ProviderBehaviour> { unityAds, chartboost, audience };
        ads.bannerProviders = new List<ProviderBehaviour> { audience };
        ads.interstitialIds = new List<string> { "EnterLobby", "EnterMenuFromGame", "SinglePlayerGameMiddle" };
        ads.bannerIds = new List<AdsController.Banner>
        {
            new AdsController.Banner { bannerId = "MenuBanner", sceneName = "Menu", placement = AdsController.Banner.Placement.Bottom },
            new AdsController.Banner { bannerId = "GameBanner", sceneName = "Lobby", placement = AdsController.Banner.Placement.Top },
        };

        Service<InterstitialsController>();
        Service<AnalyticsController>();

        var iap = Service<IAPDatabase>();
        iap.androidPublicKey = string.Empty;
        iap.iaps = Products.Select(p => new IAPDatabase.Entry
        {
            id = p[0],
            googleSKU = p[1],
            iosProductId = p[1],
            availableInSinglePlayer = p[2] == "true",
            braincloudCurrencies = p.Skip(3).ToArray(),
        }).ToList();
        foreach (var p in Products)
            BrainCloud.BrainCloudStore.SetProduct(p[1], p.Skip(3).ToArray());

        Service<EloController>();
        var chat = Service<ChatController>();
        chat.chatAppId = "trix-chat";
        chat.lobbyChannelName = "Lobby";
        chat.historyLength = 20;
        Service<InviteController>();
        Service<ConnectionObserver>();
        Service<ImageCache>();
        Service<FacebookImageRequester>();

        // The on-screen log of debug builds: hidden, as in a release build.
        var debug = Service<DebugTest>();
        debug.log = Text(debug.transform, "DebugLog");
        debug.log.gameObject.SetActive(false);
    }

    static T Service<T>() where T : Component
    {
        var go = Root(typeof(T).Name);
        Object.DontDestroyOnLoad(go);
        return go.AddComponent<T>();
    }

    // ---------------------------------------------------------------- shared helpers

    public static GameObject Root(string name)
    {
        return new GameObject(name);
    }

    public static GameObject Panel(Transform parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        if (!active)
            go.SetActive(false);
        return go;
    }

    public static T Add<T>(Transform parent, string name) where T : Component
    {
        return Panel(parent, name).AddComponent<T>();
    }

    public static Text Text(Transform parent, string name, string text = "")
    {
        var t = Add<Text>(parent, name);
        t.text = text;
        return t;
    }

    public static Image Image(Transform parent, string name)
    {
        var image = Add<Image>(parent, name);
        image.sprite = Blank();
        return image;
    }

    /// <summary>A button named after what it calls; a click runs the action.</summary>
    public static Button Button(Transform parent, string name, Action action)
    {
        var go = Panel(parent, name);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (action != null)
            button.onClick.AddListener(() => action());
        go.AddComponent<PlayAudioOnButtonClick>().audioName = "Click";
        return button;
    }

    public static Toggle Toggle(Transform parent, string name, ToggleGroup group, Action<bool> changed)
    {
        var go = Panel(parent, name);
        var toggle = go.AddComponent<Toggle>();
        toggle.group = group;
        if (changed != null)
            toggle.onValueChanged.AddListener(v => changed(v));
        go.AddComponent<PlayAudioOnButtonClick>().audioName = "Click";
        return toggle;
    }

    public static InputField Input(Transform parent, string name, Action<string> endEdit)
    {
        var go = Panel(parent, name);
        var field = go.AddComponent<InputField>();
        if (endEdit != null)
            field.onEndEdit.AddListener(s => endEdit(s));
        go.AddComponent<InputFieldArabicFixer>();
        return field;
    }

    public static Transform Spot(Transform parent, string name, float x, float y)
    {
        var t = Panel(parent, name).transform;
        t.localPosition = new Vector3(x, y, 0);
        return t;
    }

    public static Sprite Blank()
    {
        return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// A window of type T under parent, registered to manager (null: a popup of its own). Windows
    /// are built active (nested ones too) and stay active; a closed one is hidden (see CalnoBex).
    /// The manager opens its first window.
    /// </summary>
    public static T Window<T>(Transform parent, string name, WindowManager manager) where T : UguiWindow
    {
        var go = Panel(parent, name);
        var window = go.AddComponent<T>();
        if (manager != null)
            manager.windows.Add(window);
        Title(go.transform, name);
        return window;
    }

    /// <summary>
    /// A window's title: the term of that name in the term table when there is one (so it follows
    /// the language), else the name.
    /// </summary>
    public static Text Title(Transform window, string name)
    {
        string term;
        var title = Text(window, name + "Title", name);
        if (TitleTerms.TryGetValue(name, out term))
            title.gameObject.AddComponent<I2.Loc.Localize>().mTerm = term;
        return title;
    }

    static readonly Dictionary<string, string> TitleTerms = new Dictionary<string, string>
    {
        { "MainMenu", "TRIX" }, { "PlayMenu", "PLAY" }, { "Settings", "SETTINGS" }, { "Profile", "PROFILE" },
        { "NewAccount", "PROFILE" }, { "Store", "STORE" }, { "Language", "LANGUAGE" }, { "Sound", "SOUND" },
    };

    /// <summary>A popup with a message and a button that closes it.</summary>
    public static T Popup<T>(Transform parent, string name, string message) where T : UguiWindow
    {
        var window = Window<T>(parent, name, null);
        Text(window.transform, name + "Message", message);
        Button(window.transform, "Close", window.Close);
        return window;
    }

    /// <summary>The card prefab, with its 52-card decksheet of blank sprites.</summary>
    public static PlayableCardView CardPrefab()
    {
        var sheet = ScriptableObject.CreateInstance<PlayableCardDecksheet>();
        sheet.cardBack = Blank();
        sheet.decksheet = new List<Sprite>();
        for (int i = 0; i < 52; i++)
            sheet.decksheet.Add(Blank());

        var go = Engine.Prefab("Card");
        go.AddComponent<CanvasGroup>();
        var image = go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        var view = go.AddComponent<PlayableCardView>();
        view.decksheet = sheet;
        view.cardImage = image;
        view.button = button;
        view.activeColor = new Color(1, 1, 1, 1);
        view.inactiveColor = new Color(0.5f, 0.5f, 0.5f, 1);
        view.movementCurve = AnimationCurve.Linear(0, 0, 1, 1);
        view.doubleTapDelay = 1f;
        return view;
    }
}
