/*
 * Shows one room in the lobby list and joins it. Setup caches the room, its password, its rank and
 * whether the player may join. Update re-reads the room's custom properties every frame for
 * status, speed, mode, player count and name. JoinRoom stops low-rank players with a popup and
 * joins unlocked rooms directly. Locked rooms go through EnterPasswordPopup, with CheckPassword as
 * the callback.
 */
using BitStrap;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class LobbyRoomListEntry : MonoBehaviour
{
  public Image background;
  public Text statusText;
  public Text speedText;
  public Text gameTypeText;
  public Text nameText;
  public Text rankText;
  public Text playerCountText;
  public Image lockedRoomImage;
  public Button joinButton;

  public RoomInfo myRoomInfo;

  private string password;
  Lobby.RoomRank rank;

  public void JoinRoom()
  {
    if (!joinable)
    {
      CalnoBex.SingletonUguiWindow<NotEnoughRankPopup>.instance.Open();
      return;
    }

    if (string.IsNullOrEmpty(password))
    {
      PhotonNetwork.JoinRoom(myRoomInfo.name);
    }
    else
    {
      Singleton<EnterPasswordPopup>.Instance.Show(CheckPassword);
    }
  }

  void CheckPassword(string pw)
  {
    // Compares the typed text with the room's "pw" property. A match joins and closes the popup;
    // anything else switches the popup to its wrong-password view and leaves it open.
    if (pw == password)
    {
      PhotonNetwork.JoinRoom(myRoomInfo.name);
      Singleton<EnterPasswordPopup>.Instance.Close();
    }
    else
    {
      Singleton<EnterPasswordPopup>.Instance.WrongPassword();
    }
  }

  bool joinable;

  public void Setup(RoomInfo ri, bool joinable)
  {
    myRoomInfo = ri;
    // A finished room hides its own row, even though the list activated the row just before
    // calling Setup.
    if ((string)ri.customProperties["st"] == "finished")
    {
      gameObject.SetActive(false);
    }
    password = (string)ri.customProperties["pw"];
    rank = (Lobby.RoomRank)(int)ri.customProperties["rr"];
    lockedRoomImage.enabled = !string.IsNullOrEmpty(password);
    this.joinable = joinable;

    string rankText = string.Empty;
    // Maps the rank to a localization term; for example, Beginner becomes "ROOM/BEGINNER". An
    // unmatched value leaves the term empty.
    switch (rank)
    {
      case Lobby.RoomRank.Unranked:
        rankText = "ROOM/UNRANKED";
        break;
      case Lobby.RoomRank.Beginner:
        rankText = "ROOM/BEGINNER";
        break;
      case Lobby.RoomRank.Intermediate:
        rankText = "ROOM/INTERMEDIATE";
        break;
      case Lobby.RoomRank.Professional:
        rankText = "ROOM/PROFESSIONAL";
        break;
      case Lobby.RoomRank.Master:
        rankText = "ROOM/MASTER";
        break;
    }
    this.rankText.text = LocalizationManager.GetTermTranslation(rankText);
  }

  void Update()
  {
    var status = (string)myRoomInfo.customProperties["st"];
    string speed = (string)myRoomInfo.customProperties["s"];
    string gameType = (string)myRoomInfo.customProperties["m"];
    string[] playerIds = (string[])myRoomInfo.customProperties["pl"];

    // When "np" is missing, one player is assumed. An unparsable value makes TryParse set the
    // count to 0.
    string playerCountString = myRoomInfo.customProperties.ContainsKey("np") ? myRoomInfo.customProperties["np"].ToString() : "1";
    int playerCount = 1;
    int.TryParse(playerCountString, out playerCount);

    // Property values double as localization terms. For example, status "finished" becomes
    // "STATUS_FINISHED", and speed names are simply uppercased.
    var statusLocTag = ("status_" + status).ToUpperInvariant();
    var speedLocTag = speed.ToUpperInvariant();
    var gameTypeLocTag = gameType.ToUpperInvariant();

    statusText.text = LocalizationManager.GetTermTranslation(statusLocTag, true);
    speedText.text = LocalizationManager.GetTermTranslation(speedLocTag, true);
    gameTypeText.text = LocalizationManager.GetTermTranslation(gameTypeLocTag, true);

    this.playerCountText.text = string.Format("{0}/4", playerCount);

    // Only the part before the first '|' is shown; for example, "R004217|x" shows "R004217".
    CustomString roomName = myRoomInfo.name.Split('|')[0];
    nameText.text = roomName.String;

    bool playerInGame = playerIds != null && playerIds.Any(x => x == PhotonNetwork.playerName);

    // A full room still shows the join button to a player listed in "pl", so they can return to
    // their game.
    joinButton.gameObject.SetActive(playerCount < myRoomInfo.maxPlayers || playerInGame);

    // Full rooms move to the end of the list and other rooms to the front, and the sibling order
    // is updated every frame.
    if (playerCount == myRoomInfo.maxPlayers)
    {
      transform.SetAsLastSibling();
    }
    else
    {
      transform.SetAsFirstSibling();
    }
  }
}
