// The player's input as typed lines: each command acts as a tap or a wait would, or prints what is
// on screen. Tests drive the game through Commands.Run as the program does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marks a row of a table on screen (a scoreboard line): its texts print on one line.
/// </summary>
public class ScreenRow : MonoBehaviour
{
}

/// <summary>
/// Marks a panel an animator slides in and out (scoreboard, leaderboard, profile card, chat): it is
/// on screen only while the animator's last trigger is the opening one.
/// </summary>
public class ShownByTrigger : MonoBehaviour
{
    public Animator animator;
    public string openTrigger;
}

public static partial class Commands
{
    /// <summary>
    /// Command word to handler (the rest of the line, the output). The online ones (what other
    /// players and services do) are in OnlineCommands.cs, with their help lines.
    /// </summary>
    public static readonly Dictionary<string, Action<string, TextWriter>> Handlers = new Dictionary<string, Action<string, TextWriter>>
    {
        { "click", Click },
        { "toggle", ToggleOn },
        { "type", Type },
        { "tap", Tap },
        { "wait", Wait },
        { "screen", Screen },
        { "facebook", Facebook },
        { "player", Player },
        { "join", Join },
        { "leave", Leave },
        { "rpc", Rpc },
        { "room", Room },
        { "chat", Chat },
        { "pm", Pm },
        { "status", Status },
        { "sent", Sent },
        { "help", ShowHelp },
    };

    /// <summary>Runs one command line; "#" lines and blank lines are skipped.</summary>
    public static void Run(string line, TextWriter output)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
            return;

        output.WriteLine("> " + line);
        int space = line.IndexOf(' ');
        string verb = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();

