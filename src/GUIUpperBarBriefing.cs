// The top bar of the in-race windows with its shop: its close button shuts the shop and hides the bar, through a
// screen transition when BackTransition is set.
using UnityEngine;
using UnityEngine.UI;

public class GUIUpperBarBriefing : MonoBehaviour
{
	public GameObject UpperBar;
	public GUIShopMagazine shop;
	public Button closeButton;
	public bool BackTransition;

	void Start()
	{
		closeButton.onClick.AddListener(() =>
		{
			if (BackTransition)
				MANGameManager.Transition(Close);
			else
				Close();
		});
	}

	void Close()
	{
		shop.CloseShop();
		UpperBar.SetActive(false);
	}
}
