/*
 * Routes play choices: multiplayer loads the lobby scene only when online, and single player first
 * offers any saved game.
 */
using CalnoBex;
using BitStrap;
using UnityEngine;
using UnityEngine.SceneManagement;


public class PlayMenuWindow : UguiWindow
{
	public void Back()
	{
		manager.OpenWindow<MainMenuWindow>(false);
	}

	public void SinglePlayer()
	{
		OpenSinglePlayer();
	}

	public void Multiplayer()
	{
		if(PunSingleton<ConnectionObserver>.instance.HasInternet())
		{
			AnalyticsController.OnMultiplayerClick();
			SceneManager.LoadScene("Lobby");
		}
		else
		{
			NoInternetPopup.instance.Open();
		}
	}

	public static void OpenSinglePlayer()
	{
		// A stored "Game" preference means a saved game exists, so the player chooses between
		// continuing it or starting over.
		if(PlayerPrefs.HasKey("Game"))
		{
			Singleton<SavedGamePopup>.Instance.Open();
		}
		else
		{
			AnalyticsController.OnSinglePlayerClick();
			SceneManager.LoadScene("Single");
		}
	}
}
