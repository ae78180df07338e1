// Stand-in for the networking SDK's client (a game's server is not rebuilt; one local client in one
// process): connection, lobby and room list, rooms and players in memory. Callbacks are queued and
// delivered by name on the next frame to every active MonoBehaviour, by a hidden kept object.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    public static readonly PhotonPlayer player = new PhotonPlayer(true, 1, string.Empty);

    internal static readonly List<Room> rooms = new List<Room>();
    internal static readonly Queue<Action> queue = new Queue<Action>();
    internal static bool roomListChanged;
    private static int pendingRpcs;
    private static bool joining, joiningLobby, levelLoading, queueRunning = true;
    private static float serializeTimer;
    private static PhotonMono pump;

    public static ConnectionState connectionState { get; private set; }
    public static Room room { get; private set; }
    public static bool insideLobby { get; private set; }

    public static bool connected
    {
        get { return connectionState == ConnectionState.Connected; }
    }

    public static bool connectedAndReady
    {
        get { return connected && !joining; }
    }

    public static string playerName
    {
        get { return player.name; }
        set { player.name = value; }
    }

    public static bool isMasterClient
    {
        get { return player.isMasterClient; }
    }

    public static PhotonPlayer masterClient
    {
        get { return room == null ? null : room.Find(room.masterId); }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new[] { player } : room.players.ToArray(); }
    }

    public static int countOfPlayers
    {
        get { return connected ? 1 + rooms.Sum(r => r.players.Count(p => !p.isLocal)) : 0; }
    }

    // While false, callbacks and RPCs wait in the queue, in order.
    public static bool isMessageQueueRunning
    {
        get { return queueRunning; }
        set { queueRunning = value; EnsurePump(); }
    }

    /// <summary>
    /// gameVersion is ignored in this stub; in PUN it keeps clients of different game versions
    /// apart on the server.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connectionState != ConnectionState.Disconnected)
        {
            return false;
        }
        connectionState = ConnectionState.Connecting;
        Post(() =>
        {
            if (connectionState != ConnectionState.Connecting)
            {
                return;
            }
            connectionState = ConnectionState.Connected;
            Send("OnConnectedToPhoton");
            Send("OnConnectedToMaster");
        });
        return true;
    }

    public static void Disconnect()
    {
        if (connectionState == ConnectionState.Disconnected || connectionState == ConnectionState.Disconnecting)
        {
            return;
        }
        connectionState = ConnectionState.Disconnecting;
        Post(() =>
        {
            if (connectionState == ConnectionState.Disconnected)
            {
                return;
            }
            Drop();
            Send("OnDisconnectedFromPhoton");
        });
    }

    public static bool JoinLobby()
    {
        if (!connected || room != null || joining || insideLobby || joiningLobby)
        {
            return false;
        }
        joiningLobby = true;
        Post(() =>
        {
            joiningLobby = false;
            if (!connected || room != null)
            {
                return;
            }
            insideLobby = true;
            roomListChanged = false;
            Send("OnJoinedLobby");
            Send("OnReceivedRoomListUpdate");
        });
        return true;
    }

    public static bool LeaveLobby()
    {
        if (!insideLobby)
        {
            return false;
        }
        insideLobby = false;
        Post(() => Send("OnLeftLobby"));
        return true;
    }

    // Visible rooms that have players; never null.
    public static RoomInfo[] GetRoomList()
    {
        // This stub hands out each room with all its custom properties; PUN's lobby list carries
        // only the properties named in RoomOptions.customRoomPropertiesForLobby, which nothing
        // here reads.
        return connected ? rooms.Where(r => r.visible && r.playerCount > 0).ToArray<RoomInfo>() : new RoomInfo[0];
    }

    /// <summary>
    /// typedLobby is ignored in this stub, so every room lands in one list; in PUN it picks the
    /// lobby that lists the room.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, object typedLobby)
    {
        RoomOptions options = roomOptions ?? new RoomOptions();
        return Join(() =>
        {
            string name = roomName ?? Guid.NewGuid().ToString("N");
            if (FindRoom(name) != null)
            {
                Send("OnPhotonCreateRoomFailed", (object)new object[] { 1, "A game with that name exists." });
                return;
            }
            Room created = new Room(name, options.maxPlayers, options.customRoomProperties);
            rooms.Add(created);
            created.masterId = player.ID;
            Enter(created);
        });
    }

    public static bool JoinRoom(string roomName)
    {
        return Join(() =>
        {
            Room target = FindRoom(roomName);
            string error = target == null ? "Game does not exist." : !target.open ? "Game closed." : target.IsFull ? "Game full." : null;
            if (error != null)
            {
                Send("OnPhotonJoinRoomFailed", (object)new object[] { 2, error });
                return;
            }
            Enter(target);
        });
    }

    // The first open, visible, not full room whose properties equal every filter value (numbers by value).
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, int expectedMaxPlayers)
    {
        return Join(() =>
        {
            Room target = rooms.FirstOrDefault(r => r.open && r.visible && !r.IsFull
                && (expectedMaxPlayers <= 0 || r.maxPlayers == expectedMaxPlayers)
                && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(f => Same(r.customProperties[f.Key], f.Value))));
            if (target == null)
            {
                Send("OnPhotonRandomJoinFailed", (object)new object[] { 3, "No match found." });
                return;
            }
            Enter(target);
        });
    }

    public static bool LeaveRoom()
    {
        if (room == null)
        {
            return false;
        }
        Post(() =>
        {
            if (room == null)
            {
                return;
            }
            ExitRoom();
            // Only OnLeftRoom is sent here; in PUN leaving also takes the client back to the
            // master server, so OnConnectedToMaster or OnJoinedLobby follows.
            Send("OnLeftRoom");
        });
        return true;
    }

    public static void LoadLevel(string levelName)
    {
        levelLoading = true;
        EnsurePump();
        UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
    }

    public static int GetPing()
    {
        // Always 0 in this stub; PUN gives the measured round-trip time to the server in
        // milliseconds.
        return 0;
    }

    // ---- inside the stand-in ----

    static bool Join(Action onServer)
    {
        if (!connected || room != null || joining)
        {
            return false;
        }
        joining = true;
        Post(() =>
        {
            joining = false;
            if (connected && room == null)
            {
                onServer();
            }
        });
        return true;
    }

    static void Enter(Room target)
    {
        target.players.Add(player);
        room = target;
        insideLobby = false;
        roomListChanged = true;
        Send("OnJoinedRoom");
    }

    static void ExitRoom()
    {
        Room left = room;
        room = null;
        left.Remove(player);
    }

    internal static void Drop()
    {
        if (room != null)
        {
            ExitRoom();
        }
        insideLobby = joining = joiningLobby = false;
        connectionState = ConnectionState.Disconnected;
    }

    internal static Room FindRoom(string roomName)
    {
        return rooms.FirstOrDefault(r => r.name == roomName);
    }

    static bool Same(object a, object b)
    {
        if (a == null || b == null)
        {
            return a == b;
        }
        if (IsInteger(a) && IsInteger(b))
        {
            return Convert.ToInt64(a) == Convert.ToInt64(b);
        }
        return a.Equals(b);
    }

    static bool IsInteger(object value)
    {
        return value is Enum || value is int || value is long || value is short || value is byte;
    }

    internal static void Send(string message, params object[] args)
    {
        Engine.Broadcast(message, args);
    }

    internal static void Post(Action action)
    {
        queue.Enqueue(action);
        EnsurePump();
    }

    // Runs an RPC here at once, or after the ones still waiting so they keep their order.
    internal static void RunLocal(PhotonView view, string method, object[] args, PhotonPlayer sender)
    {
        if (queueRunning && pendingRpcs == 0)
        {
            PhotonView.Execute(view, method, args, sender);
            return;
        }
        pendingRpcs++;
        Post(() =>
        {
            pendingRpcs--;
            if (view != null)
            {
                PhotonView.Execute(view, method, args, sender);
            }
        });
    }

    static void EnsurePump()
    {
        if (pump == null)
        {
            GameObject go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            pump = go.AddComponent<PhotonMono>();
        }
    }

    internal static bool IsPump(PhotonMono candidate)
    {
        return ReferenceEquals(candidate, pump);
    }

    internal static void LevelLoaded()
    {
        levelLoading = false;
    }

    // Each frame: what was queued before this frame, then the lobby list, then view serialization.
    internal static void Pump(float deltaTime)
    {
        for (int count = queue.Count; count > 0 && queue.Count > 0 && queueRunning && !levelLoading; count--)
        {
            queue.Dequeue()();
        }
        if (!queueRunning || levelLoading)
        {
            return;
        }
        if (roomListChanged && insideLobby)
        {
            roomListChanged = false;
            Send("OnReceivedRoomListUpdate");
        }
        serializeTimer += deltaTime;
        if (serializeTimer >= 0.099f && room != null)
        {
            serializeTimer = 0f;
            foreach (PhotonView view in Engine.AllComponents<PhotonView>())
            {
                view.Serialize(isMasterClient, masterClient);
            }
        }
    }

    internal static void Reset()
    {
        queue.Clear();
        rooms.Clear();
        room = null;
        connectionState = ConnectionState.Disconnected;
        insideLobby = joining = joiningLobby = levelLoading = roomListChanged = false;
        queueRunning = true;
        pendingRpcs = 0;
        serializeTimer = 0f;
        player.name = string.Empty;
        player.customProperties.Clear();
    }
}

// The hidden pump: kept across scene loads, delivers the queue each frame.
internal class PhotonMono : MonoBehaviour
{
    private void Update()
    {
        if (!PhotonNetwork.IsPump(this))
        {
            Destroy(gameObject);
            return;
        }
        PhotonNetwork.Pump(Time.deltaTime);
    }

    private void OnLevelWasLoaded(int level)
    {
        if (PhotonNetwork.IsPump(this))
        {
            PhotonNetwork.LevelLoaded();
        }
    }
}
