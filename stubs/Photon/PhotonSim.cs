// Stand-in for the other clients of the networking SDK's server (a game's server is not rebuilt; one
// local client): the host and tests make simulated players join, leave and send RPCs, and rooms
// appear in the lobby. Events reach the local client on the next frame, like the server's messages.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonSim
{
    public class SentRpc
    {
        public string target;
        public string method;
        public object[] args;

        public override string ToString()
        {
            return string.Format("{0} -> {1}({2})", target, method, string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())));
        }
    }

    // RPCs the local client sent towards other clients (All and AllViaServer ones also ran here).
    public static readonly List<SentRpc> sentMessages = new List<SentRpc>();

    private static int nextId = 2;

    // A player joins the local client's room (OnPhotonPlayerConnected); null outside a room.
    public static PhotonPlayer Join(string name, Hashtable playerProps = null)
    {
        Room target = PhotonNetwork.room;
        if (target == null)
        {
            Debug.LogWarning("PhotonSim.Join: the local client is in no room");
            return null;
        }
        PhotonPlayer joined = NewPlayer(name, playerProps);
        PhotonNetwork.Post(() =>
        {
            if (target.IsFull || target.players.Any(p => p.name == name) || !PhotonNetwork.rooms.Contains(target))
            {
                Debug.LogWarning("PhotonSim.Join: " + name + " cannot join " + target.name);
                return;
            }
            target.players.Add(joined);
            PhotonNetwork.roomListChanged = true;
            if (PhotonNetwork.room == target)
            {
                PhotonNetwork.Send("OnPhotonPlayerConnected", joined);
            }
        });
        return joined;
    }

    // A simulated player leaves its room (OnPhotonPlayerDisconnected, then OnMasterClientSwitched
    // when it was the master; the lowest ID left, the local client's when it is there, takes over).
    public static void Leave(string name)
    {
        PhotonNetwork.Post(() =>
        {
            Room from = PhotonNetwork.rooms.FirstOrDefault(r => r.players.Any(p => !p.isLocal && p.name == name));
            if (from == null)
            {
                Debug.LogWarning("PhotonSim.Leave: no player " + name);
                return;
            }
            PhotonPlayer left = from.players.First(p => !p.isLocal && p.name == name);
            bool switched = from.Remove(left);
            if (PhotonNetwork.room == from)
            {
                PhotonNetwork.Send("OnPhotonPlayerDisconnected", left);
                if (switched)
                {
                    PhotonNetwork.Send("OnMasterClientSwitched", from.Find(from.masterId));
                }
            }
        });
    }

    // A player of the local client's room sends an RPC; it runs on every local view that has the method.
    public static void Rpc(string senderName, string method, params object[] args)
    {
        object[] values = args ?? new object[0];
        PhotonNetwork.Post(() =>
        {
            PhotonPlayer sender = PhotonNetwork.room == null ? null : PhotonNetwork.room.players.FirstOrDefault(p => p.name == senderName);
            if (sender == null)
            {
                Debug.LogWarning("PhotonSim.Rpc: no player " + senderName + " in the room");
                return;
            }
            foreach (PhotonView view in Engine.AllComponents<PhotonView>())
            {
                if (view != null && view.gameObject.activeInHierarchy)
                {
                    PhotonView.Execute(view, method, values, sender);
                }
            }
        });
    }

    // A room made by another client appears in the lobby list; its first player is the master.
    public static RoomInfo AddLobbyRoom(string name, Hashtable props, params string[] playerNames)
    {
        if (PhotonNetwork.FindRoom(name) != null || playerNames == null || playerNames.Length == 0)
        {
            Debug.LogWarning("PhotonSim.AddLobbyRoom: " + name + " exists or has no players");
            return null;
        }
        Room created = new Room(name, 4, props);
        foreach (string playerName in playerNames)
        {
            created.players.Add(NewPlayer(playerName, null));
        }
        created.masterId = created.players[0].ID;
        PhotonNetwork.rooms.Add(created);
        PhotonNetwork.roomListChanged = true;
        return created;
    }

    // Another client changes a room's properties (merged, as SetCustomProperties does).
    public static void SetRoomProperties(string roomName, Hashtable props)
    {
        Room target = PhotonNetwork.FindRoom(roomName);
        if (target == null)
        {
            Debug.LogWarning("PhotonSim.SetRoomProperties: no room " + roomName);
            return;
        }
        target.SetCustomProperties(props);
    }

    // A player by name in the local client's room, else in any room; null when none.
    public static PhotonPlayer Find(string name)
    {
        IEnumerable<Room> order = PhotonNetwork.room == null ? PhotonNetwork.rooms : new[] { PhotonNetwork.room }.Concat(PhotonNetwork.rooms);
        return order.SelectMany(r => r.players).FirstOrDefault(p => p.name == name);
    }

    // Tests: forgets rooms, players, queued events, sent messages and the chat server.
    public static void Reset()
    {
        PhotonNetwork.Reset();
        sentMessages.Clear();
        nextId = 2;
        ChatSim.Reset();
    }

    internal static void Record(string target, string method, object[] args)
    {
        sentMessages.Add(new SentRpc { target = target, method = method, args = args });
    }

    static PhotonPlayer NewPlayer(string name, Hashtable props)
    {
        PhotonPlayer created = new PhotonPlayer(false, nextId++, name);
        created.customProperties.Merge(props);
        return created;
    }
}
