using CalnoBex;
using BitStrap;
using UnityEngine;
using UnityEngine.SceneManagement;


public class MainMenuWindow : UguiWindow
{
	public GameObject iapButton;

	private void Start()
	{
		Singleton<InterstitialsController>.Instance.EnteredMenu();
	}

	/// <summary>
	/// A player without a display name is sent through profile setup first, which can later call
	/// ResolvePlay.
	/// </summary>
	public void Play()
	{
		if (string.IsNullOrEmpty(PlayerProfile.ActiveProfile.DisplayName))
		{
			var profileWindow = manager.GetWindow<NewAccountWindow>();
			profileWindow.Open();
		}
		else
		{
			ResolvePlay();
		}
	}

	/// <summary>
	/// By default this method will do the same as Play(), 
	/// but it's provided so that it can be redirected after 
	/// completing profile setup.
	/// </summary>
	public void ResolvePlay()
	{
		// With single player only, the play menu is skipped and a saved game check runs directly.
		if (Singleton<GameConfigurations>.Instance.singlePlayerOnly)
		{
			PlayMenuWindow.OpenSinglePlayer();
		}
		else
		{
			manager.OpenWindow<PlayMenuWindow>(false);
		}
	}

	public void Settings()
	{
		manager.OpenWindow<SettingsMenuWindow>(false);
	}

	public void Credits()
	{
		Debug.Log("Credits?");
	}

	public void Shop()
	{
		StoreWindow.Instance.Open();
	}

	public void Rate()
	{
		Application.OpenURL("market://details?id=com.example.trixcafe");
	}

	public void Help()
	{
		Debug.Log("Opening Help...");
	}
}
