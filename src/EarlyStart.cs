/*
 * Runs a networked vote to start a game early, using Photon RPCs. RequestGameStart clears the
 * acceptance count and tells every client to open the start popup and begin the countdown. Each
 * AcceptEarlyStart adds one acceptance, and the game begins once the count matches the number of
 * named players. A rejection, or the countdown running out on the master client, cancels the vote
 * everywhere and shows the failure popup.
 */
using System.Linq;
using BitStrap;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EarlyStart : Singleton<EarlyStart>, IPunObservable
{
	public float earlyStartTimer = 20f;
	public PhotonView photonView;

	/// <summary>
	/// A positive value means a vote is running; -1 means no vote is running.
	/// </summary>
	private float timer = -1f;
	private TrixNetworker trixNetworker;
	private int numberOfPlayersThatAcceptedEarlyStart;

	public bool IsTryingToStart { get { return timer > 0; } }

	private void Start()
	{
		trixNetworker = GetComponent<TrixNetworker>();
		if (photonView == null)
			photonView = GetComponent<PhotonView>();
	}

	[PunRPC]
	private void RequestGameStart()
	{
		numberOfPlayersThatAcceptedEarlyStart = 0;
		photonView.RPC("TryEarlyStart", PhotonTargets.All);
	}

	[PunRPC]
	private void TryEarlyStart()
	{
		StartGamePopup.instance.Open();
		timer = earlyStartTimer;
	}

	[PunRPC]
	private void CancelEarlyStart(bool showPopup)
	{
		StartGamePopup.instance.Close();
		if (showPopup)
		{
			StartGameFailedPopup.instance.Open();
		}
		timer = -1;
	}

	[PunRPC]
	private void AcceptEarlyStart()
	{
		numberOfPlayersThatAcceptedEarlyStart++;
		// Null or empty names are empty seats and are not counted, so with three named players the
		// game begins on the third acceptance.
		if (numberOfPlayersThatAcceptedEarlyStart == Singleton<NetworkedPlayerController>.Instance.players.Count(p => !string.IsNullOrEmpty(p)))
		{
			trixNetworker.BeginGame();
			// False closes the start popup and stops the countdown without showing the failure
			// popup.
			CancelEarlyStart(false);
		}
	}

	[PunRPC]
	private void RejectEarlyStart()
	{
		numberOfPlayersThatAcceptedEarlyStart = 0;
		// This makes sure that all clients recieve the RPC to "reset" the popup
		photonView.RPC("CancelEarlyStart", PhotonTargets.All, true);
	}

	/// <summary>
	/// Unity Update function. Called every frame.
	/// </summary>
	private void Update()
	{
		if (timer > 0)
		{
			timer -= Time.deltaTime;
			// Only the master client sends the cancel, so one expiry sends one RPC instead of one
			// per client.
			if (timer <= 0 && PhotonNetwork.isMasterClient)
			{
				photonView.RPC("CancelEarlyStart", PhotonTargets.All, true);
			}
		}
	}

	/// <summary>
	/// Called by Photon to handle a serialization update.
	/// </summary>
	/// <param name="stream">Stream.</param>
	/// <param name="info">Info.</param>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			// Writes and reads must keep this order: count first, then timer.
			stream.SendNext(numberOfPlayersThatAcceptedEarlyStart);
			stream.SendNext(timer);
		}
		else
		{
			numberOfPlayersThatAcceptedEarlyStart = (int) stream.ReceiveNext();
			timer = (float) stream.ReceiveNext();
		}
		
	}
}
