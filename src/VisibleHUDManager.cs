/*
 * Pushes gameplay values onto the HUD: bar fill amounts, timers, rocket and kill counts, tutorial
 * arrows and the active task label. Other code calls its setters, and several of them return
 * silently when their UI reference is unassigned. SetTaskBar picks the task label by child index
 * in two mirrored hierarchies, TaskParent and TaskParentPause. For kill tasks,
 * SetDestroyEnemiesChild caches the target count and text fields and subscribes to language
 * changes, and SetCountKilsEnemy then fills the '*' placeholder with the kills still needed. Start
 * must run before the stat position setters, and OnDisable removes the language handler.
 */
using SmartLocalization;
using SmartLocalization.Editor;
using System;
using System.Collections;
using System.Collections.Generic;
using ELLETECSoundEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VisibleHUDManager : MonoBehaviour
{
    public enum ResultatInWin
    {
        Win,
        Lose,
        TimeOff,
        EndFuel,
        Support
    }

	#region public fields
    [Header("Images")]
	public Image HpBarImage;
	public Image BoosterImage;
	public Image ProgressBar;
	public Image FuelImage;
	public Image HpEnemyBar;
	public Image SupportHpBar;
	public Image BoosterHpProgress;
	public Image BoosterFuelProgress;
    [Header("HP borders")]
	public RectTransform HPBorderPlayer;
	public RectTransform HPBorderSupport;
	[Header("Button")]
	public Button Resume;
	public Button Pause;
	public Button Reset;
	public Button ResetFinich;
	public Button Exit;
	public Button ExitFinich;
	public Button LeftUp;
	public Button LeftDown;
	public Button RightUp;
	public Button RightDown;
	public Button ButtonOption;
	public Button SkipCinematics;
	public Button ButtonYesRestart;
	public Button ButtonNoRestart;
	[Header("Text")]
	public Text VisibleTimer;
	public Text DeathMatchTimer;
	public Text MissionName;
	public Text MissionNumber;
	public Text CountRockets;
	public Text TextCountFuel;
	public Text textCount;
	public Text CountRocketFb;
	[Header("GameObject")]
	public GameObject TaskParent;
	public GameObject TaskParentPause;
	public GameObject TutorialParent;
	public GameObject PauseObject;
	public GameObject ParentHpBar;
	public GameObject StatPlayer;
	public GameObject RocketCountObject;
	public GameObject AreYouSure;
	public GameObject StatFbUser;
	public GameObject ParentBox;
	public GameObject[] Boosters;
	public GameObject[] NitroButtonAnimatorEffect;
	public GameObject[] PauseChest;
	public GameObject[] PauseDificle;
    [Header("Tutorial Effects")]
	public GameObject tutorialGas;
	public GameObject tutorialTurret;
	public GameObject tutorialBrake;
	public GameObject tutorialRocket;
	[Header("Scrollbar")]
	public Scrollbar MyPos;
	public Scrollbar EnemyPosition;
	public Scrollbar TheftAuto;
	public Scrollbar AllyBar;
	[Header("SmartLocalization")]
	public LocalizedText LocalizedMission;
	public LocalizedText LocalizedMissionPause;
	public LocalizedText LocalozadMissionNumber;
	[Header("Animator")]
	public Animator AnimationFuel;
	public Animator AnimationSpawn;
	public Animator ComboKills;
	public Animator AnimationKills;
	public Animator AnimatorTimer;
	public Animator AnimatorRocketAdd;
	public Animator ChangeWeapon;
    public List<Image> ListAnimation = new List<Image>();
	[Header("Other")]
	public FinishWindow FinishResult;
	public HUDFriendHpBar friendHp;
	public GUIDialogueController dialogue;
	public Color ColorNotFuel;
    [Header("Big Damage Items")]
	public GameObject damageParent;
    public Text damageText;
    #region green effect
    public CanvasGroup groupHud;
    public Camera HudCamera;
    #endregion
    #endregion

    #region private fields
    /// <summary>
    /// Set once SetDestroyEnemiesChild subscribes OnChange, so that OnDisable unsubscribes only
    /// when a subscription was made.
    /// </summary>
    private bool killsEnemy;
    /// <summary>
    /// Target kill count, read from the task config for MANBaseManager.taskId.
    /// </summary>
    private int  CountKills;
    /// <summary>
    /// Kills still required (CountKills minus kills so far), kept so a language change can redraw
    /// the same number.
    /// </summary>
    private int  LastCountKills;
    /// <summary>
    /// Name of the tutorial tip whose arrow is currently shown, or empty once hidden.
    /// </summary>
    private string tutLast = string.Empty;
    /// <summary>
    /// Brief-window mission text whose '*' placeholder shows the remaining kills; assigned in
    /// SetDestroyEnemiesChild.
    /// </summary>
    private Text needText;
    private Text needTextPause;
    private RectTransform PleyerTransform;
    private RectTransform FbPlayerTransform;
    #endregion

    /// <summary>
    /// Fires the killCount trigger only when withAnim is true, and always shows the count.
    /// </summary>
    public void SetKills(int count, bool withAnim = true)
    {
        if(withAnim)
        {
            AnimationKills.SetTrigger("killCount");
        }
        textCount.text = count.ToString();
    }

	public void SetHpBar(float value)
	{
		if (HpBarImage == null)
			return;

		HpBarImage.fillAmount = value;
	}

	public void SetBoosterHpBar(float value)
	{
		if (BoosterHpProgress == null)
			return;

		BoosterHpProgress.fillAmount = value;
	}

	public void SetFuelBar(float value)
	{
		if (FuelImage == null)
			return;

		FuelImage.fillAmount = value;

        // The same fraction drives the Fuel animator parameter, so AnimationFuel must be assigned
        // whenever FuelImage is.
        AnimationFuel.SetFloat("Fuel", value);
	}

	public void SetBoosterFuelBar(float value)
	{
		if (BoosterFuelProgress == null)
			return;

		BoosterFuelProgress.fillAmount = value;
	}
	
	public void SetProgressBar(float value)
	{
		if (ProgressBar == null)
			return;

		ProgressBar.fillAmount = value;
	}

	public void EnableAllyProgress(bool enable)
	{
		AllyBar.gameObject.SetActive(enable);
	}

	public void SetAllyProgress(float value)
	{
		AllyBar.value = value;
	}

	public void SetVisibleTime(string time)
	{
		if (VisibleTimer != null)
		{
			VisibleTimer.text = time;
		}
	}

	/// <summary>
	/// Feeds the timer animator only while the timer text object is itself set active, whatever its
	/// parents' state.
	/// </summary>
	public void SetVisibleTime(float time)
	{
		if (VisibleTimer.gameObject.activeSelf)
		{
			AnimatorTimer.SetFloat("Time",time);
		}
	}

	/// <summary>
	/// Keeps the MyPos scrollbar equal to ProgressBar's fill every frame, so callers only set the
	/// bar; ProgressBar and MyPos must both be assigned here.
	/// </summary>
	public void Update()
	{
		MyPos.value = ProgressBar.fillAmount;
	}

	/// <summary>
	/// Tip types without a case below show no arrow but still update tutLast.
	/// </summary>
	public void SetVisibleTutorialArrow(bool value, ELLETECTutorial.eTypeTutorialTip type)
	{
		switch (type)
		{
			case ELLETECTutorial.eTypeTutorialTip.Acceleration:
				tutorialGas.gameObject.SetActive(value);
				break;
			case ELLETECTutorial.eTypeTutorialTip.BrakeSpeed:
				tutorialBrake.gameObject.SetActive(value);
				break;

			case ELLETECTutorial.eTypeTutorialTip.ChangeWeapon:
				tutorialTurret.gameObject.SetActive(value);
				break;
            case ELLETECTutorial.eTypeTutorialTip.Rocket:
                tutorialRocket.gameObject.SetActive(value);
                break;
		}

		if (value)
		{
            tutLast = type.ToString();
		}
		else
		{
            tutLast = string.Empty;
		}
	}

    public void SetPlayerDamage(int value)
    {
        damageParent.gameObject.SetActive(true);
        // E.g. a value of 35 is shown as "35%".
        damageText.text = value + "%";
    }

	public void SetDeathMatch(bool visible, string timer)
	{
		if (DeathMatchTimer == null)
			return;

		DeathMatchTimer.text = timer;

		// Toggles the GameObject only when the requested visibility differs; isActiveAndEnabled
		// also reflects parent and component state.
		if (DeathMatchTimer.isActiveAndEnabled != visible)
		{
			DeathMatchTimer.gameObject.SetActive(visible);
		}
	}

	public void SetVisibleCountRocket(string count)
	{
		CountRockets.text = count;
	}

	public void SetVisibleCountFBRocket(string count)
	{
		CountRocketFb.text = count;
	}

    /// <summary>
    /// count is the kills made so far. With a target of 10 and count 3, LastCountKills becomes 7
    /// and both localized texts show 7. A count above the target returns without touching the text.
    /// Needs SetDestroyEnemiesChild first, for needText and the LocalizedMission fields.
    /// </summary>
    public void SetCountKilsEnemy(int count)
    {
        string needLeng = MANLocalizationManager.Instance.GetWord(LocalizedMission.localizedKey);
        string needLengPause = MANLocalizationManager.Instance.GetWord(LocalizedMissionPause.localizedKey);

		// Reaching the target exactly triggers the task music cue, and the text below is still
		// updated to show 0.
		if (CountKills - count == 0)
		{
			MusicManager.OnTask();
		}


        if(CountKills - count < 0)
            return;

        LastCountKills =  CountKills - count;
        needText.text = needLeng.Replace("*", LastCountKills.ToString());
        needTextPause.text = needLengPause.Replace("*", LastCountKills.ToString());

    }

	public void SetPositionPlayerStat(Vector3 _newPos)
	{
        // Uses the RectTransform cached in Start; z of the Vector3 is dropped on conversion to the
        // Vector2 anchoredPosition.
        PleyerTransform.anchoredPosition = _newPos;
	}

	public void SetPoisitionFBPlayerStat(Vector3 _newPos)
	{
        FbPlayerTransform.anchoredPosition = _newPos;
	}

	/// <summary>
	/// Child index per task: 0 ToFinish, 1 KillEnemies, 2 KillBoss, 3 Support, 4 Time, 5
	/// KillEnemiesByTime. The loop indexes TaskParentPause with TaskParent's child count, so the
	/// pause hierarchy needs at least as many children.
	/// </summary>
	public void SetTaskBar(MANTaskManager.eTypeTask task)
	{
		for (int i = 0; i < TaskParent.transform.childCount; i++)
		{
			TaskParent.transform.GetChild(i).gameObject.SetActive(false);
       		TaskParentPause.transform.GetChild(i).gameObject.SetActive(false);
		}

		PauseObject.SetActive(true);

		switch (task)
		{
            case MANTaskManager.eTypeTask.KillBoss:
                TaskParent.transform.GetChild(2).gameObject.SetActive(true);
                TaskParentPause.transform.GetChild(2).gameObject.SetActive(true);
                break;
            case MANTaskManager.eTypeTask.KillEnemies:
                SetDestroyEnemiesChild(1);
                break;
            case MANTaskManager.eTypeTask.KillEnemiesByTime:
                SetDestroyEnemiesChild(5);
                break;
            case MANTaskManager.eTypeTask.Support:
                TaskParent.transform.GetChild(3).gameObject.SetActive(true);
                TaskParentPause.transform.GetChild(3).gameObject.SetActive(true);
                break;
            case MANTaskManager.eTypeTask.Time:
                TaskParent.transform.GetChild(4).gameObject.SetActive(true);
                TaskParentPause.transform.GetChild(4).gameObject.SetActive(true);
                break;
            case MANTaskManager.eTypeTask.ToFinish:
                TaskParent.transform.GetChild(0).gameObject.SetActive(true);
                TaskParentPause.transform.GetChild(0).gameObject.SetActive(true);
                break;
            default:
                break;
		}


		PauseObject.SetActive(false);
	}

	public void SetVisibleComboKills(int count)
	{
        if (ComboKills != null)
        {
            // Takes the first Text under ComboKills, inactive ones included; a count of 3 shows
            // "3x".
            Text text = ComboKills.gameObject.GetComponentInChildren<Text>(true);
            if (text != null)
            {
                text.text = string.Format("{0}x", count);
            }
            StartCoroutine(StartVisibleComboKills());
        }
	}

    /// <summary>
    /// Sets the Combo trigger, then waits for the current state's length; nothing follows the wait.
    /// </summary>
    IEnumerator StartVisibleComboKills()
    {
        ComboKills.SetTrigger("Combo");
        yield return new WaitForSeconds(ComboKills.GetCurrentAnimatorStateInfo(0).length);
    }

	/// <summary>
	/// Shows the chosen label in both hierarchies, caches the brief-window MissionName and the
	/// pause label's Text, and reads the target from the task config. Repointing LocalizedMission
	/// and LocalizedMissionPause to the chosen labels makes later rewrites use those labels' keys.
	/// </summary>
	private void SetDestroyEnemiesChild(int child)
	{
		killsEnemy = true;
        MANLocalizationManager.Instance.OnChangeLanguage += OnChange;

		TaskParent.transform.GetChild(child).gameObject.SetActive(true);
		TaskParentPause.transform.GetChild(child).gameObject.SetActive(true);
		needText = LogicHUDController.Instance.brifWindows.MissionName;
        needTextPause = TaskParentPause.transform.GetChild(child).gameObject.GetComponent<Text>();
        CountKills = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).needValue;
        // Replace on the current text works only while it still holds the '*' template; later
        // updates rebuild from the localized word instead.
        needText.text = needText.text.Replace("*", CountKills.ToString());
        needTextPause.text = needTextPause.text.Replace("*", CountKills.ToString());
	    LastCountKills = CountKills;

		LocalizedMission = TaskParent.transform.GetChild(child).GetComponent<LocalizedText>();
		LocalizedMissionPause = TaskParentPause.transform.GetChild(child).GetComponent<LocalizedText>();
	}

	public void OnChange(LanguageManager obj)
	{
        // Defers the rewrite to a coroutine rather than writing during the event.
        StartCoroutine(IELangChange());
	}

    IEnumerator IELangChange()
    {
		// Writes after everything else done in this frame, so the localized word carries the
		// remaining count in place of '*'.
		yield return new WaitForEndOfFrame();
        string needLeng = MANLocalizationManager.Instance.GetWord(LocalizedMission.localizedKey);
        string needLengPause = MANLocalizationManager.Instance.GetWord(LocalizedMissionPause.localizedKey);

        needText.text = needLeng.Replace("*", LastCountKills.ToString());
        needTextPause.text = needLengPause.Replace("*", LastCountKills.ToString());
    }

	void Start()
	{
        // Caches the transforms moved by SetPositionPlayerStat and SetPoisitionFBPlayerStat.
        PleyerTransform = StatPlayer.GetComponent<RectTransform>();
		FbPlayerTransform = StatFbUser.GetComponent<RectTransform>();
	}

	void OnDisable()
	{
		if (killsEnemy)
		{
            MANLocalizationManager.Instance.OnChangeLanguage -= OnChange;
		}
		// Cleared so that a later disable does not unsubscribe again unless SetDestroyEnemiesChild
		// has subscribed anew.
		killsEnemy = false;
	}

}
