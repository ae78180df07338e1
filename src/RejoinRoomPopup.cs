/*
 * Asks whether to rejoin a given room. The popup is found lazily or registered in Init; Open
 * stores the room, and Join enters it by name and then closes.
 */
using CalnoBex;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class RejoinRoomPopup : UguiWindow
{
	private RoomInfo roomInfo;

	public Text insideText;

	protected static RejoinRoomPopup _instance = null;
	public static RejoinRoomPopup instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<RejoinRoomPopup>();
				if (_instance == null)
				{
					Debug.LogWarning("Didn't find a object of type " + typeof(RejoinRoomPopup).Name + "!");
				}
			}
			return _instance;
		}
	}

	public override void Init()
	{
		_instance = this;
	}

	public void Open(RoomInfo ri)
	{
		roomInfo = ri;
		Open();

		// Set after Open, so the text is filled even on a freshly opened popup.
		insideText.text = LocalizationHelper.LocalizedFormat("REJOIN_ROOM_TEXT", roomInfo.name);
	}

	public void Join()
	{
		PhotonNetwork.JoinRoom(roomInfo.name);
		Close();
	}
}
