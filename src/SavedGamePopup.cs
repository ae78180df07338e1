/*
 * Both choices load the single-player scene; a new game first deletes the saved "Game" entry.
 */
using CalnoBex;
using UnityEngine;
using UnityEngine.SceneManagement;


public class SavedGamePopup : UguiWindow
{
	public void StartNewGame()
	{
		PlayerPrefs.DeleteKey("Game");
		ContinuePreviousGame();
	}

	public void ContinuePreviousGame()
	{
		Application.LoadLevel("Single");
	}
}
