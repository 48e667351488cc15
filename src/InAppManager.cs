// The in-app purchase wrapper over the billing store: a paid purchase calls the caller back with its product id, a
// failed or cancelled one raises OnPurchaseCancel; restored product ids go to OnRetrieve.
using System;
using UnityEngine.Purchasing;

public class InAppManager
{
	public static readonly InAppManager instance = new InAppManager();

	public static Action<string[]> OnRetrieve;
	public static Action<string, string> OnPurchaseCancel;

	public void Purchase(InAppSettings.Purchases purchase, Action<string> onPurchased)
	{
		Store.Instance.Purchase(ProductId(purchase), (productId, paid) =>
		{
			if (paid)
				onPurchased(productId);
			else if (OnPurchaseCancel != null)
				OnPurchaseCancel(productId, "Purchase failed or cancelled");
		});
	}

	public void RestorePurchases()
	{
		Store.Instance.Restore(productIds =>
		{
			if (OnRetrieve != null)
				OnRetrieve(productIds);
		});
	}

	static string ProductId(InAppSettings.Purchases purchase)
	{
		return "com.talrinix.game.free.deadparadise.goldpack" + ((int)purchase + 1);
	}

	public string GetPrice(InAppSettings.Purchases purchase)
	{
		return Store.Instance.GetPrice(ProductId(purchase));
	}
}
