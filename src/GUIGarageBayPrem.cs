/*
 * Holds a serialized buy button, an integer car price and an IsBuyCar event whose handlers receive
 * a bool result.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIGarageBayPrem : MonoBehaviour
{
	[SerializeField]
	private Button buyBtn;

	private int PriceCars;

	public event GUIGarageBayPrem.BuyPremiumCar IsBuyCar;

	private void OnEnable()
	{
	}

	private void ClickHandlerBuyPrem()
	{
	}

	private void OnDisable()
	{
	}

	public delegate void BuyPremiumCar(bool res);
}
