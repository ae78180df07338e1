// <summary>PartnerSelectionController Class</summary>
using BitStrap;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>PartnerSelectionController</summary>
public class PartnerSelectionController : Singleton<PartnerSelectionController>, IPunObservable
{
    /// <summary>
    /// Length of the selection phase in seconds.
    /// </summary>
    public float partnerSelectionTime = 20.0f;
    /// <summary>
    /// Rounds up for display: a counter of 4.3 shows 5, and a counter of 0 shows 1.
    /// </summary>
    public int TimeLeft
    {
        get
        {
            return (int)(this.counter) + 1;
        }
    }

    public PhotonView photonView;
    /// <summary>
    /// For each seat, the seat it has invited, or -1. An accepted invite makes the target's entry
    /// point back, which forms the mutual pair that `EndSelectionRPC` looks for. The owner streams
    /// this array to the other clients.
    /// </summary>
    private List<int> pendingInvites;
    /// <summary>
    /// 0 means selection has not started yet, a positive value is the time left and -1 means
    /// selection has ended. The RPC handlers ignore calls once the value is negative.
    /// </summary>
    private float counter;
    private TrixNetworker trixNetworker;
    private NetworkedPlayerController networkedPlayerController;
    /// <summary>
    /// On an invited client, the player whose invite is on screen.
    /// </summary>
    private PhotonPlayer currentInviter;

    private void Start()
    {
        this.trixNetworker = this.GetComponent<TrixNetworker>();
        this.networkedPlayerController = NetworkedPlayerController.Instance;
        if (this.photonView == null)
        {
            this.photonView = this.GetComponent<PhotonView>();
        }

        this.pendingInvites = new List<int> { -1, -1, -1, -1 };
    }

    /// <summary>
    /// Counts down on every client, but only the master ends the selection. Ending it sets the
    /// counter to -1, so the end RPC is sent once.
    /// </summary>
    private void Update()
    {
        if (this.counter > 0.0f)
        {
            this.counter -= Time.deltaTime;

            if (this.counter <= 0.0f && PhotonNetwork.isMasterClient)
            {
                this.photonView.RPC("EndSelectionRPC", PhotonTargets.All);
            }
        }
    }

    /// <summary>
    /// An invite from a player who leaves is refused on their behalf, so the master clears that
    /// invite.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer)
    {
        Debug.Log("PLAYER LEFT!");
        if (this.currentInviter == oldPlayer)
        {
            Debug.Log("REFUSING INVITE!");
            this.RefuseInvite(this.currentInviter);
        }
    }

    /// <summary>
    /// Only the master can start, and only while the counter is still 0, so selection runs at most
    /// once.
    /// </summary>
    public void StartPartnerSelection()
    {
        if (PhotonNetwork.isMasterClient && this.counter == 0.0f)
        {
            this.photonView.RPC("StartSelectionRPC", PhotonTargets.All);
        }
    }

    [PunRPC]
    private void StartSelectionRPC()
    {
        this.counter = this.partnerSelectionTime;
        PartnerSelectionView.Instance.Show();
    }

    [PunRPC]
    private void EndSelectionRPC()
    {
        this.counter = -1.0f;
        PartnerSelectionView.Instance.Hide();
        if (PhotonNetwork.isMasterClient)
        {
            var finished = false;
            var index1 = 0;
            var index2 = 1;

            Debug.Log("Looking for partners!");
            for (int i = 0; i < 4; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    if (j == i)
                    {
                        continue;
                    }
                    else if (this.pendingInvites[i] == j &&
                        this.pendingInvites[j] == i)
                    {
                        finished = true;
                        index1 = i;
                        index2 = j;
                        break;
                    }
                }

                if (finished)
                {
                    break;
                }
            }

            Debug.LogFormat("Found ? {0}, {1} <> {2}", finished, index1, index2);
            if (finished)
            {
                this.networkedPlayerController.SetPartners(index1, index2);
            }
            else
            {
                var indexes = new List<int> { 0, 1, 2, 3 };
                indexes.Shuffle();
                this.networkedPlayerController.SetPartners(indexes[0], indexes[1]);
            }
        }

