/*
 * Offers a free reward of gold, coins or fuel for watching a rewarded video. A pick requests the
 * video. On success the window switches to a take-reward screen and wires back input and the tab
 * button to TakeReward, which pays the reward and plays an animation. When no video is available
 * it switches to a no-video screen closed by CloseWindowsNoVideo. OnEnable resets the confirm
 * screen each time the window opens, and OnDisable removes back actions, restores buttons and
 * calls OnClose.
 */
using System.Collections.Generic;

using SmartLocalization;

using UnityEngine;
using UnityEngine.UI;

public class GUIRewardVideoWindow : MonoBehaviour
{
    /// <summary>
    /// Per-currency UI: a window and a panel, each with a text that SetText fills with the same
    /// "+amount" string.
    /// </summary>
    [System.Serializable]
    public struct WindowItem
    {
        public GameObject window;
        public GameObject panel;
        public Text textWindow;
        public Text textPanel;
    }

    public WindowItem goldItem;
    public WindowItem coinItem;
    public WindowItem fuelItem;

    /// <summary>
    /// Holds "Gold", "Coins" or "Fuel". WatchVideo sets it, and VideoSucces and TakeReward switch
    /// on it later.
    /// </summary>
    private string _selectKey;
    public System.Action OnClose = delegate { };
    public Button selectButtonGold;
    public Button selectButtonCoins;
    public Button selectButtonFuel;
    public Button takeButton;
    public Button noVideoButton;
    public Button closeButton;
    public Button closeNoVideoBtn;
    public Button closeButtonTab;
    public GameObject videoConfirm;
    public GameObject takeReward;
    public GameObject noVideo;
    /// <summary>
    /// Filled by TakeReward and cleared in OnDisable.
    /// </summary>
    List<GUIShopPanel.UpAnimation> _uplist = new List<GUIShopPanel.UpAnimation>();

    private bool isAnimationPlay;

    private int _countReward = 0;

    void Start()
    {
        closeButton.onClick.AddListener(() => gameObject.SetActive(false));
        closeNoVideoBtn.onClick.AddListener(() => CloseWindowsNoVideo());
        selectButtonGold.onClick.AddListener(() => WatchVideo("Gold"));
        selectButtonCoins.onClick.AddListener(() => WatchVideo("Coins"));
        selectButtonFuel.onClick.AddListener(() => WatchVideo("Fuel"));
        takeButton.onClick.AddListener(() => TakeReward());
        noVideoButton.onClick.AddListener(() =>
        {
            closeButton.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }); 
        // Runs once in Start, so the amounts shown come from SCRWatchVideo at first start.
        SetText();
    }

