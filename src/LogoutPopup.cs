/*
 * Lazily finds the scene's logout popup on first use of instance, and Init overwrites the cached
 * reference with the popup itself.
 */
using CalnoBex;
using UnityEngine;


public class LogoutPopup : UguiWindow
{
	protected static LogoutPopup _instance = null;
	public static LogoutPopup instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<LogoutPopup>();
				if (_instance == null)
				{
					Debug.LogWarning("Didn't find a object of type " + typeof(LogoutPopup).Name + "!");
				}
			}
			return _instance;
		}
	}

	public override void Init()
	{
		_instance = this;
	}
}
