/*
 * Shows the active profile's language, audio and AI-level settings as toggles and writes changes
 * back to the profile. Start sets the toggles from the saved settings while starting is true, so
 * any change handlers triggered there do not flag a save. Each handler acts only on the toggle
 * being switched on, updates the profile data, and marks it dirty. OnClose saves the profile only
 * if it is marked dirty, and OnOpen always marks it dirty.
 */
using System;
using System.Linq;
using Assets.Scripts.Profile;
using CalnoBex;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenuWindow : UguiWindow
{
	public ToggleGroup soundToggle;
	public ToggleGroup languageToggle;
	public ToggleGroup aiLevelToggle;

	public Toggle englishToggle;
	public Toggle arabicToggle;
	public Toggle audioOnToggle;
	public Toggle audioOffToggle;
	public Toggle easyAiToggle;
	public Toggle mediumAiToggle;
	public Toggle hardAiToggle;

	/// <summary>
	/// True only during Start, so setting toggles there does not flag a save.
	/// </summary>
	private bool starting;
	private bool shouldUpdateProfile;

	private void Start()
	{
		PlayerProfile profile = PlayerProfile.ActiveProfile;

		starting = true;
		if (profile.settings.data.Language == GameLanguage.Arabic)
			arabicToggle.isOn = true;
		else
			englishToggle.isOn = true;

		if(profile.settings.data.Audio)
			audioOnToggle.isOn = true;
		else
			audioOffToggle.isOn = true;


		switch (profile.settings.data.AiLevel)
		{
			case AiLevel.Easy:
				easyAiToggle.isOn = true;
				break;
			case AiLevel.Medium:
				mediumAiToggle.isOn = true;
				break;
			case AiLevel.Hard:
				hardAiToggle.isOn = true;
				break;
		}
		starting = false;
	}

	public void Back()
	{
		manager.OpenWindow<MainMenuWindow>(false);
	}

	public void Profile()
	{
		var profile = manager.GetWindow<ProfileMenuWindow>();
		profile.nextAction = ProfileMenuWindow.WindowAction.Settings;
		profile.Open();
	}

	public void OpenPrivacyPolicy()
	{
		Application.OpenURL("http://www.privacy.example/trixcafepolicy.html");
	}

	public void Shop()
	{
		manager.OpenWindow<StoreWindow>(false);
	}

	public void OnLanguageChange(bool v)
	{
		if (!v)
			return;

		string languageName = string.Empty;
		// Takes the name of the last active toggle in the group.
		foreach (Toggle toggle in languageToggle.ActiveToggles())
			languageName = toggle.name;

		try
		{
			// Each toggle's object name must match a GameLanguage member, for example "Arabic".
			// Any other name, including an empty one, throws ArgumentException; the exception is
			// logged and nothing changes.
			GameLanguage lang = (GameLanguage)Enum.Parse(typeof(GameLanguage), languageName);
			PlayerProfile.ActiveProfile.settings.data.Language = lang;
			UpdateProfile();
			// The same toggle name is used as the localization language name.
			I2.Loc.LocalizationManager.CurrentLanguage = languageName;
		}
		catch (ArgumentException exception)
		{
			Debug.LogException(exception);
		}
	}

	public void OnSoundChange(bool v)
	{
		if (!v)
			return;

		bool sound = true;
		// Any active toggle named "Off" turns sound off; all other names leave it on.
		foreach (Toggle toggle in soundToggle.ActiveToggles())
		{
			if (toggle.name == "Off")
				sound = false;
		}

		Debug.Log("Changing sound to "+sound);

		PlayerProfile.ActiveProfile.settings.data.Audio = sound;
		UpdateProfile();

		AudioController.SetAudioState(sound);
	}

	public void OnAiLevelChange(bool v)
	{
		if (!v)
			return;

		AiLevel level = AiLevel.Easy;
		// Unrecognised toggle names fall back to Easy.
		switch (aiLevelToggle.ActiveToggles().First().name)
		{
			case "Easy":
				level = AiLevel.Easy;
				break;
			case "Medium":
				level = AiLevel.Medium;
				break;
			case "Hard":
				level = AiLevel.Hard;
				break;
		}
		PlayerProfile.ActiveProfile.settings.data.AiLevel = level;
		UpdateProfile();
	}

	private void UpdateProfile()
	{
		if (!starting)
			shouldUpdateProfile = true;
	}

	public override void OnOpen()
	{
		// Because this runs on every open, each close after an open saves the settings.
		shouldUpdateProfile = true;
	}

	public override void OnClose()
	{
		if (shouldUpdateProfile)
			PlayerProfile.ActiveProfile.settings.Update();
	}
}
