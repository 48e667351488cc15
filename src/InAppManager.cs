// The in-app purchase wrapper over the billing store: a paid purchase marks the player as a payer (countBuys,
// lastPremBuy) and calls the caller back with its product id, a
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
		Store.Instance.Purchase(purchase.ToString(), (productId, paid) =>
		{
			if (paid)
			{
				ProgressCokies.progressGame.countBuys++;
				ProgressCokies.shop.lastPremBuy = productId;
				onPurchased(productId);
			}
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

	public string GetPrice(InAppSettings.Purchases purchase)
	{
		return Store.Instance.GetPrice(purchase.ToString());
	}
}
