/*
 * Edits the player's display name and Facebook login state, and nextAction picks where the window
 * goes next. Init subscribes to Facebook login and logout, and OnDestroy removes those
 * subscriptions. Opening the window reloads the name through SetName, so nameString holds a value
 * before Go calls SetProfile.
 */
using System;
using CalnoBex;
using BitStrap;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class ProfileMenuWindow : UguiWindow
{
	public Image facebookLoginImage;
	public InputField nameInput;

	private CustomString nameString;

	public enum WindowAction { Play, Settings }
	/// <summary>
	/// Settings sends Go and Back to the settings window; Play sends Back to the main menu and Go
	/// into play resolution.
	/// </summary>
	public WindowAction nextAction = WindowAction.Settings;

	public override void Init()
	{
		Singleton<FacebookManager>.Instance.onLoginSuccess.Register(UpdateFacebookStatus);
		Singleton<FacebookManager>.Instance.onLogout.Register(UpdateFacebookStatus);
	}

	public void OnDestroy()
	{
		Singleton<FacebookManager>.Instance.onLoginSuccess.Unregister(UpdateFacebookStatus);
		Singleton<FacebookManager>.Instance.onLogout.Unregister(UpdateFacebookStatus);	
	}

	public override void OnOpen()
	{
		UpdateFacebookStatus();
		UpdateName();
	}

	private void UpdateFacebookStatus()
	{
		// The image shows only while logged out.
		facebookLoginImage.enabled = !FB.IsLoggedIn;
	}

	private void UpdateName()
	{
		nameInput.text = PlayerProfile.ActiveProfile.DisplayName;
		// Trigger the UI display name stuff
		SetName();
	}

	public void Back()
	{
		switch (nextAction)
		{
			case WindowAction.Play:
				manager.OpenWindow<MainMenuWindow>(false);
				break;
			case WindowAction.Settings:
				manager.OpenWindow<SettingsMenuWindow>(false);
				break;
		}
	}

	public void SetName()
	{
		if (string.IsNullOrEmpty(nameInput.text))
			return;

		// The text goes through the CustomString conversion, and its String form is written back
		// into the field.
		nameString = nameInput.text;
		nameInput.text = nameString.String;
	}

	public void SetProfile()
	{
		// Sends the name stored by the last SetName call, not the field's current text.
		Singleton<BraincloudController>.Instance.SetPlayerName(nameString.data);
	}

	public void FacebookClick()
	{
		if (FB.IsLoggedIn)
		{
			Singleton<FacebookManager>.Instance.Logout();
		}
		else
		{
			Singleton<FacebookManager>.Instance.Login();
		}

	}

	public void Go()
	{
		// An empty name leaves the profile unchanged and keeps the window open.
		if (string.IsNullOrEmpty(nameInput.text))
			return;

		SetProfile();

		// Resolve action based on where this window was opened from
		if (nextAction == WindowAction.Settings)
		{
			Back();
		}
		else
		{
			manager.GetWindow<MainMenuWindow>().ResolvePlay();
		}
	}
}
