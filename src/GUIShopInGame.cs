/*
 * Opens the coin panel of a shop panel type through Init and hides it from either close button;
 * GetItems reads the bundles stored under "coins_pack" in the price data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUIShopInGame : MonoBehaviour
{
	public Button closeBtn;
	public Button closeBtnTab;
	public GUIShopPanel.PanelType coins;

	public Action onClose;

	private void Start()
	{
		// Either close button may be left unassigned; a null button gets no listener.
		if (closeBtn != null)
			closeBtn.onClick.AddListener(OnClose);
		if (closeBtnTab != null)
			closeBtnTab.onClick.AddListener(OnClose);
	}

	public void Init()
	{
		coins.go.gameObject.SetActive(true);
	}

	private void OnClose()
	{
		coins.go.SetActive(false);
	}

	// Return coin pack items
	private JSONBundle[] GetItems()
	{
		return DPPrices.GetBundleByKey("coins_pack");
	}
}
