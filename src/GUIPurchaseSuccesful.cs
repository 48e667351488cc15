/*
 * Confirmation popup for a shop result. Show activates it, hides every icon in all four pack
 * arrays, turns on the one icon matching the panel type and index, and prints the amount gained.
 * Hide and both buttons remove the back action that OnEnable registers, then deactivate the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIPurchaseSuccesful : MonoBehaviour
{
    public GameObject[] CoinsPack;
    public GameObject[] PremiumPack;
    public GameObject[] FuelPack;
    public GameObject[] CardsPack;

    public Text textIncrease;

    public Button closeButton;

    public Button closeButtonTab;

    void Start()
    {
        closeButton.onClick.AddListener(() =>
        {
            Hide();
        });

        closeButtonTab.onClick.AddListener(() =>
        {
            Hide();
        });
    }

    void OnEnable()
    {
        MANInputBackManager.Instance.RegisterAction(Hide);
    }

    public void Show(GUIShopPanel.eTypePanel type, int index, int count)
    {
        // Activating first fires OnEnable when the object was inactive, so the back action is
        // registered before the icons are set.
        gameObject.SetActive(true);
        DeactivateAllGos(CoinsPack);
        DeactivateAllGos(PremiumPack);
        DeactivateAllGos(FuelPack);
        DeactivateAllGos(CardsPack);
        // index must be valid for the chosen array, and any other panel type leaves all icons
        // hidden.
        switch (type)
        {
            case GUIShopPanel.eTypePanel.Premium:
                PremiumPack[index].gameObject.SetActive(true);
                break;
            case GUIShopPanel.eTypePanel.Blueprints:
                CardsPack[index].gameObject.SetActive(true);
                break;
            case GUIShopPanel.eTypePanel.Fuel:
                FuelPack[index].gameObject.SetActive(true);
                break;
            case GUIShopPanel.eTypePanel.Coins:
                CoinsPack[index].gameObject.SetActive(true);
                break;
        }
        // A count of 500 shows "+500".
        textIncrease.text = "+" + count;
    }

    public void Hide()
    {
        Debug.Log("hide");
        MANInputBackManager.Instance.DestroyLast(Hide);
        gameObject.SetActive(false);
    }

    private void DeactivateAllGos(GameObject[] gos)
    {
        for (int i = 0; i < gos.Length; i++)
        {
            gos[i].SetActive(false);
        }
    }
}
