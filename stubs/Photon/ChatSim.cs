// Stand-in for the chat server and its other users (a chat server is not rebuilt; one local client):
// channel history, users' status, and the host's and tests' calls for what other users do. What they
// send reaches the local client on its next Service().
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.Chat;

public static class ChatSim
{
    public class PrivateMessage
    {
        public string sender;
        public string target;
        public object message;

        public override string ToString()
        {
            return sender + " -> " + target + ": " + message;
        }
    }

    // Private messages the local client sent.
    public static readonly List<PrivateMessage> sentPrivateMessages = new List<PrivateMessage>();

    internal static readonly List<ChatClient> clients = new List<ChatClient>();
    internal static readonly Dictionary<string, int> statuses = new Dictionary<string, int>();
    private static readonly Dictionary<string, List<KeyValuePair<string, object>>> history = new Dictionary<string, List<KeyValuePair<string, object>>>();

    // Another user posts to a channel.
    public static void Message(string channel, string sender, string text)
    {
        Publish(channel, sender, text);
    }

    // Another user sends the local client a private message.
    public static void Private(string sender, string text)
    {
        foreach (ChatClient client in clients.Where(c => c.CanChat))
        {
            client.ReceivePrivate(sender, text);
        }
    }

    // A user's online status changes (0 offline .. 3 in game); friends watching it are told.
    public static void Status(string user, int status)
    {
        SetStatus(user, status);
    }

    public static void Reset()
    {
        sentPrivateMessages.Clear();
        clients.Clear();
        statuses.Clear();
        history.Clear();
    }

    internal static void Publish(string channel, string sender, object message)
    {
        List<KeyValuePair<string, object>> past;
        if (!history.TryGetValue(channel, out past))
        {
            history[channel] = past = new List<KeyValuePair<string, object>>();
        }
        past.Add(new KeyValuePair<string, object>(sender, message));
        foreach (ChatClient client in clients.Where(c => c.InChannel(channel)))
        {
            ChatClient to = client;
            to.Post(() => to.Receive(channel, new[] { sender }, new[] { message }));
        }
    }

    internal static void SetStatus(string user, int status)
    {
        statuses[user] = status;
        foreach (ChatClient client in clients)
        {
            client.StatusChanged(user, status);
        }
    }

    internal static List<KeyValuePair<string, object>> History(string channel, int count)
    {
        List<KeyValuePair<string, object>> past;
        if (count == 0 || !history.TryGetValue(channel, out past))
        {
            return new List<KeyValuePair<string, object>>();
        }
        return count < 0 ? past.ToList() : past.Skip(System.Math.Max(0, past.Count - count)).ToList();
    }
}
