// Stand-in for the networking SDK's data types (a game's server is not rebuilt; one local client):
// players, rooms and their properties, RPC targets and info, the serialization stream, enums.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    // Property table: a missing key reads as null.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }

        internal void Merge(Hashtable other)
        {
            if (other == null)
            {
                return;
            }
            foreach (KeyValuePair<object, object> pair in other)
            {
                base[pair.Key] = pair.Value;
            }
        }
    }

    public enum DebugLevel
    {
        WARNING = 2
    }
}

public enum ConnectionState
{
    Disconnected, Connecting, Connected, Disconnecting
}

public enum DisconnectCause
{
}

public enum PhotonTargets
{
    All, MasterClient, AllViaServer
}

[System.AttributeUsage(System.AttributeTargets.Method)]
public class PunRPC : System.Attribute
{
}

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public class PhotonMessageInfo
{
    public readonly PhotonPlayer sender;

    public PhotonMessageInfo(PhotonPlayer sender)
    {
        this.sender = sender;
    }
}

// Values written in order by the owner of a view and read back in the same order.
public class PhotonStream
{
    public readonly bool isWriting;
    private readonly List<object> data;
    private int readIndex;

    internal PhotonStream(bool isWriting, List<object> data)
    {
        this.isWriting = isWriting;
        this.data = data;
    }

    public void SendNext(object value)
    {
        data.Add(value);
    }

    public object ReceiveNext()
    {
        return data[readIndex++];
    }
}

// A client in a room; equal by ID (the local player is always ID 1).
public class PhotonPlayer
{
    public readonly int ID;
    public readonly bool isLocal;
    public string name;
    public Hashtable customProperties = new Hashtable();

    internal PhotonPlayer(bool isLocal, int id, string name)
    {
        this.isLocal = isLocal;
        ID = id;
        this.name = name;
    }

    public bool isMasterClient
    {
        get { return PhotonNetwork.room != null && PhotonNetwork.room.masterId == ID; }
    }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        customProperties.Merge(propertiesToSet);
    }

    public static bool operator ==(PhotonPlayer a, PhotonPlayer b)
    {
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
        {
            return ReferenceEquals(a, b);
        }
        return a.ID == b.ID;
    }

    public static bool operator !=(PhotonPlayer a, PhotonPlayer b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        PhotonPlayer other = obj as PhotonPlayer;
        return !ReferenceEquals(other, null) && other.ID == ID;
    }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return name;
    }
}

// A room as the lobby lists it. The list hands out the live rooms, so property changes show at once.
public class RoomInfo
{
    public string name;
    public int maxPlayers;
    public bool open = true;
    public bool visible = true;
    public Hashtable customProperties = new Hashtable();
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterId;

    public int playerCount
    {
        get { return players.Count; }
    }

    internal bool IsFull
    {
        get { return maxPlayers > 0 && players.Count >= maxPlayers; }
    }
}

public class Room : RoomInfo
{
    internal Room(string name, int maxPlayers, Hashtable properties)
    {
        this.name = name;
        this.maxPlayers = maxPlayers;
        customProperties.Merge(properties);
    }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        customProperties.Merge(propertiesToSet);
        PhotonNetwork.roomListChanged = true;
    }

    internal PhotonPlayer Find(int id)
    {
        return players.FirstOrDefault(p => p.ID == id);
    }

    // Takes a player out; the lowest ID left becomes master if the master went. Empty rooms close.
    internal bool Remove(PhotonPlayer player)
    {
        players.Remove(player);
        bool switched = player.ID == masterId && players.Count > 0;
        if (switched)
        {
            masterId = players.Min(p => p.ID);
        }
        if (players.Count == 0)
        {
            PhotonNetwork.rooms.Remove(this);
        }
        PhotonNetwork.roomListChanged = true;
        return switched;
    }
}

public class RoomOptions
{
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
    public int maxPlayers;
}
