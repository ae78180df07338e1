/*
 * Drives one store item's button. Awake caches the price text's localization term.
 * CheckIfBoughtAndAvailable shows either the bought term or the original term, and hides the
 * restore button once the item is owned. A failed purchase falls back to restoring it, and the
 * result is reported through the owning StoreWindow, which sets window.
 */
using CalnoBex;
using BitStrap;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ShopEntry : MonoBehaviour
{
	public string productId;
	public string boughtLocalizationTerm;
	public Text priceText;
	public GameObject restorePurchaseButton;

	[HideInInspector]
	public StoreWindow window;

	private Localize localization;
	private string originalLocalizationTerm;
	private bool hasBought;

	private void Awake()
	{
		// Expects a Localize component on the price text.
		localization = priceText.GetComponent<Localize>();
		originalLocalizationTerm = localization.Term;
	}

	public void Buy()
	{
		// Owned items are not sold again; hasBought changes only in CheckIfBoughtAndAvailable.
		if (hasBought)
			return;

		Singleton<IAPDatabase>.Instance.BuyIap(Singleton<IAPDatabase>.Instance.FindIap(productId), BuyCallback);
	}

	public void Restore()
	{
		if(!hasBought)
			Singleton<IAPDatabase>.Instance.RestoreIap(Singleton<IAPDatabase>.Instance.FindIap(productId), window.OnPurchase);
	}

	private void BuyCallback(IAPDatabase.Entry iap, bool status)
	{
		if (!status)
			Restore();
		else
			window.OnPurchase(iap, true);
	}

	public void CheckIfBoughtAndAvailable()
	{
		IAPDatabase.Entry iap = Singleton<IAPDatabase>.Instance.FindIap(productId);

		// The entry is hidden only in single-player-only builds, and only when the item is not
		// flagged for single player.
		if (Singleton<GameConfigurations>.Instance.singlePlayerOnly)
			gameObject.SetActive(iap.availableInSinglePlayer);

		hasBought = Singleton<IAPDatabase>.Instance.HasBoughtIap(productId);
		localization.SetTerm(hasBought ? boughtLocalizationTerm : originalLocalizationTerm, null);
		restorePurchaseButton.SetActive(!hasBought);
	}
}
