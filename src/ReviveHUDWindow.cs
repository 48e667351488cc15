/*
 * Runs a timed revive prompt. SetRevive chooses which buttons to show from
 * ProgressCokies.progressGame.usedRevives, stores the cost and starts the countdown. Update counts
 * the countdown down in unscaled time, and when it reaches zero the window closes without a
 * revive. The gold, video and free paths each grant a revive through Close(true), which reports
 * the result through closeRevive. Opening the shop or a reward video pauses the countdown, and the
 * shop, video and no-video callbacks resume it at slow-motion time scale.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class ReviveHUDWindow : MonoBehaviour {


    /// <summary>
    /// Close invokes this with true when a revive was granted, and with false for the close button
    /// or a timeout.
    /// </summary>
    public Action<bool> closeRevive;
    /// <summary>
    /// Seconds left on the countdown. It uses unscaled time, so it still runs while the time scale
    /// is 0 or 0.1.
    /// </summary>
    public float time;
    public Button goldButton, watchButton, freeButton, btnClose, shopBtn;
    public Text goldCount, timeText, moneyText;

    public Color disabledColorText;
    public Color disabledColorPrem;

    public GUIUpperBarBriefing upperBarGame;
    public bool freeRevive = false;
    int reviveCost;
    bool pauseTimer = false;

    /// <summary>
    /// Premium balance saved when the shop opens. ProductBuy compares against it to detect a
    /// purchase.
    /// </summary>
    int lastPrem = 0;
    public GUINoVideoAvailable novideo;
    public void Awake() {
        goldButton.onClick.AddListener(SetGold);
        watchButton.onClick.AddListener(SetVideo);
        freeButton.onClick.AddListener(SetFree);
        btnClose.onClick.AddListener(() => {
            Close(false);
        });
        shopBtn.onClick.AddListener(ShopOpen);
        upperBarGame.shop.OnClose += CloseShop;
        novideo.onClose += NoVideos;
        upperBarGame.shop.OnBuyProduct += ProductBuy;
    }

    void ProductBuy()
    {
        // A purchase that raised the balance since ShopOpen restarts the countdown at 5 seconds.
        // The button and colour refresh below matches SetRevive.
        if (lastPrem < ProgressCokies.shop.premMoney)
        {
            time = 5f;
        }
        goldButton.gameObject.SetActive(ProgressCokies.progressGame.usedRevives > 0);
        goldButton.interactable = ProgressCokies.shop.premMoney >= reviveCost;
        if (reviveCost > ProgressCokies.shop.premMoney)
        {
            goldCount.color = disabledColorText;
            moneyText.color = disabledColorPrem;
        }
        else
        {
            goldCount.color = moneyText.color = Color.yellow;
        }
    }
    void ShopOpen() {
        // The countdown is frozen along with game time while the shop is open. CloseShop undoes
        // both.
        MANGameManager.Transition(() => {
            Time.timeScale = 0;
            pauseTimer = true;
            lastPrem = ProgressCokies.shop.premMoney;
            upperBarGame.shop.gameObject.SetActive(true);
            upperBarGame.UpperBar.SetActive(true);
            upperBarGame.shop.SetPanel(SCRShopMagazine.eTypePurchases.Prem);
            upperBarGame.shop.DestroyBackClick();
        });

    }
    void CloseShop() {
        // Returns to slow motion, resumes the countdown and shows the new balance.
        Time.timeScale = 0.1f;
        pauseTimer = false;
        moneyText.text = string.Format("{0}" ,ProgressCokies.shop.premMoney);
    }
    public void OnEnable() {
        moneyText.text = string.Format("{0}", ProgressCokies.shop.premMoney);
        
    }
    /// <summary>
    /// Increments usedRevives before Close, so a closeRevive handler sees the new count here.
    /// </summary>
    void SetFree() {
        ProgressCokies.progressGame.usedRevives++;
        Close(true);
    }

    /// <summary>
    /// With usedRevives 0, only the free button is shown and the close button is hidden. From 1 on,
    /// the close and gold buttons show, and the watch button shows only if a revive reward video is
    /// available.
    /// </summary>
    public void SetRevive(int reviveCost, float needTime = 5f)
    {
        
        freeButton.gameObject.SetActive(ProgressCokies.progressGame.usedRevives == 0);
        btnClose.gameObject.SetActive(ProgressCokies.progressGame.usedRevives != 0);
		watchButton.gameObject.SetActive(ProgressCokies.progressGame.usedRevives > 0 && AdvertWrapper.instance.CheckRewardVideo(AdvertWrapper.eRewardVideoType.Revive));
		goldButton.gameObject.SetActive((ProgressCokies.progressGame.usedRevives > 0));
        this.gameObject.SetActive(true);
        goldCount.text = reviveCost.ToString();
        this.reviveCost = reviveCost;
        // Cost 10 with a balance of 8 shows the disabled colours, and cost 8 with a balance of 8
        // shows yellow.
        if (reviveCost > ProgressCokies.shop.premMoney)
        {
            goldCount.color = disabledColorText;
            moneyText.color = disabledColorPrem;
        }
        else
        {
            goldCount.color = moneyText.color = Color.yellow;
        }
        time = needTime;
    }
    public void BoosterHpEndRevive()
    {
        StopRevive();
    }
    void Update() {
        if (!pauseTimer)
        {
            // Clamping at 0 lets the exact time == 0 test below be reached. The label rounds up,
            // so 4.2 seconds shows as 5.
            time = Mathf.Clamp(time - Time.unscaledDeltaTime, 0, float.PositiveInfinity);
            timeText.text = Mathf.Ceil(time).ToString();
        }
        // On the first revive, the countdown stops below 1 second and sets the time scale to 0, so
        // it never reaches the timeout close below.
        if (ProgressCokies.progressGame.usedRevives == 0 && time < 1f) 
        {
            pauseTimer = true;
            MANBaseManager.Instance.TimeScale = 0;
            return;
        }
        else
            if (time == 0)
            {
                CloseByTime();
                return;
            }
    }
    void DisableTint() {
    }
    /// <summary>
    /// Waits out the length of the current layer 0 animator state in unscaled time, then
    /// deactivates the animator's object.
    /// </summary>
    IEnumerator VideoTintDisable(Animator anim) {
        float time = 0;
        while (time < anim.GetCurrentAnimatorStateInfo(0).length) {
            time += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        anim.gameObject.SetActive(false);
    }
    void CloseByTime() {
        Close(false);
    }
    
    /// <summary>
    /// Pressing back is treated as no video available. WatchedVideo handles the reward-video result
    /// and SetVideoNotAvailable handles failure.
    /// </summary>
    void SetVideo() {
        MANBaseManager.Instance.TimeScale = 0;
        MANInputBackManager.Instance.RegisterAction(SetVideoNotAvailable);
        AdvertWrapper.instance.SendRequestRewardVideoEvent(AdvertWrapper.eRewardVideoType.Revive , WatchedVideo , SetVideoNotAvailable , "Revive");
        pauseTimer = true;
    }

    /// <summary>
    /// Opens the no-video popup. Closing that popup raises onClose, which resumes the countdown
    /// through NoVideos.
    /// </summary>
    void SetVideoNotAvailable()
    {
        MANInputBackManager.Instance.DestroyLast(SetVideoNotAvailable);
        novideo.Open(false);
        watchButton.gameObject.SetActive(false);
        DisableTint();
    }

    void NoVideos()
    {
        MANInputBackManager.Instance.DestroyLast(NoVideos);
        MANBaseManager.Instance.TimeScale = 0.1f;
        // Gives the player a fresh 5 seconds to choose again now that the watch option is gone.
        time = 5f;
        pauseTimer = false;
        watchButton.gameObject.SetActive(false);
    }

    void WatchedVideo(bool obj) {
        MANInputBackManager.Instance.DestroyLast(SetVideoNotAvailable);
        DisableTint();
        if (obj)
        {
            int countWon = ProgressCokies.levels.GetLevelByID(MANLevelBuilder.taskId).countWon;
            // Win counts above 2 are replaced by -1 in the formatted level name.
            if (countWon > 2)
                countWon = -1;
            if (MANLevelBuilder.taskId >= 0)
            {
                SCRTasksRelations.TaskItem task = ConfigLoader.TaskRelations.Task(MANLevelBuilder.taskId);
                string name = string.Format("Level_{0:D2}_{1}", task.indexMission, countWon);
            }
            Close(true);
            ProgressCokies.progressGame.usedRevives++;
        }
        else {
            // The video did not finish, so its button is removed and the 5-second countdown
            // restarts in slow motion.
            watchButton.gameObject.SetActive(false);
            MANBaseManager.Instance.TimeScale = 0.1f;
            pauseTimer = false;
            time = 5f;
        }
    }
    void SetGold() {
        // An unaffordable revive opens the shop instead of deducting the cost.
        if (ProgressCokies.shop.premMoney >= reviveCost) {
            ProgressCokies.shop.AddPremMoney(-reviveCost, "Revive", "Revive Window");
            Close(true);
            ProgressCokies.progressGame.usedRevives++;
        }
        else
            ShopOpen();

    }
    /// <summary>
    /// Hides the window without invoking closeRevive.
    /// </summary>
    void StopRevive(){
        MANInputBackManager.Instance.DestroyLast(LogicHUDController.Instance.BackClickInput);
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// SetGold and WatchedVideo increment usedRevives only after this runs, unlike SetFree.
    /// </summary>
    public void Close(bool enableRevive) {
        MANInputBackManager.Instance.DestroyLast(LogicHUDController.Instance.BackClickInput);

        gameObject.SetActive(false);
        if (closeRevive != null)
            closeRevive(enableRevive);
    }
}
