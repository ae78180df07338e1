// Stand-in for the chat SDK (a chat server is not rebuilt; one local client in one process): connect,
// channels with history, published and private messages, friends' status. Every answer is queued and
// handed to the listener by Service(), on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.Chat
{
    /// <summary>
    /// Only five of the SDK's states are kept. Connect goes straight from Connecting to
    /// ConnectedToFrontEnd, with no authentication or name-server steps in between.
    /// </summary>
    public enum ChatState
    {
        Uninitialized, Connecting, ConnectedToFrontEnd, Disconnecting, Disconnected
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    public class AuthenticationValues
    {
        public string UserId;

        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }
    }

    public class ChatChannel
    {
        public readonly string Name;

        public ChatChannel(string name)
        {
            Name = name;
        }
    }

    public class ChatClient
    {
        private readonly IChatClientListener listener;
        private readonly Queue<Action> incoming = new Queue<Action>();
        private readonly HashSet<string> joined = new HashSet<string>();
        internal readonly HashSet<string> friends = new HashSet<string>();

        public readonly Dictionary<string, ChatChannel> PublicChannels = new Dictionary<string, ChatChannel>();
        public string UserId { get; private set; }
        public ChatState State { get; private set; }

        public ChatClient(IChatClientListener listener)
        {
            this.listener = listener;
            ChatSim.clients.Add(this);
        }

        public bool CanChat
        {
            get { return State == ChatState.ConnectedToFrontEnd; }
        }

        /// <summary>
        /// appId and appVersion are ignored, while the real SDK needs them to reach its server. The
        /// connection succeeds once the next Service call runs.
        /// </summary>
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (State == ChatState.Connecting || CanChat)
            {
                return false;
            }
            UserId = authValues == null ? Guid.NewGuid().ToString("N") : authValues.UserId;
            State = ChatState.Connecting;
            Post(() =>
            {
                State = ChatState.ConnectedToFrontEnd;
                listener.OnChatStateChange(State);
                listener.OnConnected();
            });
            return true;
        }

        public void Disconnect()
        {
            if (State != ChatState.Connecting && !CanChat)
            {
                return;
            }
            State = ChatState.Disconnecting;
            joined.Clear();
            friends.Clear();
            Post(() =>
            {
                PublicChannels.Clear();
                State = ChatState.Disconnected;
                listener.OnChatStateChange(State);
                listener.OnDisconnected();
            });
        }

        // Hands the queued answers to the listener; call once a frame.
        public void Service()
        {
            for (int count = incoming.Count; count > 0 && incoming.Count > 0; count--)
            {
                incoming.Dequeue()();
            }
        }

        // Joins channels not joined yet; then up to messagesFromHistory past messages (negative: all).
        public bool Subscribe(string[] channels, int messagesFromHistory)
        {
            if (!CanChat || channels == null)
            {
                return false;
            }
            string[] names = channels.Distinct().Where(c => joined.Add(c)).ToArray();
            if (names.Length == 0)
            {
                return true;
            }
            Post(() =>
            {
                foreach (string name in names)
                {
                    PublicChannels[name] = new ChatChannel(name);
                }
                // Every channel is reported as subscribed. The real server can refuse a channel
                // and report false for it.
                listener.OnSubscribed(names, names.Select(n => true).ToArray());
                foreach (string name in names)
                {
                    List<KeyValuePair<string, object>> past = ChatSim.History(name, messagesFromHistory);
                    if (past.Count > 0)
                    {
                        Receive(name, past.Select(p => p.Key).ToArray(), past.Select(p => p.Value).ToArray());
                    }
                }
            });
            return true;
        }

        public bool Unsubscribe(string[] channels)
        {
            if (!CanChat || channels == null)
            {
                return false;
            }
            string[] names = channels.Distinct().Where(c => joined.Remove(c)).ToArray();
            if (names.Length == 0)
            {
                return true;
            }
            Post(() =>
            {
                foreach (string name in names)
                {
                    PublicChannels.Remove(name);
                }
                listener.OnUnsubscribed(names);
            });
            return true;
        }

        // Goes to every subscriber of the channel, this client included, and into its history.
        public bool PublishMessage(string channelName, object message)
        {
            if (!CanChat || !joined.Contains(channelName))
            {
                listener.DebugReturn(DebugLevel.WARNING, "Cannot publish to " + channelName);
                return false;
            }
            ChatSim.Publish(channelName, UserId, message);
            return true;
        }

        // Kept in ChatSim.sentPrivateMessages; a client of that user id (this one too) receives it.
        public bool SendPrivateMessage(string target, object message)
        {
            if (!CanChat || string.IsNullOrEmpty(target))
            {
                return false;
            }
            ChatSim.sentPrivateMessages.Add(new ChatSim.PrivateMessage { sender = UserId, target = target, message = message });
            foreach (ChatClient client in ChatSim.clients.Where(c => c.CanChat && c.UserId == target))
            {
                client.ReceivePrivate(UserId, message);
            }
            return true;
        }

        public bool SetOnlineStatus(int status)
        {
            if (!CanChat)
            {
                return false;
            }
            ChatSim.SetStatus(UserId, status);
            return true;
        }

        // Watches these users; each one whose status is known reports it at once (watched ones too).
        public bool AddFriends(string[] friendsToAdd)
        {
            if (!CanChat || friendsToAdd == null)
            {
                return false;
            }
            foreach (string friend in friendsToAdd.Distinct())
            {
                friends.Add(friend);
                int status;
                if (ChatSim.statuses.TryGetValue(friend, out status))
                {
                    string user = friend;
                    Post(() => listener.OnStatusUpdate(user, status, false, null));
                }
            }
            return true;
        }

        internal void Post(Action action)
        {
            incoming.Enqueue(action);
        }

        /// <summary>
        /// Messages reach the listener at once here, not through the Service queue. A subscribed
        /// client gets them during the sender's PublishMessage call, or during Service after its
        /// own Subscribe.
        /// </summary>
        internal void Receive(string channelName, string[] senders, object[] messages)
        {
            if (!PublicChannels.ContainsKey(channelName))
            {
                return;
            }
            listener.OnGetMessages(channelName, senders, messages);
        }

        internal void ReceivePrivate(string sender, object message)
        {
            string channelName = sender + ":" + UserId;
            Post(() => listener.OnPrivateMessage(sender, message, channelName));
        }

        internal void StatusChanged(string user, int status)
        {
            if (CanChat && friends.Contains(user))
            {
                Post(() => listener.OnStatusUpdate(user, status, false, null));
            }
        }

        internal bool InChannel(string channelName)
        {
            return CanChat && joined.Contains(channelName);
        }
    }
}
