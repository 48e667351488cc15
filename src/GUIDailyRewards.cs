/*
 * Runs the daily reward chest screen. Init loads the reward set for the current box tier, applies
 * that tier's material, fills one content slot per reward and starts the Spawn intro. After Spawn
 * finishes, a chest click starts ShowReward, which picks one of the shuffled rewards, plays the
 * matching chest animation and then wires the take buttons to ClickHandler. ClickHandler grants
 * the reward, advances the persisted box counter, hides the screen and calls the close callback.
 * The flags blockSpawn, canClick and clickedChest allow one pick per opening, and none before the
 * intro ends.
 */
using System.Collections;
using System.Collections.Generic;
using static SCRDailyRewardNew;
using UnityEngine;
using UnityEngine.UI;

public class GUIDailyRewards : MonoBehaviour
{
    public SkinnedMeshRenderer[] materialsBox;
    public Button takeAward, takeAwardTint;
    public Button[] boxReward;
    public Animator AninChest, AnimCardMix, AnimTakereward;
    public GameObject CardObj,ItemObj;
    /// <summary>
    /// Reward visuals indexed by type in ShowReward: 0 Money, 1 Prem, 2 Fuel, then 3 to 6 for
    /// BluePrintFuel, BluePrintEngine, BluePrintArmor and BluePrintDamage.
    /// </summary>
    public GameObject[] Rewards;
    /// <summary>
    /// One slot per entry of myreward, filled in LoadMixCards, so it needs at least as many objects
    /// as the selected reward list.
    /// </summary>
    public GameObject[] contents;
    /// <summary>
    /// Set by the first accepted chest click and cleared only in Init, so each opening allows a
    /// single pick.
    /// </summary>
    private bool clickedChest = false;
    private bool canClick;
    private System.Action onClose;
    private List<SCRDailyRewardNew.DailyReward> myreward = new List<SCRDailyRewardNew.DailyReward>();
    private ListDailyReward rewards;
    private UnityEngine.Material boxMaterial;
    private int reward;
    /// <summary>
    /// Set true in OnEnable and false when Spawn completes; while it is true, ClickChest ignores
    /// clicks.
    /// </summary>
    private bool blockSpawn = false;

    public void Init(System.Action close)
    {
        onClose = close;
        gameObject.SetActive(true);
        clickedChest = false;
        // The day counter selects the reward set and the opened-box count selects the material;
        // both are read before LoadMixCards uses rewards.
        rewards = ConfigLoader.DailyRewardNew.GetReward(ProgressCokies.gamesMission.daydailyreward);
        boxMaterial = ConfigLoader.DailyRewardNew.GetMaterial(ProgressCokies.gamesMission.countOpenBox);
        LoadMixCards();
        SetMaterialBox();

        StartCoroutine(Spawn());

        for (int i = 0; i < boxReward.Length; i++)
        {
            // Copy of i for the lambda, because capturing the shared loop variable would give
            // every button the final value.
            int index = i;
            // Clearing first keeps repeated Init calls from stacking duplicate click handlers.
            boxReward[i].onClick.RemoveAllListeners();
            boxReward[i].onClick.AddListener(() => { ClickChest(index); });
        }
    }
    private void SetMaterialBox()
    {
        for (int i = 0; i < materialsBox.Length; i++)
        {
            materialsBox[i].material = boxMaterial;
        }
    }

    /// <summary>
    /// Hides the revealed card so the next opening starts without it.
    /// </summary>
    void OnDisable()
    {
        CardObj.gameObject.SetActive(false);
    }