        Action<string, TextWriter> handler;
        if (!Handlers.TryGetValue(verb.ToLowerInvariant(), out handler))
        {
            output.WriteLine("unknown command: " + verb + " (commands: " + string.Join(", ", Handlers.Keys) + ")");
            return;
        }
        try
        {
            handler(rest, output);
        }
        catch (Exception e)
        {
            output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
        }
        output.Flush();
    }

    // ---------------------------------------------------------------- finding things on screen

    /// <summary>Live root objects, in the order they were made.</summary>
    public static List<GameObject> Roots()
    {
        return Engine.AllComponents<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToList();
    }

    /// <summary>
    /// Active objects under the active roots, parents first, in hierarchy order; what is under a
    /// closed window or a panel slid out is off screen (Hidden).
    /// </summary>
    public static IEnumerable<GameObject> ActiveObjects()
    {
        foreach (var root in Roots())
        {
            foreach (var go in Active(root.transform))
                yield return go;
        }
    }

    static IEnumerable<GameObject> Active(Transform t)
    {
        if (!t.gameObject.activeSelf || Hidden(t.gameObject))
            yield break;
        yield return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
        {
            foreach (var go in Active(t.GetChild(i)))
                yield return go;
        }
    }

    public static T Find<T>(string name) where T : Component
    {
        return Candidates<T>(name).FirstOrDefault();
    }

    /// <summary>
    /// Shown components T on objects named NAME (a prefab copy's "(Clone)" left out), in screen order.
    /// "TEXT/NAME" takes those nearest to a shown text TEXT (a room, a player): the one in that row.
    /// </summary>
    static List<T> Candidates<T>(string spec) where T : Component
    {
        int slash = spec.LastIndexOf('/');
        string name = slash < 0 ? spec : spec.Substring(slash + 1);
        var found = ActiveObjects().Where(go => Name(go) == name).Select(go => go.GetComponent<T>()).Where(c => c != null).ToList();
        if (slash < 0)
            return found;
        string row = spec.Substring(0, slash);
        var near = found.Select(c => new { c, d = RowDistance(c.transform, row) }).Where(x => x.d >= 0).ToList();
        return near.Where(x => x.d == near.Min(y => y.d)).Select(x => x.c).ToList();
    }

    // How many parents up from t a shown text reads TEXT (or begins with "TEXT "); -1 when none.
    static int RowDistance(Transform t, string text)
    {
        for (int d = 0; t != null; t = t.parent, d++)
        {
            if (Active(t).Select(g => g.GetComponent<Text>()).Any(x => x != null && x.text != null && (x.text == text || x.text.StartsWith(text + " "))))
                return d;
        }
        return -1;
    }

    // ---------------------------------------------------------------- commands

    static void Click(string name, TextWriter output)
    {
        var buttons = Candidates<Button>(name);
        var button = buttons.FirstOrDefault(b => b.interactable);
        if (button == null)
        {
            output.WriteLine(buttons.Count > 0 ? "button " + name + " is not interactable" : "no button " + name + " on screen");
            return;
        }
        button.onClick.Invoke();
    }

    static void ToggleOn(string name, TextWriter output)
    {
        var toggle = Find<UnityEngine.UI.Toggle>(name);
        if (toggle == null)
        {
            output.WriteLine("no toggle " + name + " on screen");
            return;
        }
        toggle.isOn = true;
    }

    static void Type(string rest, TextWriter output)
    {
        int space = rest.IndexOf(' ');
        string name = space < 0 ? rest : rest.Substring(0, space);
        string text = space < 0 ? string.Empty : rest.Substring(space + 1);
        var field = Find<InputField>(name);
        if (field == null)
        {
            output.WriteLine("no input field " + name + " on screen");
            return;
        }
        field.text = text;
        field.onEndEdit.Invoke(text);
    }

    static void Wait(string rest, TextWriter output)
    {
        Engine.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
    }

    static void Facebook(string rest, TextWriter output)
    {
        int space = rest.IndexOf(' ');
        string id = space < 0 ? rest : rest.Substring(0, space);
        string name = space < 0 ? id : rest.Substring(space + 1);
        FB.SetTestUser(id, name, "token-" + id);
    }

    /// <summary>
    /// Taps a card of the local hand twice, as a player's double tap does. "playable" picks the
    /// first card the game accepts from the local player now.
    /// </summary>
    static void Tap(string rest, TextWriter output)
    {
        var hand = LocalHand();
        if (hand == null)
        {
            output.WriteLine("no card table on screen");
            return;
        }

        PlayableCardView view;
        if (rest.Equals("playable", StringComparison.OrdinalIgnoreCase))
        {
            view = hand.FirstOrDefault(IsValidPlay);
            if (view == null)
            {
                output.WriteLine("no playable card in hand");
                return;
            }
            output.WriteLine("tapping " + view.model);
        }
        else
        {
            string card = CardName(rest);
            view = hand.FirstOrDefault(v => v.model.ToString() == card);
            if (view == null)
            {
                output.WriteLine("no card " + card + " in hand");
                return;
            }
        }

        view.OnPointerClick(null);
        view.OnPointerClick(null);
    }

    /// <summary>Card names are rank then suit, as the game writes them: QS, TH (10H is read as TH).</summary>
    public static string CardName(string s)
    {
        s = s.Trim().ToUpperInvariant();
        return s.StartsWith("10") ? "T" + s.Substring(2) : s;
    }

    // ---------------------------------------------------------------- the table

    static TrixGameView TrixView
    {
        get { var v = TrixGameView.Instance; return v != null && v.gameObject.activeInHierarchy ? v : null; }
    }

    /// <summary>The local seat's card views, in hand order; null when no table is on screen.</summary>
    public static List<PlayableCardView> LocalHand()
    {
        HandView hand = null;
        var trix = TrixView;
        if (trix != null && trix.players != null && trix.players.Count > 0)
            hand = trix.players[0].handView;
        else if (HeartsGameView.instance != null)
            hand = HeartsGameView.instance.players[0].handView;

        if (hand == null)
            return null;
        return hand.handCards.OfType<PlayableCardView>().Where(v => v != null && v.model != null).ToList();
    }

    static bool IsValidPlay(PlayableCardView view)
    {
        var trix = TrixView;
        if (trix != null)
        {
            TrixGame game = trix.game;
            if (game == null || !game.gameStarted || game.choosingGameType)
                return false;
            return game.IsValidPlay(game.players[trix.playerPointOfView], view.model);
        }

        var hearts = HeartsGameView.instance;
        if (hearts != null && hearts.game.gameStarted)
            return hearts.game.IsValidPlay(hearts.game.players[0], view.model);
        return false;
    }

    static void Screen(string rest, TextWriter output)
    {
        var lines = new List<string>();
        foreach (var root in Roots())
            Print(root.transform, lines);

        // Neighbouring buttons and toggles share a line
        string buttons = null;
        foreach (string line in lines)
        {
            if (line.StartsWith("[") || line.StartsWith("("))
            {
                buttons = buttons == null ? line : buttons + " " + line;
                continue;
            }
            if (buttons != null)
                output.WriteLine(buttons);
            buttons = null;
            output.WriteLine(line);
        }
        if (buttons != null)
            output.WriteLine(buttons);

        var hand = LocalHand();
        if (hand == null)
            return;

        output.WriteLine("hand: " + string.Join(" ", hand.Select(v => v.model + (IsValidPlay(v) ? "*" : ""))));
        output.WriteLine("table: " + Table());

        string turn = Turn();
        if (turn != null)
            output.WriteLine("turn: " + turn);
    }

    static string Table()
    {
        var trix = TrixView;
        if (trix != null)
        {
            TrixGame game = trix.game;
            if (game == null || !game.gameStarted || game.choosingGameType)
                return string.Empty;
            if (game.currentGame == TrixGame.GameType.Complex)
            {
                var sb = new StringBuilder();
                var complex = game.complexSubGame;
                if (complex.doublingTime)
                    sb.Append("(doubling) ");
                if (complex.DoubledCards != null && complex.DoubledCards.Count > 0)
                    sb.Append("doubled " + string.Join(" ", complex.DoubledCards) + "; ");
                if (complex.currentTrick != null)
                    sb.Append("trick " + string.Join(" ", complex.currentTrick.plays.Select(p => p.Card + "(" + p.Player.playerName + ")")));
                return sb.ToString();
            }
            if (game.trixSubGame.castles == null)
                return string.Empty;
            return string.Join(" | ", game.trixSubGame.castles.Values.Select(c => c.suit + ": " + string.Join(" ", c.Cards)));
        }

        var hearts = HeartsGameView.instance;
        if (hearts != null && hearts.game.currentTrick != null)
            return "trick " + string.Join(" ", hearts.game.currentTrick.plays.Select(p => p.card + "(P" + (p.player.playerIndex + 1) + ")"));
        return string.Empty;
    }

    static string Turn()
    {
        var trix = TrixView;
        if (trix != null)
        {
            TrixGame game = trix.game;
            if (game == null || !game.gameStarted)
                return null;
            string who = game.players[game.currentPlayer].playerName;
            if (game.choosingGameType)
                return who + " chooses the contract";
            if (game.currentGame == TrixGame.GameType.Complex && game.complexSubGame.doublingTime)
                return "doubling";
            return game.CurrentGamePlayer.playerName;
        }
        var hearts = HeartsGameView.instance;
        if (hearts != null && hearts.game.gameStarted)
            return "Player " + (hearts.game.CurrentPlayer.playerIndex + 1);
        return null;
    }

    /// <summary>
    /// Texts (name: text), toggles, input fields and buttons of t and below, when active. Card views
    /// are shown as the hand and table instead; what is off screen (Hidden) is not shown. A row
    /// (ScreenRow) prints on one line, its texts then its buttons.
    /// </summary>
    static void Print(Transform t, List<string> output)
    {
        var go = t.gameObject;
        if (!go.activeSelf || go.GetComponent<PlayableCardView>() != null || Hidden(go))
            return;

        string name = Name(go);
        if (go.GetComponent<ScreenRow>() != null)
        {
            var cells = Active(t).Select(g => g.GetComponent<Text>()).Where(x => x != null && !string.IsNullOrEmpty(x.text)).Select(x => Flat(x.text));
            var rowButtons = Active(t).Where(g => g.GetComponent<Button>() != null && g.GetComponent<Text>() == null)
                .Select(g => "[" + Name(g) + (g.GetComponent<Button>().interactable ? "]" : " x]"));
            output.Add(name + ": " + string.Join(" ", cells.Concat(rowButtons)));
            return;
        }

        var button = go.GetComponent<Button>();
        var toggle = go.GetComponent<UnityEngine.UI.Toggle>();
        var input = go.GetComponent<InputField>();
        var text = go.GetComponent<Text>();
        if (input != null)
            output.Add("input " + name + ": \"" + input.text + "\"");
        else if (text != null && !string.IsNullOrEmpty(text.text))
            output.Add(name + ": " + Flat(text.text));
        if (toggle != null)
            output.Add("(" + name + (toggle.isOn ? "*)" : ")"));
        else if (button != null && go.GetComponent<PlayerFrame>() == null)
            output.Add("[" + name + (button.interactable ? "]" : " x]"));

        for (int i = 0; i < t.childCount; i++)
            Print(t.GetChild(i), output);
    }

    /// <summary>
    /// Off screen: a closed window (CalnoBex) or a fully transparent CanvasGroup, or a panel slid
    /// out, and everything under it.
    /// </summary>
    static bool Hidden(GameObject go)
    {
        var window = go.GetComponent<CalnoBex.UguiWindow>();
        var group = go.GetComponent<CanvasGroup>();
        var slide = go.GetComponent<ShownByTrigger>();
        return (window != null && !window.state) || (group != null && group.alpha <= 0f)
            || (slide != null && (slide.animator == null || slide.animator.lastTrigger != slide.openTrigger));
    }

    /// <summary>An object's name without the "(Clone)" a copy of a prefab gets.</summary>
    public static string Name(GameObject go)
    {
        return go.name.Replace("(Clone)", "");
    }

    static string Flat(string s)
    {
        return s.Trim().Replace("\r", "").Replace("\n", " / ");
    }
}
