/*
 * Pre-game panel showing the room's player count out of four and a start button; it hides itself
 * at startup and when the main game begins, and asks the master client to start the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartGameUI : BitStrap.Singleton<StartGameUI> {

	public string startGameLocalizationKey;

	[Header("Components")]
	public Text startGameText;
	public GameObject startButton;

	// Use this for initialization
	void Start () {
		ForceSingletonInstance();

		gameObject.SetActive (false);

		BitStrap.Singleton<TrixGameView>.Instance.eventHandler.onMainGameBegin += this.Disable;
	}

	void OnEnable () {
	}

	public void Disable() {
		gameObject.SetActive (false);
	}

	void Update () {
		startGameText.text = LocalizationHelper.LocalizedFormat (startGameLocalizationKey
			,BitStrap.StringHelper.ToStringSmart (PhotonNetwork.room.playerCount, "{0}")
			,"4");
		// The button shows only with at least two players and no start attempt already pending.
		startButton.SetActive (PhotonNetwork.room.playerCount > 1
			&& ! BitStrap.Singleton<EarlyStart>.Instance.IsTryingToStart);
	}

	public void StartGame() {
		StartGamePopup.instance.requestedStart = true;
		BitStrap.Singleton<EarlyStart>.Instance.photonView.RPC ("RequestGameStart", PhotonTargets.MasterClient);
	}
}
