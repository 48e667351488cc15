/*
 * An offer popup whose three buttons all hide it. Only the shop button then invokes goToShop,
 * after deactivation, and the null-conditional skips that call when no handler is set.
 */
using SmartLocalization;

using UnityEngine;
using UnityEngine.UI;

public class GUISpecialOfferWindow : MonoBehaviour
{
    public System.Action goToShop;

    [SerializeField]
    private Button shop;
    [SerializeField]
    private Button close;
    [SerializeField]
    private Button tint;

    void Start()
    {
        shop.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            goToShop?.Invoke();
        });

        close.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);           
        });

        tint.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