        this.Invoke("StartGame", 0.5f);
    }

    private void StartGame()
    {
        TrixGameView.Instance.CreateGame();
    }

    /// <summary>
    /// Only the target's name is sent; the master takes the asker from the message sender.
    /// </summary>
    public void Ask(string playerName)
    {
        this.photonView.RPC("AskForPartnership", PhotonTargets.MasterClient, playerName);
    }

    [PunRPC]
    private void AskForPartnership(string targetName, PhotonMessageInfo info)
    {
        if (this.counter < 0.0f)
        {
            return;
        }

        var askerIndex = this.networkedPlayerController.players.IndexOf(info.sender.name);
        var targetIndex = this.networkedPlayerController.players.IndexOf(targetName);
        if (askerIndex == -1 || targetIndex == -1)
            return;

        var targetPlayer = PhotonNetwork.playerList.First(pl => pl.name == targetName);
        if (this.pendingInvites[targetIndex] != -1 ||
            this.pendingInvites.Contains(targetIndex))
        {
            return;
        }

        this.pendingInvites[askerIndex] = targetIndex;
        this.photonView.RPC("WaitForAnswer", info.sender);
        this.photonView.RPC("RequestAnswer", targetPlayer, info.sender);
    }

    [PunRPC]
    private void WaitForAnswer()
    {
        if (this.counter < 0.0f)
        {
            return;
        }

        PartnerSelectionView.Instance.WaitForAnswer();
    }

    [PunRPC]
    private void RequestAnswer(PhotonPlayer asker)
    {
        if (this.counter < 0.0f)
        {
            return;
        }

        this.currentInviter = asker;
        PartnerSelectionView.Instance.ReceivedInvite(asker);
    }

    [PunRPC]
    private void InviteAnswer(bool accepted, PhotonMessageInfo info)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        if (this.counter < 0.0f)
        {
            return;
        }

        var targetIndex = this.networkedPlayerController.players.IndexOf(info.sender.name);
        var askerIndex = this.pendingInvites.IndexOf(targetIndex);
        if (accepted)
        {
            this.pendingInvites[targetIndex] = askerIndex;
            this.photonView.RPC("EndSelectionRPC", PhotonTargets.All);
        }
        else if (askerIndex != -1)
        {
            var askerName = this.networkedPlayerController.players[askerIndex];
            var askerPlayer = PhotonNetwork.playerList.FirstOrDefault(pl => pl.name == askerName);
            this.pendingInvites[askerIndex] = -1;
            if (askerPlayer != null)
                this.photonView.RPC("InviteRefused", askerPlayer);
        }

        this.currentInviter = null;
    }

    [PunRPC]
    private void InviteRefused()
    {
        if (this.counter < 0.0f)
        {
            return;
        }

        PartnerSelectionView.Instance.Show();
    }

    /// <summary>
    /// Only the answer is sent, because the master works out the pair from the sender and
    /// `pendingInvites`.
    /// </summary>
    public void AcceptInvite(PhotonPlayer asker)
    {
        this.currentInviter = null;
        this.photonView.RPC("InviteAnswer", PhotonTargets.MasterClient, true);
    }

    public void RefuseInvite(PhotonPlayer asker)
    {
        this.currentInviter = null;
        this.photonView.RPC("InviteAnswer", PhotonTargets.MasterClient, false);
    }

    /// <summary>
    /// The owner writes the counter and then the four invites, and readers take them back in that
    /// same order. The casts on receive expect a float and then ints.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(this.counter);
            for (int i = 0; i < 4; ++i)
            {
                stream.SendNext(this.pendingInvites[i]);
            }
        }
        else
        {
            this.counter = (float)stream.ReceiveNext();
            for (int i = 0; i < 4; ++i)
            {
                this.pendingInvites[i] = (int)stream.ReceiveNext();
            }
        }
    }
}
