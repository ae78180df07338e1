/*
 * Runs a Photon chat client that connects once Photon connects and uses the Photon player name as
 * its user id. After a chat disconnect it tries to reconnect 5 s later if Photon is still
 * connected. Callers register handlers per channel name, channelsToSubscribe holds the set of
 * channels that should be joined, and UpdateSubscriptions brings the client in line with it.
 * Channel messages and subscribe events go to the matching Channel object, while private messages
 * and friend status updates go to InviteController. Update must run every frame so the client is
 * serviced.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

using ExitGames.Client.Photon.Chat;

using BitStrap;

using System;
using System.Collections;

public class ChatController : PunSingleton<ChatController>, IChatClientListener
{
    #region Data

    public ChatClient chatClient;
    public string chatAppId;
    public string lobbyChannelName;
    /// <summary>
    /// Number of past messages requested from each channel on subscribe.
    /// </summary>
    public int historyLength;
    #endregion

    #region Variables

    /// <summary>
    /// Channels that should be subscribed; UpdateSubscriptions brings the client in line with this
    /// list.
    /// </summary>
    private List<string> channelsToSubscribe = new List<string>();
    /// <summary>
    /// Channel objects are created on registration or on the first subscribe event and are never
    /// removed.
    /// </summary>
    private Dictionary<string, Channel> channels = new Dictionary<string, Channel>();
    public SafeAction onChatLogin = new SafeAction();
    #endregion

    #region Public methods
    /// <summary>
    /// Handlers are added on every call, so registering the same callback twice invokes it twice;
    /// subscriptions are updated only when the name is new.
    /// </summary>
    public void RegisterToChannel(string channelName, Action<string, string> callback, Action subCallback = null, Action unsubCallback = null)
    {
        if (!channels.ContainsKey(channelName))
        {
            channels.Add(channelName, new Channel());
        }

        Channel chan = channels[channelName];
        chan.onMessageReceived += callback;
        if (subCallback != null)
        {
            chan.onSubscribed += subCallback;
        }

        if (unsubCallback != null)
        {
            chan.onUnsubscribed += unsubCallback;
        }

        if (!channelsToSubscribe.Contains(channelName))
        {
            channelsToSubscribe.Add(channelName);
            // Has no effect while no client exists; OnConnected runs it again after connecting.
            this.UpdateSubscriptions();
        }
    }

    public void UnregisterFromChannel(string channelName, Action<string, string> callback, Action subCallback = null, Action unsubCallback = null)
    {
        if(!channels.ContainsKey(channelName))
        {
            return;
        }

        Channel chan = channels[channelName];
        // Delegate removal matches by target and method, so callers must pass the same methods
        // they registered.
        chan.onMessageReceived -= callback;
        if(subCallback != null)
        {
            chan.onSubscribed -= subCallback;
        }

        if(unsubCallback != null)
        {
            chan.onUnsubscribed -= unsubCallback;
        }

        if(channelsToSubscribe.Contains(channelName))
        {
            //Don't just Unsubscribe. Checking channels onMessageReceived might never be null
            channelsToSubscribe.Remove(channelName);
            this.UpdateSubscriptions();
        }
    }

    public void Update()
    {
        if(chatClient != null)
        {
            // Service drives the connection; without it none of this class's listener callbacks
            // run.
            chatClient.Service();
        }
    }

    #endregion

    #region Private methods

    #endregion

    #region Unity callbacks
    
    public override void OnConnectedToPhoton()
    {
        this.ConnectToChat();
    }

    void ConnectToChat()
    {
        // ChatGUI compares message senders with this same name to detect its own messages.
        string id = PhotonNetwork.playerName;
        if (this.chatClient == null)
        {
            this.chatClient = new ChatClient(this);
        }
        AuthenticationValues auth = new AuthenticationValues(id);
        this.chatClient.Connect(this.chatAppId, GameConfigurations.Instance.gameVersion, auth);
    }



    public override void OnDisconnectedFromPhoton()
    {
        if(chatClient != null)
        {
            this.chatClient.Disconnect();
        }
    }

    #endregion

    #region Chat callbacks
    public void OnConnected()
    {
        this.UpdateSubscriptions();
        this.SetStatus(InviteController.PlayerStatus.Online);
        this.onChatLogin.Call();
    }

    void UpdateSubscriptions()
    {
        if (this.chatClient == null)
        {
            return;
        }

        // Example: wanted channels {lobby, r1} and client channels {lobby, old} unsubscribe old
        // and subscribe r1.
        this.chatClient.Unsubscribe(this.chatClient.PublicChannels.Keys.Where(n => !channelsToSubscribe.Contains(n)).ToArray());
        this.chatClient.Subscribe(channelsToSubscribe.Where(chan => FindChannel(chan) == null).ToArray(), historyLength);
    }





    public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
    {
    }

  
    public void OnDisconnected()
    {
        StartCoroutine(DelayedReconnect());
    }

    private IEnumerator DelayedReconnect()
    {
        yield return new WaitForSeconds(5f);

        // No reconnect is tried while Photon itself is disconnected.
        if(PhotonNetwork.connected)
        {
            this.ConnectToChat();
        }
    }

    public void OnChatStateChange(ChatState state)
    {
    }

    /// <summary>
    /// The results flags are not checked, so OnSubscribed fires for every listed channel.
    /// </summary>
    public void OnSubscribed(string[] chan, bool[] results)
    {
        for (int i = 0; i < chan.Length; i++)
        {
            if(!channels.ContainsKey(chan[i]))
            {
                channels.Add(chan[i], new Channel());
            }
            channels[chan[i]].OnSubscribed();
        }
    }

    public void OnUnsubscribed(string[] chan)
    {

        foreach (string c in chan)
        {
            if(channels.ContainsKey(c))
            {
                // Message handlers are cleared before notifying, so after this a channel needs
                // RegisterToChannel again to receive messages.
                channels[c].Unsubscribe();
                channels[c].OnUnsubscribed();
            }
        }
    }

    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        // Throws KeyNotFoundException for a channel with no entry, and every message must be a
        // string or the cast throws.
        Channel eventChannel = channels[channelName];
        for (int i = 0; i < senders.Length; i++)
        { 
            eventChannel.ReceiveMessage(senders[i], (string)messages[i]);
        }
    }


    public void SetStatusUpdateWatchlist(List<string> ids)
    {
        this.chatClient.AddFriends(ids.ToArray());
    }


    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        Singleton<InviteController>.Instance.OnPrivateMessage(sender, message, channelName);
    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
        Singleton<InviteController>.Instance.OnStatusUpdate(user, status, gotMessage, message);
    }



    public ChatChannel FindChannel(String room)
    {
        // Returns null when the client has no public channel of that name; UpdateSubscriptions
        // uses this to pick channels to join.
        return chatClient.PublicChannels.Values.FirstOrDefault(cn => cn.Name == room);
    }

    public void Send(string channel, string message)
    {
        this.chatClient.PublishMessage(channel, message);
    }

    public void SendPrivate(string player, string message)
    {
        this.chatClient.SendPrivateMessage(player, message);
    }

    public void SetStatus(InviteController.PlayerStatus playerStatus)
    {
        // PlayerStatus is sent as its int value, which InviteController casts back on status
        // updates.
        this.chatClient.SetOnlineStatus((int)playerStatus);
    }











    public override void OnJoinedRoom()
    {
        // Friends see InGame while this player is in a room and Online after leaving it.
        this.SetStatus(InviteController.PlayerStatus.InGame);
    }

    public override void OnLeftRoom()
    {
        this.SetStatus(InviteController.PlayerStatus.Online);
    }

    #endregion
}
