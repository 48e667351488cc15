/*
 * Drives a mission briefing panel. SetLevelMision(int id) records the chosen task and shows the
 * fuel cost and the tutorial map. The start button then runs StartClicked, which sends the player
 * to the garage when the task needs a car they don't own, and otherwise runs the AnimationFuel
 * coroutine, which may play the fuel animation and then loads the level. Task rows are shown or
 * hidden by task type, and kill counts are written into their "*" placeholder from a cached
 * template.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GUIBriefingWindow : MonoBehaviour
{

    public System.Action onClose;

    /// <summary>
    /// Reward catalogue, loaded on the first SearchImageReward call and reused after that.
    /// </summary>
    private DPRewards.RewardType RewardListRewards = null;

    [SerializeField]
    private BriefTask[] tasks;

    [SerializeField]
    private RawImage[] rewards;

    [SerializeField]
    private Text levelName;

    [SerializeField]
    private Text countFuel;


    [SerializeField]
    private Animator fuelAnim;

    [SerializeField]
    private Button startBtn;
    [SerializeField]
    private Button closeBriefing;

    [SerializeField]
    private GameObject AvatarsGo;

    [SerializeField]
    private GUIFriendList friendList;

    [SerializeField]
    private GameObject TutorialMapObject;


    [SerializeField]
    private GameObject fuelPrice;

    private int level;
    private int pack;
    private int idTask;
    /// <summary>
    /// Set once the fuel animation has started, and nothing in this class sets it back to false, so
    /// the animation and the IndexAlly write run at most once per window instance.
    /// </summary>
    private bool PlayAnimation = false;
    private Level currentLevel;
    /// <summary>
    /// Players with fewer won levels than this see TutorialMapObject when a mission is set.
    /// </summary>
    private int _countMaxLevel = 20;
    /// <summary>
    /// Keyed by each task Text component, holding its text before any count replaced the "*".
    /// </summary>
    private Dictionary<Text, string> _taskTextTemplates = new Dictionary<Text, string>();

    [System.ObsoleteAttribute("Use ID")]
    public void SetLevelMision(int pack, int level)
    {
        this.level = level;
        this.pack = pack;
        currentLevel = ConfigLoader.LevelsConfig._listLocation[pack]._level[level];
        // Slot i normally shows reward i. When this level's blueprint is already won and reward i
        // is the blueprint, the slot shows the next reward instead, and at the last config index
        // it wraps to reward 0: with three rewards and the blueprint at index 2, that slot shows
        // reward 0.
        for (int i = 0; i < rewards.Length; i++)
        {
            if (ProgressCokies.levels.Pack(pack).Level(level).WinsBluePrint &&
                ConfigLoader.LevelsConfig._listLocation[pack]._level[level]._reward[i].TypeReward == "BluePrint")
            {
                rewards[i].texture = (i == ConfigLoader.LevelsConfig._listLocation[pack]._level[level]._reward.Count - 1) ? SearchImageReward(ConfigLoader.LevelsConfig._listLocation[pack]._level[level]._reward[0].TypeReward) : SearchImageReward(ConfigLoader.LevelsConfig._listLocation[pack]._level[level]._reward[i + 1].TypeReward);
            }
            else
            {
                rewards[i].texture = SearchImageReward(ConfigLoader.LevelsConfig._listLocation[pack]._level[level]._reward[i].TypeReward);

            }
        }

        // Numbers are shown one-based and zero-padded, so pack 0, level 4 becomes "Mission 01_05".
        levelName.text = string.Format("Mission {0:D2}_{1:D2}", pack + 1, level + 1);

        SetMission(currentLevel);

        countFuel.text = "5";
    }

    public int ActiveIdTask
    {
        get { return idTask; }
    }

    [System.Serializable]
    public struct BriefTask
    {
        public MANTaskManager.eTypeTask typeTask;
        public Text textTask;
    }

    public void Awake()
    {
        startBtn.onClick.AddListener(() => { StartClicked(); });

        // Closing goes through IsActive so that onClose is raised before the panel is hidden.
        closeBriefing.onClick.AddListener(() => { IsActive = false; });

        // Picking a friend only stores the friend id for the level builder; it does not start the
        // level.
        friendList.playAction = OnPlayFaceBook;
    }

    void ClickCloseBriefing()
    {
        gameObject.SetActive(false);
    }

    void StartClicked()
    {
        MusicManager.SetButtonMusic();

        SCRTasksRelations.TaskItem task = ConfigLoader.TaskRelations.Task(ActiveIdTask);

        // A task tied to a single car can start only if that car is bought. That car is made the
        // chosen one before fuel is checked, so the fuel cost comes from that car.
        if (task.onlyOneCar)
        {
            if (ProgressCokies.shop.cars[task.needCar].bought)
            {
                ProgressCokies.progressGame.choosenCar = task.needCar;
                AnimationFuel();

                StartCoroutine(AnimationFuel());
            }
            else
            {
                MANGameManager.LoadScene(MANGameManager.eScenes.GarageScene, true, true);
            }
        }
        else
        {
            AnimationFuel();
             
            StartCoroutine(AnimationFuel());
        }
    }

    public void StartLevel()
    {
        // Runs the coroutine on the game manager, so it keeps running even if this window is
        // deactivated, which would stop coroutines started on this component.
        MANGameManager.instance.StartCoroutine(AnimationFuel());
    }

    public void OnPlayFaceBook(int obj)
    {
        MANLevelBuilder.friendId = obj;
    }

    private IEnumerator AnimationFuel()
    {
        // needFuel says whether the task type uses fuel; userNeedFuel is true when the player
        // holds at least the chosen car's fuel cost.
        bool needFuel = MANGameManager.IsNeedFuel(ConfigLoader.TaskRelations.Task(idTask).task);

        bool userNeedFuel = ProgressCokies.progressGame.CountFuel >= DPGameConfig.GetNeedFuel(ProgressCokies.progressGame.choosenCar);

        // && binds tighter than ||, so the animation plays when the task needs fuel and the player
        // has enough, or whenever fuel is infinite. The level is loaded below in every case, with
        // needFuel passed on.
        if (needFuel && userNeedFuel || ProgressCokies.progressGame.InfinityFuel)
        {
            if (!PlayAnimation)
            {
                PlayAnimation = true;
				
                List<GUIShopPanel.UpAnimation> _listDown = new List<GUIShopPanel.UpAnimation>();
				
				if( fuelAnim.gameObject.activeSelf && gameObject.activeSelf )
					fuelAnim.Play("New State");
		
                _listDown.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Fuel, 0));
                GUIUpperPanel.Instance._shopPanelAnimationDownPlay(_listDown);
                MusicManager.StartButtonMap();


				ProgressCokies.progressGame.IndexAlly = ActiveIdTask;

                // Gives the fuel animation and the panel slide time to show before the level load
                // begins.
                yield return new WaitForSeconds(0.75F);
            }
        }

        if (!ProgressCokies.progressGame.TutorialMapStart)
        {
            ProgressCokies.progressGame.TutorialMapStart = true;
        }

        ProgressCokies.progressGame.TapTutorial = false;
        MusicManager.StopAllMusic();
        MANLevelBuilder.LoadLevel(ActiveIdTask, needFuel);

        LogicCrossMenu.Enters.Clear();
    }

    /// <summary>
    /// Same fuel check and level load as AnimationFuel, but with no animator reset, no delay and no
    /// TapTutorial or music change.
    /// </summary>
    private void StartLoadLevel()
    {
        bool needFuel = MANGameManager.IsNeedFuel(ConfigLoader.TaskRelations.Task(idTask).task);
        bool _needFuel = ProgressCokies.progressGame.CountFuel >= DPGameConfig.GetNeedFuel(ProgressCokies.progressGame.choosenCar);
        if (needFuel && _needFuel || ProgressCokies.progressGame.InfinityFuel)
        {
            if (!PlayAnimation)
            {
                PlayAnimation = true;
                List<GUIShopPanel.UpAnimation> _listDown = new List<GUIShopPanel.UpAnimation>();
                _listDown.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Fuel, 0));
                GUIUpperPanel.Instance._shopPanelAnimationDownPlay(_listDown);
                MusicManager.StartButtonMap();
				ProgressCokies.progressGame.IndexAlly = idTask;
            }
        }

        if (!ProgressCokies.progressGame.TutorialMapStart)
        {
            ProgressCokies.progressGame.TutorialMapStart = true;
        }
        MANLevelBuilder.LoadLevel(idTask, needFuel);
        LogicCrossMenu.Enters.Clear();
    }

    [System.ObsoleteAttribute("Use task Item")]
    private void SetMission(Level typeTask)
    {
        // Each row is visible only when its task type matches the level's. Only the KillEnemies
        // row gets a number, which replaces the "*".
        for (int i = 0; i < tasks.Length; i++)
        {
            tasks[i].textTask.gameObject.SetActive(tasks[i].typeTask == typeTask.task);

            if (typeTask.task == MANTaskManager.eTypeTask.KillEnemies && tasks[i].typeTask == typeTask.task)
            {
                tasks[i].textTask.text = TaskTemplate(tasks[i].textTask).Replace("*", typeTask._value.ToString());
            }
        }
    }

    private void SetMission(SCRTasksRelations.TaskItem typeTask)
    {
        for (int i = 0; i < tasks.Length; i++)
        {
            tasks[i].textTask.gameObject.SetActive(tasks[i].typeTask == typeTask.task);

            if (typeTask.task == MANTaskManager.eTypeTask.KillEnemies && tasks[i].typeTask == typeTask.task)
            {
                tasks[i].textTask.text = TaskTemplate(tasks[i].textTask).Replace("*", typeTask.needValue.ToString());
            }
        }
    }

    // The text with its "*" placeholder, as it was before the first count was put in.
    private string TaskTemplate(Text textTask)
    {
        string template;
        // The first read is stored, so later calls replace "*" in the original text and not in
        // text that already holds an earlier count. For example, "Kill * enemies" stays the source
        // after the row has shown "Kill 5 enemies".
        if (!_taskTextTemplates.TryGetValue(textTask, out template))
            _taskTextTemplates[textTask] = template = textTask.text;
        return template;
    }

    public void SetLevelMision(int id)
    {
        idTask = id;
	// Shown while fewer than _countMaxLevel levels are won; this method does not hide it
	// otherwise.
	if(ProgressCokies.levels.CountWonLevels < _countMaxLevel)
	     TutorialMapObject.SetActive(true);

        // Linear search of the task config for the item whose id matches.
        SCRTasksRelations.TaskItem task = System.Array.Find<SCRTasksRelations.TaskItem>(ConfigLoader.TaskRelations.tasks, (w) => {
            return w.id == id;
        });

        ProgressCokies.Levels.LevelsItem level = ProgressCokies.levels.GetLevelByID(id);

        fuelPrice.gameObject.SetActive(MANGameManager.IsNeedFuel(task.task));

        // Starts from the chosen car's fuel cost, which IsStaticPriceFuel may replace by
        // reference. The result is shown with a minus sign, so 3 shows as "-3".
        int needFuel = DPGameConfig.GetNeedFuel(ProgressCokies.progressGame.choosenCar);

        MANGameManager.IsStaticPriceFuel(task.task, ref needFuel);

        countFuel.text = string.Format("-{0}", needFuel);
    }

    //then return texture's texture
    private Texture2D SearchImageReward(string type)
    {
        // Loads the CNFRewardType asset from Resources on first use. Returns the image of the
        // first entry whose TypeReward matches, or null if none does.
        if (RewardListRewards == null)
            RewardListRewards = Resources.Load("CNFRewardType") as DPRewards.RewardType;

        for (int i = 0; i < RewardListRewards.RewardList.Count; i++)
        {
            if (RewardListRewards.RewardList[i].TypeReward == type)
            {
                return RewardListRewards.RewardList[i].Image;
            }
        }
        return null;
    }

    public bool IsActive
    {
        get { return gameObject.activeSelf; }
        // onClose runs on every assignment, opening as well as closing, before the active state
        // changes.
        set
        {
            if (onClose != null)
                onClose();

            gameObject.SetActive(value);
        }
    }
}
