/*
 * Drives the multiplayer lobby over Photon PUN. Start connects if disconnected and joins the
 * lobby. Room list updates enable quickplay, and the first list offers to rejoin a room that names
 * this player. Quickplay and CreateRoom use matching custom properties, and a failed random join
 * falls back to creating a room. Joining a room records its name in previousRoom, loads the
 * "Multi" scene and leaves the lobby; a disconnect returns to "Menu" unless the app is quitting.
 */
using System.Collections;
using BitStrap;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Lobby : Photon.PunBehaviour
{
  protected static Lobby _instance;
  public static Lobby instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = (Lobby)FindObjectOfType(typeof(Lobby));
        if (_instance == null)
        {
          Debug.LogWarning("Didn't find a object of type " + typeof(Lobby).Name + "!");
        }
      }
      return _instance;
    }
  }

  public string gameVersion;
  public Button quickplayButton;
  public GameObject previousGameButton;
  public GameObject profileButton;
  public GameObject lobbyPanel;
  public GameObject adsSpacer;

  public enum RoomRank
  {
    /// <summary>
    /// Ordered from lowest to highest rank. The room list compares these values with "&gt;" to
    /// block rooms above the player's rank.
    /// </summary>
    Unranked, Beginner, Intermediate, Professional, Master
  }

  /// <summary>
  /// Static so it survives scene loads. Update shows the previous-game button while that room is
  /// still listed with a free seat and is open and visible.
  /// </summary>
  public static string previousRoom = null;

  void Start()
  {
    if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
    {
      // The panel stays hidden until connected; Update shows it again once
      // PhotonNetwork.connectedAndReady is true.
      lobbyPanel.SetActive(false);
      PhotonNetwork.playerName = PlayerProfile.ActiveProfile.id;
      PhotonNetwork.ConnectUsingSettings(Singleton<GameConfigurations>.Instance.gameVersion);
    }

    if (PhotonNetwork.insideLobby)
    {
      OnReceivedRoomListUpdate();
    }
    else
    {
      PhotonNetwork.JoinLobby();
      // Called right away to fill the UI from the cached list. Because the lobby is not joined
      // yet, firstRoomUpdate stays true and the rejoin check runs on the next update.
      OnReceivedRoomListUpdate();
    }

    if (adsSpacer != null)
    {
      adsSpacer.SetActive(Singleton<AdsController>.Instance.HasBottomBanner());
    }

    Singleton<InterstitialsController>.Instance.EnteredLobby();
  }

  void Update()
  {
    lobbyPanel.SetActive(PhotonNetwork.connectedAndReady);
    var room = PhotonNetwork.GetRoomList().FirstOrDefault(r => r.name == previousRoom);

    previousGameButton.SetActive(room != null && room.playerCount < room.maxPlayers && room.open && room.visible);
  }

  public void Quickplay()
  {
    var hashtable = new Hashtable();
    // As expected properties, these make a random join match only rooms whose "pw" is empty and
    // whose "rr" equals the player's rank, with up to four players.
    hashtable["pw"] = string.Empty;
    hashtable["rr"] = (int)PlayerProfile.ActiveProfile.RoomRank;
    AnalyticsController.OnQuickplay();
    PhotonNetwork.JoinRandomRoom(hashtable, 4);
  }

  public void CreateRoom(string roomName, string password, string gameSpeed, string gameMode, bool ranked)
  {
    var options = new RoomOptions();

    options.customRoomProperties = new Hashtable();
    options.customRoomProperties["s"] = gameSpeed;
    options.customRoomProperties["m"] = gameMode;
    options.customRoomProperties["st"] = string.Empty;
    options.customRoomProperties["pw"] = password;
    // Unranked rooms store 0, and ranked rooms store the creator's own rank.
    options.customRoomProperties["rr"] = (int)(ranked ? PlayerProfile.ActiveProfile.RoomRank : RoomRank.Unranked);

    // These keys are visible in the lobby room list. "np" and "pl" are not set here, but room list
    // entries read them and assume one player when "np" is absent.
    options.customRoomPropertiesForLobby = new string[] { "s", "m", "st", "pw", "rr", "np", "pl" };

    options.maxPlayers = 4;

    if (string.IsNullOrEmpty(roomName))
    {
      // Random.Range with int bounds excludes the maximum, so names run from "R000000" to
      // "R999998"; for example, 4217 gives "R004217".
      roomName = string.Format("R{0:000000}", Random.Range(0, 999999));
    }

    AnalyticsController.OnCreatedRoom(gameMode, gameSpeed);
    PhotonNetwork.CreateRoom(roomName, options, null);
  }

  public void CreateRoom()
  {
    CreateRoomPopup.instance.Open();
  }

  public void Disconnect()
  {
    PhotonNetwork.Disconnect();
  }

  public void OpenLeaderboard()
  {
    Singleton<LeaderboardView>.Instance.Open();
  }

  public void OpenProfile()
  {
    Singleton<PlayerProfileWindow>.Instance.OpenOwnProfile();
  }


  #region Overriden photon stuff

  public override void OnConnectedToMaster()
  {
    Debug.Log("Connected to master!");
    PhotonNetwork.JoinLobby();
  }

  public override void OnLeftLobby()
  {
    Debug.Log("Left Lobby!");
  }

  public override void OnLeftRoom()
  {
    Debug.Log("Left Room!");
  }

  public override void OnReceivedRoomListUpdate()
  {
    Debug.Log("ReceivedRoomList!");
    quickplayButton.interactable = true;

    // Only the first list received after entering the lobby is scanned. The first room whose "pl"
    // array contains this player's name opens the rejoin popup.
    if (firstRoomUpdate)
    {
      var rooms = PhotonNetwork.GetRoomList();
      foreach (var room in rooms)
      {
        string[] playerIds = (string[])room.customProperties["pl"];
        if (playerIds != null && playerIds.Any(x => x == PhotonNetwork.playerName))
        {
          RejoinRoomPopup.instance.Open(room);
          break;
        }
      }
    }
    // Stays true until a list arrives while inside the lobby, so the early call from Start does
    // not use up the check.
    firstRoomUpdate = !PhotonNetwork.insideLobby;
  }

  public override void OnJoinedLobby()
  {
    Debug.Log("OnJoinedLobby!");
    Singleton<EloController>.Instance.ModifyElo(0);
  }

  public override void OnJoinedRoom()
  {
    previousRoom = PhotonNetwork.room.name;
    Debug.Log("Joined room " + PhotonNetwork.room.name);
    PhotonNetwork.LoadLevel("Multi");
    PhotonNetwork.LeaveLobby();

    Singleton<InviteController>.Instance.ResetInviteStatus();
  }

  public override void OnConnectedToPhoton()
  {
    Debug.Log("Connected to Photon!");
    PlayerProfile.ActiveProfile.SetPhotonProperties();
  }

  public override void OnDisconnectedFromPhoton()
  {
    Debug.Log("DC from Photon!");
    // OnApplicationQuit sets this flag, so shutting down does not trigger a scene load.
    if (!isQuitting)
    {
      SceneManager.LoadScene("Menu");
    }
  }

  public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
  {
    Debug.Log("Couldn't find a game to join, creatin instead...");
    // Creates a room from the create popup's stored name, password and toggle selections.
    CreateRoomPopup.instance.Create();
  }

  public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
  {

  }

  public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
  {

  }

  bool isQuitting;
  public void OnApplicationQuit()
  {
    isQuitting = true;
  }

  bool firstRoomUpdate = true;
  #endregion
}
