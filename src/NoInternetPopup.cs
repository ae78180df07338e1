/*
 * Lazily finds the scene's no-internet popup on first use of instance; Init replaces the cached
 * reference with the popup itself.
 */
using CalnoBex;
using UnityEngine;

public class NoInternetPopup : UguiWindow
{
	protected static NoInternetPopup _instance = null;
	public static NoInternetPopup instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<NoInternetPopup>();
				if (_instance == null)
				{
					Debug.LogWarning("Didn't find a object of type " + typeof(NoInternetPopup).Name + "!");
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
