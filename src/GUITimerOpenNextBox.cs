/*
 * Runs the daily-chest countdown panel: while it is shown, Update measures the time left until
 * ProgressCokies.gamesMission.openNextBox, prints it and derives a premium-currency price to skip
 * it. The player can shorten the wait by watching a reward video, which removes timeSkip minutes,
 * or pay the price, which moves the deadline into the past and opens the chest at once. OpenBox
 * plays the chest animation, hands over to GUIDailyRewards, and that panel's callback sets the
 * next deadline through AddHours. Init must run before the countdown starts, OnClose stops it, and
 * the isOpen flag keeps a second open sequence from starting.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUITimerOpenNextBox : MonoBehaviour
{
  /// <summary>
  /// Hours of wait AddHours sets when countOpenBox is 1; any other count uses TIMEROPENGOLDBOX.
  /// </summary>
  public const int TIMERSOPENSILEVRBOX = 2;
  public const int TIMEROPENGOLDBOX = 3;
  public const int PRICEFOR2HOURS = 16;
  public Text timer;

  [SerializeField]
  private Text timeEnd;
  [SerializeField]
  private Text PriceOpenBox;
  /// <summary>
  /// Minutes taken off openNextBox per completed video; Init also puts this value into the skip
  /// button label.
  /// </summary>
  [SerializeField]
  private float timeSkip;
  [SerializeField]
  private Button btnClose;
  [SerializeField]
  private Button btnCloseTab;
  [SerializeField]
  private Button skipReward;
  [SerializeField]
  private Button openBox;
  [SerializeField]
  private Button buyBoxBtn;
  [SerializeField]
  private SmartLocalization.Editor.LocalizedText localizedSkip;
  [SerializeField]
  private GUIDailyRewards rewards;
  [SerializeField]
  private Animator openChest;
  [SerializeField]
  private GameObject _gameObject;
  [SerializeField]
  private GameObject connectFail;
  [SerializeField]
  private GameObject[] animationOpenBox;
  [SerializeField]
  private Animator animatorSkipTime;

  private void Start()
  {
    // Only btnClose is wired without a null check, so it must be assigned in the inspector.
    btnClose.onClick.AddListener(() => this.OnClose());

    if (skipReward != null)
    {
      skipReward.onClick.AddListener(() => this.SkipTimer());
    }

    if (openBox != null)
    {
      openBox.onClick.AddListener(() => this.OpenBox());
    }

    if (buyBoxBtn != null)
    {
      buyBoxBtn.onClick.AddListener(() => this.BuyBox());
    }

    if (btnCloseTab != null)
    {
      btnCloseTab.onClick.AddListener(() => this.OnClose());
    }

  }

  private void OnEnable()
  {
    // Paired with the removal in OnDisable so a disabled panel no longer reacts to advert updates.
    AdvertWrapper.instance.SetAdvert += NoAdvert;
  }

  private void NoAdvert(AdvertWrapper.eRewardVideoType type, int count)
  {
    // Hides the skip button once no chest videos remain; updates for other video types are
    // ignored.
    if (type == AdvertWrapper.eRewardVideoType.Chest && count == 0)
    {
      skipReward.gameObject.SetActive(false);
    }
  }

  public void SkipTimer()
  {
    AdvertWrapper.instance.SendRequestRewardVideoEvent(AdvertWrapper.eRewardVideoType.Chest, this.onVideoComplete, this.onVideoNotAvailable, "Skip timer open box");
    // Visibility is refreshed right after the request, so the button disappears as soon as
    // CheckRewardVideo reports no chest video left.
    skipReward.gameObject.SetActive(AdvertWrapper.instance.CheckRewardVideo(AdvertWrapper.eRewardVideoType.Chest));
  }

  private void BuyBox()
  {
    // With too little premium money the shop opens with the needed price and nothing is spent.
    if (ProgressCokies.shop.premMoney < this._currentPrice)
    {
      GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Premium, this._currentPrice, SCRShopMagazine.eTypeShopBuy.Coins);
      return;
    }

    ProgressCokies.shop.AddPremMoney(-this._currentPrice, "Speed Up Daily Chest", string.Empty);
    // One hour in the past makes the deadline already passed, so Update sees zero time left and
    // the price drops to 0.
    ProgressCokies.gamesMission.openNextBox = DateTime.UtcNow.AddHours(-1);

    animatorSkipTime.gameObject.SetActive(true);
    StartCoroutine(AnimatorEffect());

    // OpenBox also closes the panel; the skip-time effect keeps running in its own coroutine.
    this.OpenBox();
  }

  private void OpenBox()
  {
    // Stops a second tap from starting another chest animation and reward before the first
    // finishes; isOpen is cleared only inside OpenChest.
    if (isOpen)
    {
      return;
    }

    isOpen = true;
    StartCoroutine(OpenChest());

    this.OnClose();
  }

  /// <summary>
  /// Waits for the length of the effect animator's current state, counted in scaled frame time,
  /// then hides the effect object.
  /// </summary>
  private IEnumerator AnimatorEffect()
  {
    float currectTime = 0.0f;
    float maxTime = animatorSkipTime.GetCurrentAnimatorStateInfo(0).length;

    while (currectTime < maxTime)
    {
      currectTime += Time.deltaTime;
      yield return new WaitForEndOfFrame();
    }

    animatorSkipTime.gameObject.SetActive(false);
  }

  private IEnumerator OpenChest()
  {
    openChest.SetTrigger("ChestPress");

    float time = 0f;

    // The state length is read again each frame, so the wait follows the state the ChestPress
    // trigger moves into.
    while (time < openChest.GetCurrentAnimatorStateInfo(0).length)
    {
      time += Time.deltaTime;
      yield return new WaitForEndOfFrame();
    }

    // The reward flow runs only while today's reward is unclaimed; otherwise the flag is reset so
    // the chest can be pressed again.
    if (ProgressCokies.gamesMission.claimedDayliReward == false)
    {
      LogicCrossMenu.Instance.IsRewarded = true;
      LogicCrossMenu.Instance.Block();
      // Cross-menu input stays blocked until GUIDailyRewards invokes this callback, which restores
      // the idle chest and starts the next wait through AddHours.
      rewards.Init(() =>
      {
        isOpen = false;
        LogicCrossMenu.Instance.UnBlock();
        LogicCrossMenu.Instance.SetMaterialBox();
        
        openChest.Play("CrossmenuchestIdle_noGlow");
        AddHours();
        LogicCrossMenu.Instance.IsRewarded = false;
        LogicCrossMenu.Instance.SetBoxActived();
      });

    }
    else
    {
      isOpen = false;
    }
  }

  public static void AddHours()
  {
    // Example: countOpenBox 1 sets now plus 2 hours, while 0 or 2 set now plus 3 hours; nothing
    // changes once the reward is claimed.
    if (!ProgressCokies.gamesMission.claimedDayliReward)
    {
      float addDalay = ProgressCokies.gamesMission.countOpenBox == 1 ? TIMERSOPENSILEVRBOX : TIMEROPENGOLDBOX;
      ProgressCokies.gamesMission.openNextBox = DateTime.UtcNow.AddHours(addDalay);
    }
  }

  private void onVideoNotAvailable()
  {
    this.DisableTint();
    this.connectFail.SetActive(true);
  }

  /// <summary>
  /// A successful video shifts the deadline back by timeSkip minutes, e.g. 30 off a deadline 45
  /// minutes away leaves 15; a failed one shows the connection error.
  /// </summary>
  private void onVideoComplete(bool obj)
  {
    this.DisableTint(true);

    if (obj == true)
    {
      if (!AdvertWrapper.instance.CheckRewardVideo(AdvertWrapper.eRewardVideoType.Chest))
      {
        skipReward.gameObject.SetActive(false);
      }

      ProgressCokies.gamesMission.openNextBox = ProgressCokies.gamesMission.openNextBox.AddMinutes(-timeSkip);
      LogicCrossMenu.Instance.IsRewarded = false;
    }
    else
    {
      this.connectFail.SetActive(true);
    }
  }

  private void DisableTint(bool skipanim = false)
  {
  }

  private IEnumerator VideoTintDisable(Animator anim, bool animTime = false)
  {
    float time = 0f;

    while (time < anim.GetCurrentAnimatorStateInfo(0).length)
    {
      time += Time.deltaTime;
      yield return new WaitForEndOfFrame();
    }

    anim.gameObject.SetActive(false);

    if (animTime)
    {
      animatorSkipTime.gameObject.SetActive(true);
      StartCoroutine(AnimatorEffect());
    }
  }

  public void OnClose()
  {
    // Clearing isInit stops Update's countdown and price refresh until Init runs again.
    _gameObject.SetActive(false);
    isInit = false;
    // Removes the back-button action that Init registered.
    MANInputBackManager.Instance.DestroyLast(this.OnClose);

    if (onClose != null)
    {
      onClose();
    }
  }

  public void OnDisable()
  {
    AdvertWrapper.instance.SetAdvert -= NoAdvert;
  }

  /// <summary>
  /// Returns false without rebuilding when the panel is already visible; the skip label is
  /// refreshed either way.
  /// </summary>
  public bool Init(Action close)
  {
    var txt = skipReward.GetComponentInChildren<Text>(true);
    string skipShursTxtRaw = SmartLocalization.MANLocalizationManager.Instance.GetWord(localizedSkip.localizedKey);
    // The localized text uses "*" as the place for the minutes value.
    skipShursTxtRaw = skipShursTxtRaw.Replace("*", timeSkip.ToString());

    txt.text = skipShursTxtRaw;

    if (_gameObject.activeSelf)
    {
      return false;
    }

    MANInputBackManager.Instance.RegisterAction(OnClose);
    this.daylimission = ConfigLoader.DailyRewardNew.GetReward(ProgressCokies.gamesMission.daydailyreward);

    // Slots below countOpenBox are dimmed through their parent's CanvasGroup and only the slot
    // equal to it animates; e.g. countOpenBox 1 dims slot 0, animates slot 1 and leaves slot 2
    // inactive with its alpha untouched.
    for (int i = 0; i < animationOpenBox.Length; i++)
    {
      if (i < ProgressCokies.gamesMission.countOpenBox)
      {
        animationOpenBox[i].transform.parent.GetComponent<CanvasGroup>().alpha = 0.5f;
      }
      animationOpenBox[i].SetActive(ProgressCokies.gamesMission.countOpenBox == i);
    }

    this.skipReward.gameObject.SetActive(AdvertWrapper.instance.CheckRewardVideo(AdvertWrapper.eRewardVideoType.Chest));
    // The panel always opens in the waiting layout; Update swaps to the open button once the time
    // reaches zero.
    this.buyBoxBtn.gameObject.SetActive(true);
    this.openBox.gameObject.SetActive(false);

    this._gameObject.SetActive(true);

    this.onClose = close;

    this.isInit = true;

    return true;
  }

  public void Update()
  {
    // These chest checks run even before Init, keeping the chest in its locked state while the
    // deadline is in the future and back to idle once it passes.
    if (ProgressCokies.gamesMission.openNextBox > DateTime.UtcNow && openChest.gameObject.activeSelf)
    {
      if (!openChest.GetCurrentAnimatorStateInfo(0).IsName("blockBox"))
      {
        openChest.Play("blockBox");
      }
    }

    if (ProgressCokies.gamesMission.openNextBox < DateTime.UtcNow && openChest.gameObject.activeSelf)
    {
      if (openChest.GetCurrentAnimatorStateInfo(0).IsName("blockBox"))
      {
        LogicCrossMenu.Instance.IsRewarded = false;
        openChest.Play("CrossmenuchestIdle_noGlow");
      }
    }

    if (!this.isInit)
    {
      return;
    }

    // Subtracting the later of the two times clamps the remainder at zero, so a past deadline
    // yields 0 instead of a negative span.
    var time = ProgressCokies.gamesMission.openNextBox - ((ProgressCokies.gamesMission.openNextBox < DateTime.UtcNow) ? ProgressCokies.gamesMission.openNextBox : DateTime.UtcNow);
    float totalSeconds = (float)time.TotalSeconds;

    const float priceCoeff = 0.125f;

    // One price unit per started 0.125 hour (450 seconds): 3600 s left costs 8, 451 s costs 2 and
    // 0 s costs 0.
    this.CurrentPrice = (int)Mathf.Ceil(totalSeconds/(priceCoeff*60*60));

    timer.text = Helpers.TimeToString(totalSeconds);

    // Checking the open button keeps this switch to a single run per Init.
    if (totalSeconds <= 0 && !this.openBox.gameObject.activeSelf)
    {
      this.skipReward.gameObject.SetActive(false);
      this.buyBoxBtn.gameObject.SetActive(false);
      this.openBox.gameObject.SetActive(true);
      openChest.Play("CrossmenuchestIdle_noGlow");
    }

    // Time to the next local midnight, e.g. 5400 seconds at 22:30; this uses local time while the
    // chest deadline uses UTC.
    var date = DateTime.Now.AddDays(1);
    var dateTomorrow = date.Date;
    double deltaTime = (dateTomorrow - DateTime.Now).TotalSeconds;

    if (timeEnd != null)
    {
      timeEnd.text = Helpers.TimeToString((float)deltaTime);
    }
 }

  #region private parameter

  private int CurrentPrice
  {
    get { return this._currentPrice; }
    // The label is rewritten only when the price changes, so a first price of 0, equal to the
    // field's default, leaves the text as it was.
    set
    {
      if (this._currentPrice != value)
      {
        PriceOpenBox.text = string.Format("{0}", value);
      }

      this._currentPrice = value;
    }
  }

  private SCRDailyRewardNew.ListDailyReward daylimission;
  private System.Action onClose;
  private bool isInit;
  private int _currentPrice;
  private bool isOpen;


  #endregion
}
