/*
 * Rebuilds the lobby's room list on every Photon room list update, and when the ranked or regular
 * filter is switched on. Rows are pooled by room name. Each rebuild hides all rows, then
 * reactivates or creates one for each room that passes the filters. It alternates row backgrounds
 * and tells each row whether the player's rank allows joining. Rows for rooms that disappear stay
 * hidden and are not destroyed.
 */
using System.Collections.Generic;
using BitStrap;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class LobbyRoomList : Photon.PunBehaviour
{
  public LobbyRoomListEntry prefab;
  public Transform entryParent;
  public Text playerCount;
  public Toggle rankedToggle;
  public Toggle regularToggle;
  public GameObject rankedHeader;
  public bool hasRankedPlay;

  List<LobbyRoomListEntry> entries = new List<LobbyRoomListEntry>();

  void Start()
  {
    rankedToggle.onValueChanged.AddListener(OnTypeSelectionChanged);
    regularToggle.onValueChanged.AddListener(OnTypeSelectionChanged);
    rankedHeader.SetActive(hasRankedPlay);

    if (PhotonNetwork.insideLobby)
    {
      OnReceivedRoomListUpdate();
    }
    else
    {
      PhotonNetwork.JoinLobby();
      OnReceivedRoomListUpdate();
    }
  }

  void OnTypeSelectionChanged(bool v)
  {
    // Reacts only when a toggle turns on; a toggle turning off does not rebuild the list.
    if (!v)
      return;
    OnReceivedRoomListUpdate();
  }

  void Update()
  {
    playerCount.text = LocalizationHelper.LocalizedFormat("NUMBER_OF_PLAYERS", StringHelper.ToStringSmart(PhotonNetwork.countOfPlayers, "{0}"));
  }

  public override void OnReceivedRoomListUpdate()
  {
    var rooms = PhotonNetwork.GetRoomList();

    foreach (var entry in entries)
    {
      entry.gameObject.SetActive(false);
    }

    var isEven = true;
    var myRank = PlayerProfile.ActiveProfile.RoomRank;

    foreach (var ri in rooms)
    {
      var joinable = true;

      var rank = (Lobby.RoomRank)(int)ri.customProperties["rr"];

      // Rooms above the player's rank stay listed but are marked unjoinable.
      if (rank > myRank)
      {
        joinable = false;
      }

      // When ranked play is enabled and the ranked filter is on, unranked rooms are skipped.
      if (hasRankedPlay && rank == Lobby.RoomRank.Unranked && rankedToggle.isOn)
      {
        continue;
      }

      // With the regular filter on, every ranked room is skipped.
      if (rank != Lobby.RoomRank.Unranked && regularToggle.isOn)
      {
        continue;
      }

      var entry = entries.FirstOrDefault(re => re.myRoomInfo.name == ri.name);
      if (entry == null)
      {
        entry = Instantiate(prefab);
        entry.transform.SetParent(entryParent);
        entry.transform.localScale = Vector3.one;
        entries.Add(entry);
      }

      entry.gameObject.SetActive(true);
      entry.background.gameObject.SetActive(isEven);
      // Striping alternates only across shown rows, so skipped rooms do not break the pattern.
      isEven = !isEven;
      entry.Setup(ri, joinable);
    }
  }
}
