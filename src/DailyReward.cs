/*
 * Runs a three-chest daily reward screen. Init shows the panel, fills each chest's content slot
 * from the configured rewards and starts Spawn, which waits out the spawn and card-mix animations
 * before chest clicks are accepted. ClickChest accepts one pick per Init and starts ShowReward,
 * which picks the prize, plays the chest animation, reveals the prize card and then wires the take
 * button. ClickHandler credits the prize to the player's stores, hides the panel, calls the
 * onClose callback and plays the upper panel's gain animation. shuffleRewards and winReward carry
 * the choice from ShowReward to ClickHandler.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DailyReward : MonoBehaviour
{
    public struct RewardsType
    {
        public string name;
        public GameObject reward;
    }



    public Animator animChests;
    public Animator animMixCards;
    public Animator animTakeReward;

    public Button takeAward;
    public Button[] chestsButtons;

    public GameObject CardObj;
    public GameObject ItemObj;
    public GameObject[] contents;

    public GameObject[] Rewards;


    /// <summary>
    /// Starts as a copy of rewards; SetWinReward removes one entry, and winReward indexes the
    /// shortened list.
    /// </summary>
    List<SCRDailyRewards.RewardType> shuffleRewards;

    SCRDailyRewards.RewardType[] rewards;
    Action onClose;

    /// <summary>
    /// Set by the first accepted chest click, so each Init grants only one chest.
    /// </summary>
    bool clickedChest;

    /// <summary>
    /// Stays false until Spawn finishes, so clicks during the intro animations are ignored.
    /// </summary>
    bool canClick = false;
    /// <summary>
    /// Holds -1 until a chest is chosen.
    /// </summary>
    int winReward = -1;

    public int countNoOff = 2;

    public void Init(Action onClose)
    {
        gameObject.SetActive(true);
        this.onClose = onClose;
        clickedChest = false;
        canClick = false;
        LoadMixCards();
        StartCoroutine(Spawn());
        // Clears the old listeners first, so calling Init again does not stack handlers and open
        // chests twice.
        for (int i = 0; i < chestsButtons.Length; i++)
        {
            // Copies the loop variable so that each lambda captures its own chest index rather
            // than the shared counter.
            var index = i;
            chestsButtons[i].onClick.RemoveAllListeners();
            chestsButtons[i].onClick.AddListener(() => { ClickChest(index); });
        }
    }
    private void OnEnable()
    {
    }

    /// <summary>
    /// Needs both the intro to have finished and no chest opened yet.
    /// </summary>
    void ClickChest(int index)
    {
        if (!clickedChest && canClick)
        {
            MusicManager.SetOpenBox();
            clickedChest = true;
            StartCoroutine(ShowReward(animChests, index));
        }
    }

    /// <summary>
    /// Removes the entry at the clicked chest's index, then picks winReward from the entries left.
    /// For example, with three rewards and chest 1 clicked, the list shrinks to two and
    /// Random.value times 2 is truncated to an index into it.
    /// </summary>
    void SetWinReward(int choosen)
    {
        shuffleRewards.RemoveAt(choosen);
        winReward = (int)(UnityEngine.Random.value * shuffleRewards.Count);
    }

    /// <summary>
    /// Reads three reward definitions from config into rewards, copies them into shuffleRewards,
    /// then sets up each chest's content slot with its count text and the icon that matches its
    /// name.
    /// </summary>
    void LoadMixCards()
    {

        rewards = new SCRDailyRewards.RewardType[3];
        for (int i = 0; i < rewards.Length; i++)
        {
            // ProgressCokies.Daily.allRewards supplies the config index for each of the three
            // slots, so it must hold at least three valid indices.
            rewards[i] = ConfigLoader.DailyRewards.rewards[ProgressCokies.Daily.allRewards[i]];
        }



        shuffleRewards = new List<SCRDailyRewards.RewardType>(rewards);
        for (int i = 0; i < rewards.Length; ++i)
        {
            int j = 0;
            // Hides every child of the slot first, so icons left over from an earlier Init do not
            // stay visible.
            for (j = 0; j < contents[i].transform.childCount; j++)
            {
                contents[i].transform.GetChild(j).gameObject.SetActive(false);
            }

            string nameReward = rewards[i].name;
            // Child 1 is the Text that shows the amount, such as "+50" for a count of 50.
            contents[i].transform.GetChild(1).gameObject.SetActive(true);
            contents[i].transform.GetChild(1).GetComponent<Text>().text = "+" + rewards[i].count.ToString();
            // A name that matches no case leaves the slot with only its count text.
            switch (nameReward)
            {
                case "Money":
                    contents[i].transform.GetChild(3).gameObject.SetActive(true);
                    break;
                case "Prem":
                    contents[i].transform.GetChild(4).gameObject.SetActive(true);
                    break;
                case "Fuel":
                    contents[i].transform.GetChild(5).gameObject.SetActive(true);
                    break;
                case "BluePrintFuel":
                    contents[i].transform.GetChild(7).gameObject.SetActive(true);
                    break;
                case "BluePrintEngine":
                    contents[i].transform.GetChild(8).gameObject.SetActive(true);
                    break;
                case "BluePrintArmor":
                    contents[i].transform.GetChild(9).gameObject.SetActive(true);
                    break;
                case "BluePrintDamage":
                    contents[i].transform.GetChild(10).gameObject.SetActive(true);
                    break;
            }

        }

    }
    /// <summary>
    /// Hides the prize card so the next showing starts without it.
    /// </summary>
    void OnDisable()
    {
        CardObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits for the length of the Spawn state, then shows the card-mix animation and waits for it,
    /// then hides it and enables chest clicks. It uses unscaled time, so the waits are not affected
    /// by Time.timeScale.
    /// </summary>
    IEnumerator Spawn()
    {

        animChests.Play("Spawn");
        var info = animChests.GetCurrentAnimatorStateInfo(0);
        float timesLoad = info.length;
        float currentTime = 0;

        while (currentTime < timesLoad)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        animMixCards.gameObject.SetActive(true);
        animMixCards.Play("CardMixAnimation");
        // The mix animation runs at 0.8 speed, and the wait below is 1.2 times the state length
        // the Animator reports.
        animMixCards.speed = 0.8f;
        timesLoad = animMixCards.GetCurrentAnimatorStateInfo(0).length * 1.2f;
        currentTime = 0;

        while (currentTime < timesLoad)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        animMixCards.gameObject.SetActive(false);

        // The only place where chest clicks are enabled.
        canClick = true;

    }

    /// <summary>
    /// Picks the prize, shows its card and count, plays the chest animation for the clicked
    /// position, waits for it and then for the take-reward state, and only after that wires
    /// takeAward to ClickHandler.
    /// </summary>
    IEnumerator ShowReward(Animator an, int openBox)
    {
        takeAward.gameObject.SetActive(false);
        SetWinReward(openBox);
        var type = shuffleRewards[winReward];
        string reward = type.name;
        // Hides every prize card before enabling the one that matches the prize name.
        Array.ForEach(Rewards, (GameObject go) => { go.SetActive(false); });
        switch (reward)
        {
            case "Money":
                Rewards[0].SetActive(true);
                break;
            case "Prem":
                Rewards[1].SetActive(true);
                break;
            case "Fuel":
                Rewards[2].SetActive(true);
                break;
            case "BluePrintFuel":
                Rewards[3].SetActive(true);
                break;
            case "BluePrintEngine":
                Rewards[4].SetActive(true);
                break;
            case "BluePrintArmor":
                Rewards[5].SetActive(true);
                break;
            case "BluePrintDamage":
                Rewards[6].SetActive(true);
                break;

        }

        // Indices 0, 1 and 2 map to the left, middle and right chest animations; any other index
        // plays none.
        switch (openBox)
        {
            case 0:
                animChests.Play("ChoseLeft");
                break;
            case 1:
                animChests.Play("ChoseMiddle");
                break;
            case 2:
                animChests.Play("ChoseRight");
                break;
        }
        var info = animChests.GetCurrentAnimatorStateInfo(0);
        float maxTime = info.length;

        ItemObj.gameObject.SetActive(true);
        ItemObj.transform.GetChild(2).gameObject.SetActive(true);
        // Child 2 of ItemObj shows the prize amount, drawn from the same winReward entry that
        // ClickHandler will credit.
        ItemObj.transform.GetChild(2).GetComponent<Text>().text = "+" + shuffleRewards[winReward].count;
        float time = 0;
        while (time < maxTime)
        {
            time += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        CardObj.gameObject.SetActive(true);
        time = 0;
        MusicManager.SoundRewardInBox();
        while (time < animTakeReward.GetCurrentAnimatorStateInfo(0).length)
        {
            time += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Replaces any earlier listener, so one press of the take button starts a single
        // ClickHandler.
        takeAward.onClick.RemoveAllListeners();
        takeAward.onClick.AddListener(() => { StartCoroutine(ClickHandler()); });
    }

    /// <summary>
    /// Credits the winning reward by name: coins, premium currency and fuel go through their setter
    /// methods, and blueprint counts are added to the shop fields. It records one UpAnimation per
    /// grant for the upper panel.
    /// </summary>
    IEnumerator ClickHandler()
    {
        MusicManager.SetButtonMusic();
        animTakeReward.SetTrigger("TakeReward");
        float time = 0;
        float pauseTime = 0;

        while (time < pauseTime)
        {
            time += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Reads the same winReward entry that ShowReward displayed.
        var reward = shuffleRewards[winReward];
        var typeReward = reward.name;
        int count = shuffleRewards[winReward].count;
        List<GUIShopPanel.UpAnimation> _upList = new List<GUIShopPanel.UpAnimation>();
        switch (typeReward)
        {
            case "Money":
                ProgressCokies.shop.SetMoney(count, "Dalily Task", "Crossmenu");
                _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Coins, count));
                break;
            case "BluePrintArmor":
                ProgressCokies.shop.bluePrintArmor += count;
                _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Blueprints, count));
                break;
            case "BluePrintFuel":
                ProgressCokies.shop.bluePrintFuel += count;
                _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Blueprints, count));
                break;
            case "BluePrintEngine":
                ProgressCokies.shop.bluePrintSpeed += count;
                _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Blueprints, count));
                break;
            case "BluePrintDamage":
                ProgressCokies.shop.bluePrintDamage += count;
                _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Blueprints, count));
                break;
            case "Fuel":
                GlobalGame.Instance.SetFuel(count, "Dalily Task", "Crossmenu");
                _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Fuel, count));
                break;
            case "Prem":
                ProgressCokies.shop.AddPremMoney(count, "Daily Task", "Crossmenu");
                _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Premium, count));
                break;
        }

        // Deactivating the object runs OnDisable, which hides the card. No yield follows, so the
        // lines below still run in this call.
        gameObject.SetActive(false);
        if (onClose != null)
        {
            onClose();
        }
        // Runs after onClose, with the list of gains for the upper panel to animate.
        GUIUpperPanel.Instance._shopPanelAnimationUpPlay(_upList);
    }
}
