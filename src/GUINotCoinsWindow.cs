/*
 * Popup with an accept button and two close buttons that plays a "Close" animation before hiding.
 * Accepting also opens the premium shop afterwards, unless the game is in the BriefGame state.
 * Each exit removes the back-button action registered in OnEnable before starting the closing
 * coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUINotCoinsWindow : MonoBehaviour
{
    [SerializeField]
    private Button _btnaccept;
    [SerializeField]
    private Button _btnclose;
    [SerializeField]
    private Button _btncloseTab;

    void Start()
    {
        _btnaccept.onClick.AddListener(() =>
        {
            if (MANGameManager.CurrentState != MANGameManager.eStates.BriefGame)
            {
                ClickHandlerOKAccept();
            }
            else
            {
                CloseWindow();
            }
        });

        _btnclose.onClick.AddListener(() =>
        {
            CloseWindow();
        });

        _btncloseTab.onClick.AddListener(() =>
        {
            CloseWindow();
        });
    }

    void CloseWindow()
    {
        MANInputBackManager.Instance.DestroyLast(CloseWindow);
        StartCoroutine(this.CloseWindow(false));
    }

    void OnEnable()
    {
        MANInputBackManager.Instance.RegisterAction(CloseWindow);
    }
    private void ClickHandlerOKAccept()
    {
        MANInputBackManager.Instance.DestroyLast(CloseWindow);
        StartCoroutine(this.CloseWindow(true));
    }
    System.Collections.IEnumerator CloseWindow(bool shop)
    {
        Animator an = GetComponent<Animator>();
        an.SetTrigger("Close");
        DateTime TimeS = DateTime.Now;
        // The wait is 500 ms per clip playing on layer 0, not the clip's own length: one clip
        // gives half a second, two give a full second.
        DateTime Time = TimeS.Add(new TimeSpan(0, 0, 0, 0, an.GetCurrentAnimatorClipInfo(0).Length * 500));
        while (DateTime.Now < Time)
        {
            yield return new WaitForEndOfFrame();
        }
        if (shop)
        {
            // The shop receives one more than the saved premium amount as its second argument.
            GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Premium, ProgressCokies.shop.premMoney + 1, SCRShopMagazine.eTypeShopBuy.Coins);
        }
        this.gameObject.SetActive(false);
    }
}