    private void ClickChest(int index)
    {
        if (blockSpawn)
            return;
        if (!clickedChest && canClick)
        {
            MusicManager.SetOpenBox();
            clickedChest = true;
            StartCoroutine(ShowReward(AninChest, index));
        }
    }
    #region LoadReward
    private void LoadMixCards()
    {
        // Counts 0, 1 and 2 pick boxder, boxsilver and boxgold; any other count leaves myreward
        // unchanged, initially an empty list.
        int countBox = ProgressCokies.gamesMission.countOpenBox;
        switch (countBox)
        {
            case 0:
                myreward = rewards.boxder;
                break;
            case 1:
                myreward = rewards.boxsilver;
                break;
            case 2:
                myreward = rewards.boxgold;
                break;
        }

        // The comparer ignores its arguments and returns a random sign, so sorting the copy
        // shuffles it while the config list keeps its order. Random.Range(-1, 2) yields -1, 0 or
        // 1, and Mathf.Sign maps 0 to 1, so about two thirds of comparisons return 1.
        var compare = new MyCompare();
        var temp = new List<SCRDailyRewardNew.DailyReward>(myreward);
        temp.Sort(compare);
        myreward = temp;

        for (int i = 0; i < myreward.Count; i++)
        {
            int j;
            // Every child is hidden before the count label and one icon are enabled, so a reused
            // slot shows no earlier icon.
            for(j=0;j<contents[i].transform.childCount;j++)
            {
                contents[i].transform.GetChild(j).gameObject.SetActive(false);
            }
            string itemName = myreward[i].reward;
            {
                // Child 1 holds the count text; for example, a count of 50 shows "+50".
                contents[i].transform.GetChild(1).gameObject.SetActive(true);
                contents[i].transform.GetChild(1).GetComponent<Text>().text = "+" + myreward[i].count.ToString();
            }

            // Each type has a fixed icon child index, and an unknown type leaves only the count
            // label visible.
            switch (itemName)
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
    #endregion

    private IEnumerator Spawn()
    {
        AninChest.Play("Spawn");
        // Waits for the clip length in unscaled time, so the wait still advances when
        // Time.timeScale is 0.
        float timesLoad = AninChest.GetCurrentAnimatorStateInfo(0).length;
        float currentTime = 0;
        while (currentTime < timesLoad)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        AnimCardMix.gameObject.SetActive(true);
        AnimCardMix.Play("CardMixAnimation");
        timesLoad = AnimCardMix.GetCurrentAnimatorStateInfo(0).length;
        currentTime = 0;
        while (currentTime < timesLoad)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Chest clicks are accepted only after both intro animations have played.
        blockSpawn = false;
        canClick = true;
    }

    /// <summary>
    /// Returns a uniform random index from 0 to boxReward.Length - 1, and the result does not
    /// depend on openBox. ShowReward uses it to index myreward, which therefore needs at least
    /// boxReward.Length entries.
    /// </summary>
    public int GetRandReward(int openBox)
    {
        var boxRewardsAvailable = new List<int>();
        for (int i = 0; i < boxReward.Length; i++)
        {
            boxRewardsAvailable.Add(i);
        }

        int index = boxRewardsAvailable[Random.Range(0, boxRewardsAvailable.Count)];

        return index;
    }

    private void OnEnable()
    {
        blockSpawn = true;
    }

    private IEnumerator ShowReward(Animator an, int openBox)
    {
        AnimCardMix.gameObject.SetActive(false);
        // Stored in the field so ClickHandler grants the same reward later; the local string named
        // reward below shadows the field, so the field is reached through this.
        this.reward = GetRandReward(openBox);
        takeAward.gameObject.SetActive(false);
        string reward = myreward[this.reward].reward;
        // All reward visuals are hidden first, so only the one matching the picked type shows.
        System.Array.ForEach(Rewards, go => { go.SetActive(false); });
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
        // openBox, the index of the clicked button, only chooses the left, middle or right opening
        // animation.
        switch (openBox)
        {
            case 0:
                AninChest.Play("ChoseLeft");
                break;
            case 1:
                AninChest.Play("ChoseMiddle");
                break;
            case 2:
                AninChest.Play("ChoseRight");
                break;
        }
        float maxTime = AninChest.GetCurrentAnimatorStateInfo(0).length;

        ItemObj.gameObject.SetActive(true);
        // Child 2 of ItemObj shows the amount that will be granted.
        ItemObj.transform.GetChild(2).gameObject.SetActive(true);
        ItemObj.transform.GetChild(2).GetComponent<Text>().text ="+" + myreward[this.reward].count;

        float currentTime = 0;
        while (currentTime < maxTime)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        CardObj.gameObject.SetActive(true);
        currentTime = 0;
        MusicManager.SoundRewardInBox();

        while (currentTime < AnimTakereward.GetCurrentAnimatorStateInfo(0).length)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }


        // The take buttons get their handlers only after both waits; removing listeners first
        // stops an earlier opening's handler from firing as well.
        takeAward.onClick.RemoveAllListeners();
        takeAward.onClick.AddListener(() =>
        {
            StartCoroutine(ClickHandler());
        });

        takeAwardTint.onClick.RemoveAllListeners();
        takeAwardTint.onClick.AddListener(() =>
        {
            StartCoroutine(ClickHandler());
        });
    }

    private IEnumerator ClickHandler()
    {
        MusicManager.SetButtonMusic();
        // Moves the persisted counter to the next tier. After the third box, when the count goes
        // from 2 to 3, the day's reward is marked claimed.
        ProgressCokies.gamesMission.countOpenBox++;
        if (ProgressCokies.gamesMission.countOpenBox >= 3)
        {
            ProgressCokies.gamesMission.claimedDayliReward = true;
        }
        AnimTakereward.SetTrigger("TakeReward");
        float currentTime = 0;
        float pauseTime = 0;
        while (currentTime < pauseTime)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        // reward is the index stored by ShowReward, so the granted item matches the one shown.
        string type = myreward[reward].reward;
        int count = myreward[reward].count;
        List<GUIShopPanel.UpAnimation> _upList = new List<GUIShopPanel.UpAnimation>();
        // Each type updates its own stored balance and queues one upper-panel animation with the
        // same amount. An unknown type grants nothing and leaves the list empty.
        switch (type)
        {
            case "Money":
                ProgressCokies.shop.SetMoney(count, "Dalily Task", "Crossmenu");
                _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Coins, count));
                break;
            case "BluePrintArmor":
                ProgressCokies.shop.bluePrintArmor += count;
                _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlArror, count));
                break;
            case "BluePrintFuel":
                ProgressCokies.shop.bluePrintFuel += count;
                _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlFuel, count));
                break;
            case "BluePrintEngine":
                ProgressCokies.shop.bluePrintSpeed += count;
                _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlEngine, count));
                break;
            case "BluePrintDamage":
                ProgressCokies.shop.bluePrintDamage += count;
                _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlDamege, count));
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
        // Deactivating the object stops its coroutines at their next yield; the lines below still
        // run because no yield follows.
        gameObject.SetActive(false);
        LogicCrossMenu.Instance.ActiveMarkerCrossMenu();
        // onClose is null when Init was given null.
        if (onClose != null)
            onClose();
        GUIUpperPanel.Instance._shopPanelAnimationUpPlay(_upList);
    }

    private class MyCompare : IComparer<SCRDailyRewardNew.DailyReward>
    {
        public int Compare(SCRDailyRewardNew.DailyReward x, SCRDailyRewardNew.DailyReward y)
        {
            int rnd = Random.Range(-1, 2);
            return (int)Mathf.Sign(rnd);
        }
    }
}
