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

public static class Commands
{
    /// <summary>
    /// Command word to handler (the rest of the line, the output). What other players and services
    /// do online (join, leave, rpc, chat, room, status) is added here with the online scenes.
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
        return Engine.AllBehaviours<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToList();
    }

    /// <summary>
    /// Active objects under the active roots, parents first, in hierarchy order; a closed
    /// scoreboard is off screen.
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
        return ActiveObjects().Where(go => go.name == name).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    // ---------------------------------------------------------------- commands

    static void Click(string name, TextWriter output)
    {
        var buttons = ActiveObjects().Where(go => go.name == name).Select(go => go.GetComponent<Button>()).Where(b => b != null).ToList();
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
    /// are shown as the hand and table instead; a closed scoreboard is not shown.
    /// </summary>
    static void Print(Transform t, List<string> output)
    {
        var go = t.gameObject;
        if (!go.activeSelf || go.GetComponent<PlayableCardView>() != null || Hidden(go))
            return;

        if (go.GetComponent<ScreenRow>() != null)
        {
            var cells = Active(t).Select(g => g.GetComponent<Text>()).Where(x => x != null && !string.IsNullOrEmpty(x.text)).Select(x => Flat(x.text));
            output.Add(go.name + ": " + string.Join(" ", cells));
            return;
        }

        var button = go.GetComponent<Button>();
        var toggle = go.GetComponent<UnityEngine.UI.Toggle>();
        var input = go.GetComponent<InputField>();
        var text = go.GetComponent<Text>();
        if (input != null)
            output.Add("input " + go.name + ": \"" + input.text + "\"");
        else if (text != null && !string.IsNullOrEmpty(text.text))
            output.Add(go.name + ": " + Flat(text.text));
        if (toggle != null)
            output.Add("(" + go.name + (toggle.isOn ? "*)" : ")"));
        else if (button != null && go.GetComponent<PlayerFrame>() == null)
            output.Add("[" + go.name + (button.interactable ? "]" : " x]"));

        for (int i = 0; i < t.childCount; i++)
            Print(t.GetChild(i), output);
    }

    static bool Hidden(GameObject go)
    {
        var board = go.GetComponent<TrixScoreboard>();
        if (board == null)
            return false;
        var animator = go.GetComponent<Animator>();
        return animator == null || animator.lastTrigger != board.openTrigger;
    }

    static string Flat(string s)
    {
        return s.Trim().Replace("\r", "").Replace("\n", " / ");
    }
}
