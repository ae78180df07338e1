// The console start: does the engine's part for a run. It builds the first scene, then reads
// commands (from a script file, else standard input), one a line, and prints what they show.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string script = null;
        string scene = "Bootstrap";
        string data = ".trixdata";

        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--scene" && i + 1 < args.Length)
                scene = args[++i];
            else if (args[i] == "--data" && i + 1 < args.Length)
                data = args[++i];
            else if (args[i] == "--country" && i + 1 < args.Length)
                BrainCloud.BrainCloudStore.CountryCode = args[++i];
            else if (args[i] == "--help" || args[i] == "-h")
            {
                Console.WriteLine("usage: Host [script] [--scene NAME] [--data DIR] [--country CODE (the device's country)]");
                Commands.Handlers["help"](string.Empty, Console.Out);
                return 0;
            }
            else
                script = args[i];
        }

        if (script != null && !File.Exists(script))
        {
            Console.Error.WriteLine("No such script: " + script);
            return 1;
        }

        Start(scene, data);

        using (TextReader input = script != null ? File.OpenText(script) : Console.In)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                Commands.Run(line, Console.Out);
            }
        }
        return 0;
    }

    /// <summary>
    /// Points the saved player data at DIR (PlayerPrefs and the backend's store), registers the
    /// scene builders and loads the first scene. Another first scene than Bootstrap gets the kept
    /// services first and loads once they have signed in, as if Bootstrap had run. A null DIR
    /// keeps everything in memory (tests).
    /// </summary>
    public static void Start(string scene, string data)
    {
        if (data != null)
            Directory.CreateDirectory(data);
        UnityEngine.PlayerPrefs.FilePath = data == null ? null : Path.Combine(data, "prefs.json");
        BrainCloudWrapper.StorePath = data == null ? null : Path.Combine(data, "backend.json");

        Commands.ResetOnline();
        Scenes.Register();
        if (scene == "Bootstrap")
        {
            UnityEngine.Engine.LoadScene(scene);
            return;
        }

        UnityEngine.Engine.Build(Scenes.Services);
        bool loaded = false;
        BraincloudAuthenticator.Instance.onLoginComplete.Register(() =>
        {
            if (!loaded)
            {
                loaded = true;
                UnityEngine.Engine.LoadScene(scene);
            }
        });
    }
}
