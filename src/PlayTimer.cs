// <summary>PlayTimer Class</summary>
using BitStrap;
using UnityEngine;

/// <summary>
/// PlayTimer. Triggers auto play.
/// </summary>
public class PlayTimer : Singleton<PlayTimer>
{
    public PhotonView photonView;
    /// <summary>CurrentPlayTime</summary>
    public float CurrentPlayTime { get { return this.currentPlayTimer; } }

    /// <summary>CurrentPlayTimeRatio</summary>
    public float CurrentPlayTimeRatio { get { return Mathf.Clamp01(this.currentPlayTimer / this.matchTimer); } }

    /// <summary>KingdomChoiceTimer</summary>
    public float kingdomChoiceTimer = 15.0f;

    /// <summary>SlowGameTimePerPlay</summary>
    public float slowGameTimePerPlay = 10.0f;

    /// <summary>FastGameTimePerPlay</summary>
    public float fastGameTimePerPlay = 5.0f;

    /// <summary>
    /// Seconds left in the current timer, or -1 when no timer runs. `Update` counts down only while
    /// this is positive.
    /// </summary>
    private float currentPlayTimer = -1.0f;
    /// <summary>
    /// Time per play for this match, chosen in `Start`, and the denominator of
    /// `CurrentPlayTimeRatio`. A 15 s kingdom timer against a 5 s match time starts at a clamped
    /// ratio of 1.
    /// </summary>
    private float matchTimer = 0.0f;
    private TrixNetworker trixNetworker;

    /// <summary>
    /// CurrentPlayer
    /// </summary>
    public TrixPlayer CurrentPlayer { get
    {
        // Once a game exists, `currentPlayerIndex` must be in 0..3; -1 would throw.
        return (this.trixNetworker.game == null) ?
            null : this.trixNetworker.game.players[this.currentPlayerIndex];
    } }
    /// <summary>
    /// CurrentPlayerIndex
    /// </summary>
    public int currentPlayerIndex = -1;

    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
        // Kingdom choice starts the longer timer and a chosen kingdom cancels it. Turns start the
        // match timer and real plays cancel it. Only a room speed `s` of `Fast` picks the fast
        // time; any other value picks the slow time.
        this.trixNetworker = this.GetComponent<TrixNetworker>();
        if (this.photonView == null)
        {
            this.photonView = this.GetComponent<PhotonView>();
        }

        this.trixNetworker.onKingdomChoice += this.RunKingdomChoiceTimer;
        this.trixNetworker.onKingdomChosen += this.CancelTimer;

        this.trixNetworker.onTrixPlayerTurn += this.RunTimer;
        this.trixNetworker.onTrixCardPlayed += this.DoCancel;

        this.trixNetworker.onComplexPlayerTurn += this.RunTimer;
        this.trixNetworker.onComplexCardPlayed += this.DoCancel;
        var roomGameSpeed = (string)PhotonNetwork.room.customProperties["s"];

        this.matchTimer = (roomGameSpeed == "Fast") ? this.fastGameTimePerPlay : this.slowGameTimePerPlay;
    }

    /// <summary>
    /// Only a real play cancels the timer.
    /// </summary>
    private void DoCancel(TrixPlayer p, PlayableCard c, bool realPlay)
    {
        if (realPlay)
        {
            this.CancelTimer();
        }
    }

    /// <summary>
    /// The master sends the start through the server to all clients, itself included, so everyone
    /// starts from the same message.
    /// </summary>
    private void RunKingdomChoiceTimer(TrixPlayer player)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        this.photonView.RPC("StartTimer", PhotonTargets.AllViaServer, player.playerIndex, this.kingdomChoiceTimer);
    }

    private void RunTimer(TrixPlayer player)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        this.photonView.RPC("StartTimer", PhotonTargets.AllViaServer, player.playerIndex, this.matchTimer);
    }

    private void CancelTimer()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        this.photonView.RPC("CancelTimerRpc", PhotonTargets.AllViaServer);
    }

    /// <summary>
    /// A new joiner gets the time currently left. An idle timer is sent as -1 and stays idle.
    /// </summary>
    private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (PhotonNetwork.isMasterClient)
        {
            this.photonView.RPC("StartTimer", newPlayer, this.currentPlayerIndex, this.currentPlayTimer);
        }
    }

    [PunRPC]
    private void StartTimer(int playerIndex, float time)
    {
        this.currentPlayerIndex = playerIndex;
        this.currentPlayTimer = time - (PhotonNetwork.GetPing() / 1000.0f);
    }

    [PunRPC]
    private void CancelTimerRpc()
    {
        this.currentPlayTimer = -1.0f;
    }

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        if (this.currentPlayTimer > 0.0f)
        {
            this.currentPlayTimer -= Time.deltaTime;
            if (this.currentPlayTimer <= 0.0f && PhotonNetwork.isMasterClient)
            {
                var player = TrixGameView.Instance.players[TrixGameView.Instance.PlayerToIndex(this.CurrentPlayer)];
                this.currentPlayerIndex = -1;
                player.ForceRandomPlay();
            }
        }
    }
}
