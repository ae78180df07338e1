// Shared test helpers: start the program as the host does (in memory, or on a data folder for a
// second run), with every static of the engine, the stand-ins and the game reset; run command lines
// through the host's command runner; run frames until a condition holds; keep the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

/// <summary>The engine and the services are static: every test class joins this collection.</summary>
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}

public static class TestHost
{
    /// <summary>What the commands printed since the last Start.</summary>
    public static readonly StringBuilder Output = new StringBuilder();

    /// <summary>Every log message (Debug.Log and the stand-ins' reports) since the last Start.</summary>
    public static readonly List<string> Log = new List<string>();

    /// <summary>Errors and exceptions logged, and commands that threw, since the last Start.</summary>
    public static readonly List<string> Errors = new List<string>();

    /// <summary>
    /// Forgets every object, PlayerPrefs, the backend, the networking and chat simulations, the
    /// purchase/ads/Facebook test switches and the game's own statics; English; seeded random.
    /// </summary>
    public static void Reset(int seed = 1)
    {
        BrainCloudWrapper.StorePath = null;
        UnityEngine.Engine.Reset();
        PhotonSim.Reset();
        ChatSim.Reset();
        BrainCloud.BrainCloudStore.Reset();
        UnityEngine.Purchasing.StandardPurchasingModule.TestPurchasesPay = false;
        UnityEngine.Advertisements.Advertisement.TestReady = false;
        ChartboostSDK.Chartboost.TestHasInterstitial = false;
        AudienceNetwork.InterstitialAd.TestFill = false;
        AudienceNetwork.AdView.TestFill = false;
        Facebook.Unity.FB.SetTestUser(null, null, null);
        UnityEngine.Application.internetReachability = UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork;
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
        UnityEngine.Random.InitState(seed);

        PlayerProfile.ActiveProfile = null;
        PlayableCardView.playerPointOfView = null;
        AudioController.onAudioStateChanged = new BitStrap.SafeAction<bool>();
        StoreWindow.onPurchaseComplete = new BitStrap.SafeAction<IAPDatabase.Entry, bool>();

        Output.Clear();
        Log.Clear();
        Errors.Clear();
        UnityEngine.Application.logMessageReceived += (message, stack, type) =>
        {
            Log.Add(message);
            if (type == UnityEngine.LogType.Error || type == UnityEngine.LogType.Exception)
                Errors.Add(message);
        };
    }

    /// <summary>
    /// Resets, then starts the program at scene (Bootstrap signs in first; another scene loads
    /// once signed in). A data folder keeps PlayerPrefs and the backend for a second run.
    /// </summary>
    public static void Start(string scene = "Bootstrap", string data = null, int seed = 1)
    {
        Reset(seed);
        Program.Start(scene, data);
    }

    /// <summary>Runs the lines as typed commands; returns what they printed.</summary>
    public static string Run(params string[] lines)
    {
        var writer = new StringWriter();
        foreach (string line in lines)
            Commands.Run(line, writer);
        Output.Append(writer);
        foreach (string line in writer.ToString().Split('\n'))
        {
            if (line.StartsWith("error: "))
                Errors.Add(line.Trim());
        }
        return writer.ToString();
    }

    /// <summary>Runs frames of 0.1 s until the condition holds or the simulated time is up.</summary>
    public static bool RunUntil(Func<bool> condition, float seconds = 30)
    {
        for (float t = 0; t < seconds; t += 0.1f)
        {
            if (condition())
                return true;
            UnityEngine.Engine.Step(0.1f);
        }
        return condition();
    }

    public static string Screen()
    {
        return Run("screen");
    }

    /// <summary>From Bootstrap: signs in, names the new guest and opens the play menu.</summary>
    public static void NewGuest(string name = "Sami")
    {
        Run("wait 2", "click Play", "click PlayAsGuest", "type GuestName " + name, "click Go", "wait 1");
    }

    /// <summary>True when a log message contains text.</summary>
    public static bool Logged(string text)
    {
        return Log.Exists(m => m != null && m.Contains(text));
    }

    /// <summary>A fresh empty folder for a program's saved data.</summary>
    public static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "trix-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }
}
