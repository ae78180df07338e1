using System.Linq;
using CalnoBex;
using BitStrap;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Show a game invite popup when we get one, and if necessary, do the connection cycle to join a game.
/// </summary>
public class GameInvitePopup : SingletonUguiWindow<GameInvitePopup>
{
	public const string InviteLocalizationKey = "GAME_INVITE/TEXT";
	public const string FailLocalizationKey = "GAME_INVITE/FAIL";

	public Text popupText;
	public Button yesButton;
	public Button noButton;

	public Button closeButton;

	private RoomInfo room;
	private bool joiningRoom;
	private string host;

	/// <summary>
	/// Only shows the popup if the named room is in the current room list; otherwise the invite is
	/// silently dropped and the previous room and host are kept.
	/// </summary>
	public void Open(string inviter, string roomName, string senderId)
	{
		host = senderId;
		room = PhotonNetwork.GetRoomList().FirstOrDefault(x => x.name == roomName);

		if (room != null)
		{
			yesButton.gameObject.SetActive(true);
			noButton.gameObject.SetActive(true);
			closeButton.gameObject.SetActive(false);
			
			Open();

			popupText.text = LocalizationHelper.LocalizedFormat(InviteLocalizationKey, inviter, roomName);
		}
	}

	public void Reject()
	{
		// Tells the inviting player, by private chat, that this player declined, as "Reject|"
		// followed by this player's name.
		PunSingleton<ChatController>.instance.SendPrivate(host, string.Format("Reject|{0}", PhotonNetwork.player.name));
		Close();
	}

	public void Join()
	{
		// The popup stays open after this; it closes only through OnJoinedRoom or shows the
		// failure text through OnPhotonJoinRoomFailed.
		PhotonNetwork.JoinRoom(room.name);
		joiningRoom = true;
		yesButton.gameObject.SetActive(false);
		noButton.gameObject.SetActive(false);
	}

	public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		// Join results for rooms joined from elsewhere are ignored unless this popup started the
		// join.
		if (!joiningRoom)
		{
			return;
		}
		joiningRoom = false;
		closeButton.gameObject.SetActive(true);
		popupText.text = LocalizationHelper.Localized(FailLocalizationKey);
	}

	public void OnJoinedRoom()
	{
		if (!joiningRoom)
		{
			return;
		}
		joiningRoom = false;
		Close();
	}
	
	// Testing purposes
#if UNITY_EDITOR
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.U))
		{
			Open("TestPlayer", "TestPlayer", "TestPlayer");
		}
	}
#endif
}
