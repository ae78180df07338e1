/*
 * Lists the shop entries and keeps their bought state current. Awake links every entry back to
 * this window. Opening the window and each purchase result refresh all entries, and purchase
 * results are also passed to the static onPurchaseComplete subscribers.
 */
using System.Collections.Generic;
using CalnoBex;
using BitStrap;

public class StoreWindow : UguiWindow
{
	public List<ShopEntry> entries;

	protected static StoreWindow instance = null;
	/// <summary>
	/// Lazily searches the scene on first use; Init sets the reference to this window directly.
	/// </summary>
	public static StoreWindow Instance
	{
		get 
		{
			if (instance == null) 
			{
				instance = (StoreWindow) FindObjectOfType (typeof(StoreWindow));
				if (instance == null) 
				{
					UnityEngine.Debug.LogWarning("Didn't find a object of type "+typeof(StoreWindow).Name+"!");
				}
			}
			return instance;
		}
	}
	public static SafeAction<IAPDatabase.Entry, bool> onPurchaseComplete = new SafeAction<IAPDatabase.Entry, bool>();

	public override void Init()
	{
		instance = this;
	}

	protected override void Awake()
	{
		foreach (ShopEntry entry in entries)
		{
			entry.window = this;
		}
	}

	private void Start()
	{
		// If there's no manager, just close
		if (manager == null)
			Close();
	}

	public override void OpenSelf()
	{
		base.OpenSelf();
		UpdateEntries();
	}

	public void ReturnToMenu()
	{
		Close();
	}

	public void OnPurchase(IAPDatabase.Entry iap, bool status)
	{

		// Subscribers are notified before the entries refresh their bought state.
		onPurchaseComplete.Call(iap, status);
		UpdateEntries();
	}

	private void UpdateEntries()
	{
		foreach (ShopEntry entry in entries)
		{
			entry.CheckIfBoughtAndAvailable();
		}
	}
}