    private void CloseWindowsNoVideo()
    {
        // Pops its own back entry before hiding; OnDisable also tries to remove it.
        MANInputBackManager.Instance.DestroyLast(CloseWindowsNoVideo);
        closeButton.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    private void SetText()
    {
        var txt = coinItem.textPanel;
        string s = "+" + SCRWatchVideo.Instance.coins.countAdd.ToString();
        coinItem.textWindow.text = s;
        txt.text = s;

        txt = goldItem.textPanel;
        s = "+" + SCRWatchVideo.Instance.prem.countAdd.ToString();
        goldItem.textWindow.text = s;
        txt.text = s;

        txt = fuelItem.textPanel;
        s = "+" + SCRWatchVideo.Instance.fuel.countAdd.ToString();
        fuelItem.textWindow.text = s;
        txt.text = s;
    }

    public void Show(System.Action onClose)
    {
        OnClose = onClose;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Deactivating first runs OnDisable right away. That clears _uplist and calls OnClose before
    /// the reward is applied, so the list passed to the upper panel holds only this reward. The
    /// back entry for TakeReward is then popped.
    /// </summary>
    private void TakeReward()
    {
        gameObject.SetActive(false);
        MANInputBackManager.Instance.DestroyLast(TakeReward);
        switch (_selectKey)
        {
            case "Gold":
                // A charge count of 2 marks the first watch, so its UTC time is recorded before
                // the decrement. From 2 the timestamp is set and the count drops to 1; from 1 the
                // count drops to 0 and the timestamp stays.
                if(ProgressCokies.progressGame.premVideo.charges == 2)
                {
                    ProgressCokies.progressGame.premVideo.firstWatchVideo = System.DateTime.UtcNow;
                }
                ProgressCokies.progressGame.premVideo.charges--;
                ProgressCokies.shop.AddPremMoney(SCRWatchVideo.Instance.prem.countAdd, "Reward Video", "Reward Video");
                MusicManager.SetStartUpgrade();
                _uplist.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Premium, SCRWatchVideo.Instance.prem.countAdd));
                break;
            case "Coins":
                if (ProgressCokies.progressGame.coinVideo.charges == 2)
                {
                    ProgressCokies.progressGame.coinVideo.firstWatchVideo = System.DateTime.UtcNow;
                }
                ProgressCokies.progressGame.coinVideo.charges--;
                // Coins are added straight to shop.money, while gold goes through AddPremMoney.
                ProgressCokies.shop.money += SCRWatchVideo.Instance.coins.countAdd;
                MusicManager.SetStartUpgrade();
                _uplist.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Coins, SCRWatchVideo.Instance.coins.countAdd));
                break;
            case "Fuel":
                if (ProgressCokies.progressGame.fuelVideo.charges == 2)
                {
                    ProgressCokies.progressGame.fuelVideo.firstWatchVideo = System.DateTime.UtcNow;
                }
                ProgressCokies.progressGame.fuelVideo.charges--;
                // Fuel is added to CountFuel and also reported through DPPrices.AddFuelPack with
                // the same amount.
                ProgressCokies.progressGame.CountFuel += SCRWatchVideo.Instance.fuel.countAdd;
                DPPrices.AddFuelPack(SCRWatchVideo.Instance.fuel.countAdd, "Reward Video", "Reward Video");
                _uplist.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Fuel, SCRWatchVideo.Instance.fuel.countAdd));
                MusicManager.BoosterFuelSound();
                break;
        }
        GUIUpperPanel.Instance._shopPanelAnimationUpPlay(_uplist);
        LogicCrossMenu.Instance.ActiveMarkerCrossMenu();
    }

    void WatchVideo(string _key = "")
    {
        _selectKey = _key;
        Debug.Log("Video watch " + _key);
        // VideoSucces is passed as the result callback and VideoDisable as the callback for an
        // unavailable video. The label is "Free " followed by the key.
        AdvertWrapper.instance.SendRequestRewardVideoEvent(AdvertWrapper.eRewardVideoType.Reward, VideoSucces,VideoDisable, "Free "+ _selectKey);
        
    }

    /// <summary>
    /// Only a true result changes the window. The back action is swapped from VideoDisable to
    /// TakeReward and the tab button is rewired to TakeReward, so dismissing still pays out. The
    /// close button is then hidden and the take-reward screen shown. The Coins case activates no
    /// item window.
    /// </summary>
    void VideoSucces(bool watched)
    {
        DisableTint();
        if (watched)
        {
            MANInputBackManager.Instance.DestroyLast(VideoDisable);
            MANInputBackManager.Instance.RegisterAction(TakeReward);
            closeButtonTab.onClick.RemoveAllListeners();
            closeButtonTab.onClick.AddListener(() =>
            {
                TakeReward();
            });
            closeButton.gameObject.SetActive(false);
            videoConfirm.SetActive(false);
            takeReward.SetActive(true);

            switch (_selectKey)
            {
                case "Gold":
                    goldItem.window.SetActive(true);
                    break;
                case "Coins":
                    break;
                case "Fuel":
                    fuelItem.window.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }

    void DisableTint()
    {
    }

    /// <summary>
    /// Runs as the back action on the confirm screen and as the no-video callback. It replaces its
    /// own back entry with CloseWindowsNoVideo, so the next back press closes the window, and it
    /// rewires the tab button the same way.
    /// </summary>
    private void VideoDisable()
    {
        MANInputBackManager.Instance.DestroyLast(VideoDisable);
        closeButtonTab.onClick.RemoveAllListeners();
        closeButtonTab.onClick.AddListener(() =>
        {
            CloseWindowsNoVideo();
        });
        MANInputBackManager.Instance.RegisterAction(CloseWindowsNoVideo);
        closeButton.gameObject.SetActive(false);
        Debug.Log("No Video");
        DisableTint();
        videoConfirm.SetActive(false);
        noVideo.SetActive(true);
        LogicCrossMenu.Instance.PointObjectAdvertising.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every opening starts on the confirm screen with the tab closing the window. VideoDisable is
    /// registered here so that back input leads to the no-video screen.
    /// </summary>
    void OnEnable()
    {
        isAnimationPlay = false;
        videoConfirm.SetActive(true);
        takeReward.SetActive(false);
        noVideo.SetActive(false);
        closeButtonTab.onClick.RemoveAllListeners();
        closeButtonTab.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
        MANInputBackManager.Instance.RegisterAction(VideoDisable);
    }

    void OnDisable()
    {
        // Whichever button closed the window, its back actions leave with it.
        MANInputBackManager.Instance.DestroyLast(VideoDisable);
        MANInputBackManager.Instance.DestroyLast(CloseWindowsNoVideo);
        _uplist.Clear();
        isAnimationPlay = false;
        // Restores the close button that VideoSucces and VideoDisable hide.
        closeButton.gameObject.SetActive(true);
        goldItem.window.SetActive(false);
        fuelItem.window.SetActive(false);
        // Called on every deactivation, including the one at the start of TakeReward. Show
        // replaces this handler.
        OnClose?.Invoke();
    }
}
