// A card of the shop (GUIShopMagazine): what a product gives and what it costs (a store price for gold packs,
// gold otherwise). The first fuel card shows the tank instead and sells nothing.
using UnityEngine;
using UnityEngine.UI;

public class GUISlotMagazine : MonoBehaviour
{
	public Button buyProduct;
	public GameObject Selector;
	public GameObject effect;
	public Text valueText;
	public Text priceText;

	public bool Active
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public void InitCard(SCRShopMagazine.eTypePurchases type, SCRShopMagazine.PurchasesBase product, int index)
	{
		buyProduct.interactable = true;
		valueText.text = product.TypeAndValue.Count > 0 ? "+" + product.TypeAndValue[0].value : string.Empty;
		priceText.text = type == SCRShopMagazine.eTypePurchases.Prem ? InAppManager.instance.GetPrice(product.typePurchases) : product.Price.ToString();
	}

	public void InitBestOffer(SCRShopMagazine.eTypePurchases type, SCRShopMagazine.PurchasesBase product)
	{
		InitCard(type, product, 0);
	}

	public void InitFuel()
	{
		buyProduct.interactable = false;
		valueText.text = string.Format("{0}/{1}", ProgressCokies.progressGame.CountFuel, (int)GlobalGame.Instance.maxCapacity);
		priceText.text = string.Empty;
	}
}
