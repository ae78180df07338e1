// What other players and the online services do, as typed lines: players join and leave the room
// and send RPCs, rooms appear in the lobby, chat messages and statuses arrive, backend players exist.
// Players are named by their display name here; on the network and the backend they go by profile id.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BrainCloud;
using Newtonsoft.Json.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static partial class Commands
{
    /// <summary>One help line a command.</summary>
    public static readonly Dictionary<string, string> Help = new Dictionary<string, string>
    {
        { "click", "click NAME | TEXT/NAME: press the shown button NAME (the one in the row showing TEXT)" },
        { "toggle", "toggle NAME: turn on the shown toggle NAME; type NAME TEXT: fill an input field and end the edit" },
        { "tap", "tap CARD | playable: tap a card of the local hand twice (QS, 10H); wait SECONDS: run frames" },
        { "screen", "screen: the shown texts, toggles, inputs and buttons, the hand, the table, the turn" },
        { "facebook", "facebook ID NAME: a Facebook user signs in on this device" },
        { "player", "player NAME ELO [COUNTRY]: another player on the backend (leaderboards, friends, profiles)" },
        { "join", "join NAME [ELO]: NAME joins the local player's room (a backend player, made if new; Elo 1000 unless given)" },
        { "leave", "leave NAME: NAME leaves the room" },
        { "rpc", "rpc NAME METHOD ARGS...: NAME sends an RPC; args int/float/bool/string, @NAME a player, $NAME an id (me: the local player)" },
        { "room", "room NAME key=value... [players=A,B]: another player's room appears in the lobby (or changes); pl=A,B lists dropped players" },
        { "chat", "chat CHANNEL SENDER TEXT...: SENDER posts to CHANNEL (Lobby, a room name, or room: the local player's room)" },
        { "pm", "pm SENDER TEXT...: SENDER sends a private message ($NAME an id), e.g. pm Ali Invite|Ali|R1" },
        { "status", "status NAME N: NAME's online status (0 offline, 1 limbo, 2 online, 3 in game)" },
        { "sent", "sent: the RPCs and private messages the local player sent since the last sent" },
    };

    // Display name -> backend profile id (and Elo, country) of the other players the commands made;
    // cleared by Program.Start.
    public static readonly Dictionary<string, string> Players = new Dictionary<string, string>();
    static readonly Dictionary<string, int> Elos = new Dictionary<string, int>();
    static readonly Dictionary<string, string> Countries = new Dictionary<string, string>();
    static int rpcsShown, privateShown;

    static void Player(string rest, TextWriter output)
    {
        var words = Words(rest, 2);
        NewPlayer(words[0], int.Parse(words[1]), words.Length > 2 ? words[2] : null);
    }

    static string NewPlayer(string name, int elo, string country)
    {
        Elos[name] = elo;
        Countries[name] = country;
        return Players[name] = BrainCloudStore.AddPlayer(name, elo, country);
    }

    /// <summary>
    /// The player's properties as PlayerProfile.SetPhotonProperties sets them: name, Elo, and the
    /// rankings (-1 until the leaderboards answer).
    /// </summary>
    static void Join(string rest, TextWriter output)
    {
        var words = Words(rest, 1);
        string name = words[0];
        string id;
        if (!Players.TryGetValue(name, out id))
            id = NewPlayer(name, words.Length > 1 ? int.Parse(words[1]) : 1000, null);
        int elo = words.Length > 1 ? int.Parse(words[1]) : Elos[name];
        var props = new Hashtable { { "display_name", name }, { "elo", elo }, { "world_ranking", -1 }, { "country_ranking", -1 } };
        var player = PhotonSim.Join(id, props);
        if (player == null)
        {
            output.WriteLine("the local player is in no room");
            return;
        }
        Rank(LeaderboardView.GlobalLeaderboard, id, r => player.SetCustomProperties(new Hashtable { { "world_ranking", r } }));
        if (Countries[name] != null)
            Rank(string.Format(LeaderboardView.CountryLeaderboardFormat, Countries[name]), id, r => player.SetCustomProperties(new Hashtable { { "country_ranking", r } }));
    }

    static void Rank(string board, string id, Action<int> done)
    {
        BrainCloudClient.Instance.SocialLeaderboardService.GetGlobalLeaderboardPage(board, BrainCloudSocialLeaderboard.SortOrder.HIGH_TO_LOW, 0, 999, false,
            (json, o) =>
            {
                var row = JObject.Parse(json)["data"]["leaderboard"].FirstOrDefault(r => (string)r["playerId"] == id);
                done(row == null ? -1 : (int)row["rank"]);
            },
            (status, code, error, o) => done(-1));
    }

    static void Leave(string rest, TextWriter output)
    {
        PhotonSim.Leave(Id(rest.Trim()));
    }

    static void Rpc(string rest, TextWriter output)
    {
        var words = Words(rest, 2);
        var args = words.Skip(2).Select(Arg).ToArray();
        PhotonSim.Rpc(Id(words[0]), words[1], args);
    }

    static object Arg(string word)
    {
        int i;
        float f;
        bool b;
        if (word.StartsWith("@"))
            return word == "@me" ? PhotonNetwork.player : PhotonSim.Find(Id(word.Substring(1)));
        if (word.StartsWith("$"))
            return Id(word.Substring(1));
        if (int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
            return i;
        if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            return f;
        if (bool.TryParse(word, out b))
            return b;
        return word;
    }

    /// <summary>
    /// Another player's room: speed, mode, status, password, rank and player count default to a
    /// slow Solo room waiting with no password, unranked, with its players counted; its master has
    /// named the computer players.
    /// </summary>
    static void Room(string rest, TextWriter output)
    {
        var words = Words(rest, 1);
        var props = new Hashtable();
        string[] players = null;
        foreach (var pair in words.Skip(1).Select(w => w.Split(new[] { '=' }, 2)))
        {
            string value = pair.Length > 1 ? pair[1] : string.Empty;
            if (pair[0] == "players")
                players = value.Split(',').Select(Id).ToArray();
            else if (pair[0] == "pl")
                props["pl"] = value.Split(',').Select(Id).ToArray();
            else
                props[pair[0]] = Arg(value);
        }

        if (PhotonNetwork.GetRoomList().Any(r => r.name == words[0]))
        {
            PhotonSim.SetRoomProperties(words[0], props);
            return;
        }
        players = players ?? new[] { NewPlayer("Host" + words[0], 1000, null) };
        var defaults = new Hashtable { { "s", "Slow" }, { "m", "Solo" }, { "st", "waiting" }, { "pw", string.Empty }, { "rr", 0 }, { "np", players.Length },
            { "bot_names", JsonFx.Json.JsonWriter.Serialize(new[] { "Fatima", "Ahmad", "Layla", "Mohammad" }.Select(n => new CustomString { data = n }).ToList()) } };
        foreach (var pair in defaults.Where(p => !props.ContainsKey(p.Key)))
            props[pair.Key] = pair.Value;
        PhotonSim.AddLobbyRoom(words[0], props, players);
    }

    static void Chat(string rest, TextWriter output)
    {
        var words = Words(rest, 3, 3);
        string channel = words[0] == "room" && PhotonNetwork.room != null ? PhotonNetwork.room.name : words[0];
        ChatSim.Message(channel, Id(words[1]), words[2]);
    }

    static void Pm(string rest, TextWriter output)
    {
        var words = Words(rest, 2, 2);
        ChatSim.Private(Id(words[0]), Regex.Replace(words[1], @"\$(\w+)", m => Id(m.Groups[1].Value)));
    }

    static void Status(string rest, TextWriter output)
    {
        var words = Words(rest, 2);
        ChatSim.Status(Id(words[0]), int.Parse(words[1]));
    }

    static void Sent(string rest, TextWriter output)
    {
        foreach (var rpc in PhotonSim.sentMessages.Skip(rpcsShown))
            output.WriteLine("rpc " + Names(rpc.ToString()));
        foreach (var pm in ChatSim.sentPrivateMessages.Skip(privateShown))
            output.WriteLine("pm " + Names(pm.ToString()));
        rpcsShown = PhotonSim.sentMessages.Count;
        privateShown = ChatSim.sentPrivateMessages.Count;
    }

    /// <summary>Forgets the players the commands made (a new run or test).</summary>
    public static void ResetOnline()
    {
        Players.Clear();
        Elos.Clear();
        Countries.Clear();
        rpcsShown = privateShown = 0;
    }

    /// <summary>The profile id of a player named by the commands; "me" is the local player; else the word itself.</summary>
    static string Id(string name)
    {
        string id;
        if (name == "me")
            return PlayerProfile.ActiveProfile != null ? PlayerProfile.ActiveProfile.id : PhotonNetwork.playerName;
        return Players.TryGetValue(name, out id) ? id : name;
    }

    // Profile ids shown by their players' names again.
    static string Names(string text)
    {
        foreach (var pair in Players)
            text = text.Replace(pair.Value, pair.Key);
        return string.IsNullOrEmpty(PhotonNetwork.playerName) ? text : text.Replace(PhotonNetwork.playerName, "me");
    }

    // The words of a line, at least min of them; with last > 0 the last word takes the rest of the line.
    static string[] Words(string rest, int min, int last = 0)
    {
        var words = last > 0 ? rest.Split(new[] { ' ' }, last, StringSplitOptions.RemoveEmptyEntries) : rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length < min)
            throw new ArgumentException("too few words; see help");
        return words;
    }

    static void ShowHelp(string rest, TextWriter output)
    {
        output.WriteLine("commands: " + string.Join(", ", Handlers.Keys));
        foreach (var line in Help.Values)
            output.WriteLine("  " + line);
    }
}
