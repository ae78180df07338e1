/*
 * Tracks the online status of friends and game invites sent as private chat messages. After chat
 * logs in, or when the friend list changes after login or a profile switch, every friend is reset
 * to Offline and sent to ChatController as the status watchlist. Later status updates overwrite
 * the matching entries. Invites are pipe-separated messages: sending one records Invited, an
 * incoming Reject marks Rejected, and the player joining the Photon room marks Joined. These
 * states last until ResetInviteStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BitStrap;
using UnityEngine;

public class InviteController : Singleton<InviteController>
{
	#region Data

	[Serializable]
	public class FriendEntry
	{
		public string profileId;
		public PlayerStatus status;

		public FriendEntry(string profileId, PlayerStatus status)
		{
			this.profileId = profileId;
			this.status = status;
		}
	}

	/// <summary>
	/// Values travel as chat status ints through ChatController.SetStatus and are cast back in
	/// OnStatusUpdate, so both sides must use the same numbers.
	/// </summary>
	public enum PlayerStatus
	{
		Offline = 0,
		Limbo = 1,
		Online = 2,
		InGame = 3
	}

	public enum InviteStatus
	{
		Invited,
		Rejected,
		Joined,
		None
	}

	#endregion

	#region Variables

	public List<FriendEntry> friendsStatus = new List<FriendEntry>();
	private Dictionary<string, InviteStatus> inviteStatuses = new Dictionary<string, InviteStatus>();

	#endregion

	#region Unity callbacks
	void Start()
	{
		Singleton<BraincloudAuthenticator>.Instance.onLoginComplete.Register(HookCallbacks);
		Singleton<BraincloudAuthenticator>.Instance.onProfileSwitch.Register(HookCallbacks);
		ChatController.instance.onChatLogin.Register(SetWatchlist);
	}
	#endregion

	#region Private methods
	private void HookCallbacks()
	{
		PlayerProfile.ActiveProfile.onFriendListUpdated.Register(SetWatchlist);
	}

	private void SetWatchlist()
	{
		// If chat cannot send yet, onChatLogin calls this again after chat connects.
		if(ChatController.instance.chatClient == null || !ChatController.instance.chatClient.CanChat)
		{
			return;
		}

		Debug.Log("Setting watchlist");
		// Every friend restarts as Offline, so known statuses are lost until updates arrive.
		friendsStatus = PlayerProfile.ActiveProfile.friends.Select(
			x => new FriendEntry(x.playerId, PlayerStatus.Offline)
		).ToList();

		ChatController.instance.SetStatusUpdateWatchlist(
			PlayerProfile.ActiveProfile.friends.Select(x => x.playerId).ToList()
		);
	}

	public void OnPrivateMessage(string sender, object message, string channelName)
	{
		// A payload that is not a string makes this cast throw.
		string content = (string)message;
		string[] split = content.Split('|');
		if (split.Length == 0)
		{
			return;
		}

		switch (split[0])
		{
			case "Invite":
				if (split.Length < 3)
				{
					return;
				}

				// For "Invite|P|R", P is the name shown and R the room; the chat sender id is
				// passed to the popup as well.
				string senderName = split[1];
				string room = split[2];

				if(GameInvitePopup.instance != null)
				{
					GameInvitePopup.instance.Open(senderName, room, sender);
				}
				break;

			case "Reject":
				if(split.Length < 2)
				{
					return;
				}

				// The id comes from the message body, not the chat sender, and only ids already
				// invited are updated.
				string from = split[1];

				if(inviteStatuses.ContainsKey(from))
				{
					inviteStatuses[from] = InviteStatus.Rejected;
				}
				break;
		}
	}

	public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
	{
		FriendEntry entry = friendsStatus.FirstOrDefault(x => x.profileId == user);
		if(entry == null)
		{
			return;
		}

		entry.status = (PlayerStatus)status;

		Debug.LogFormat("Friend status updated. {0} is now {1}", entry.profileId, entry.status);
	}

	public List<string> InvitableFriends()
	{
		// Friends who are InGame are left out, as are those with no status update yet.
		return friendsStatus.Where(x => x.status == PlayerStatus.Online).Select(x => x.profileId).ToList();
	}

	public void SendInvite(string id)
	{
		if (!PhotonNetwork.connected || PhotonNetwork.room == null)
		{
			return;
		}

		string playerName = PlayerProfile.ActiveProfile.playerName;
		string room = PhotonNetwork.room.name;

		string content = string.Format("Invite|{0}|{1}", playerName, room);
		// Overwrites any earlier status for this id, including Rejected.
		inviteStatuses[id] = InviteStatus.Invited;

		ChatController.instance.SendPrivate(id, content);
	}

	public InviteStatus GetInviteStatus(string playerId)
	{
		if(inviteStatuses.ContainsKey(playerId))
		{
			return inviteStatuses[playerId];
		}
		else
		{
			return InviteStatus.None;
		}
	}

	//Mark a player's invite as joined once that player joins the room
	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		// Matches only when Photon player names equal the ids passed to SendInvite.
		string pId = player.name;
		if(inviteStatuses.ContainsKey(pId))
		{
			inviteStatuses[pId] = InviteStatus.Joined;
		}
	}

	public void ResetInviteStatus()
	{
		inviteStatuses.Clear();
	}
	#endregion
}
