using System;
using CalnoBex;
using BitStrap;
using UnityEngine;
using UnityEngine.UI;

public class NewAccountWindow : UguiWindow
{
	public WindowManager internalManager;
	public InputField guestNameInput;
	public InputField facebookNameInput;
	private InputField nameInput;

	private CustomString nameString;

	/// <summary>
	/// Both subscriptions are removed again in OnDestroy, so this window must not outlive the
	/// singletons it registers with.
	/// </summary>
	private void Start()
	{
		//Subscribe to Facebook callbacks;
		Singleton<FacebookManager>.Instance.onLoginSuccess.Register(OnFacebookLoginSuccess);
		// Setup api listeners
		Singleton<BraincloudAuthenticator>.Instance.onProfileSwitch.Register(ShowProfileSwitchPopup);
	}

	public void OnDestroy()
	{
		//Unsubscribe from Facebook callbacks;
		Singleton<FacebookManager>.Instance.onLoginSuccess.Unregister(OnFacebookLoginSuccess);
		// Remove api listeners
		Singleton<BraincloudAuthenticator>.Instance.onProfileSwitch.Unregister(ShowProfileSwitchPopup);
	}

	private void ShowProfileSwitchPopup()
	{
		// Profile switches raised while this window is closed are ignored.
		if (state) // only if the window is open the popup should be shown for this
		{
			Singleton<RestoredAccountPopup>.Instance.Open();
		}
	}

	/// <summary>
	/// Subwindow 0 is the choice screen, 1 the guest name entry and 2 the Facebook name entry;
	/// nameInput follows whichever is shown.
	/// </summary>
	public void PlayAsGuest()
	{
		internalManager.OpenWindow(1, false);
		nameInput = guestNameInput;
	}

	private void OnFacebookLoginSuccess()
	{
		internalManager.OpenWindow(2,false);
		nameInput = facebookNameInput;
	}

	/// <summary>
	/// Happens when the profile setup window is about to be opened. Opens the first window on the manager.
	/// </summary>
	public override void OnOpen()
	{
		internalManager.OpenWindow(0,false);
	}


	public void Back()
	{
		if (internalManager.currentWindow == internalManager.windows[0])
			manager.OpenWindow<MainMenuWindow>(false);
		else
			internalManager.OpenWindow(0, false);
	}

	/// <summary>
	/// Passes the text through CustomString and writes back its String form, so the field shows the
	/// converted name; empty input leaves nameString unchanged.
	/// </summary>
	public void SetName()
	{
		if (string.IsNullOrEmpty(nameInput.text))
			return;

		nameString = nameInput.text;
		nameInput.text = nameString.String;
	}

	/// <summary>
	/// Uses whatever nameString last held, so SetName must run first.
	/// </summary>
	public void SetProfile()
	{
		Singleton<BraincloudController>.Instance.SetPlayerName(nameString.data);
	}
	
	public void FacebookClick()
	{
		Singleton<FacebookManager>.Instance.Login();
	}

	public void UseFacebookName()
	{
		nameInput.text = Singleton<FacebookManager>.Instance.FirstName;
	}
    
	/// <summary>
	/// nameInput is only assigned after choosing guest or Facebook, so this runs only from those
	/// subwindows.
	/// </summary>
	public void Go()
	{	
		if(string.IsNullOrEmpty(nameInput.text))
			return;

		// SetName must run before SetProfile so the name sent is the one just typed.
		SetName();
		SetProfile();
		manager.OpenWindow<PlayMenuWindow>(false);
	}
}
