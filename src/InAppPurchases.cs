/*
 * Tracks the remove-ads purchase. A non-empty string stored in ObscuredPrefs under the product id
 * marks it as bought. Buying and restoring go through NativeStore. On success, RemoveAds stores
 * the transaction text, saves, and tells MobileAds, while failures show a popup only when
 * Configuration enables it.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The remove-ads purchase. Its product id is also the key under which the purchase is stored, the
/// key Configuration keeps across a version wipe.
/// </summary>
public class InAppPurchases : Singleton<InAppPurchases>
{
	public const string PRODUCT_REMOVE_ADS = "com.EvroTia.Sliced.RemoveAds";

	protected InAppPurchases(){}

	public bool BoughtRemoveAds()
	{
		return !string.IsNullOrEmpty(ObscuredPrefs.GetString(PRODUCT_REMOVE_ADS));
	}

	public void BuyRemoveAds()
	{
		NativeStore.Purchase(PRODUCT_REMOVE_ADS, OnPurchaseFinished);
	}

	public void Restore()
	{
		NativeStore.Restore(OnRestoreFinished);
	}

	private void OnPurchaseFinished(bool succeeded, string transaction)
	{
		if(succeeded)
		{
			RemoveAds(transaction);
		}
		else if(Singleton<Configuration>.Instance.ShowRemoveAdsDialog)
		{
			IOSNativePopUpManager.showMessage("Remove Ads", "The purchase did not go through: " + transaction);
		}
	}

	private void OnRestoreFinished(string[] products)
	{
		if(System.Array.IndexOf(products, PRODUCT_REMOVE_ADS) >= 0)
		{
			// The fixed text "restored" is stored in place of a transaction, and it is non-empty,
			// so BoughtRemoveAds reports true.
			RemoveAds("restored");
		}
		else if(Singleton<Configuration>.Instance.ShowRestorePurchasesDialog)
		{
			IOSNativePopUpManager.showMessage("Restore Purchases", "No purchases to restore");
		}
	}

	private void RemoveAds(string transaction)
	{
		ObscuredPrefs.SetString(PRODUCT_REMOVE_ADS, transaction);
		ObscuredPrefs.Save();
		Singleton<MobileAds>.Instance.RemoveAds();
	}
}
