/*
 * Builds and runs the mission map screen. When enabled, it walks the task unlock graph from its
 * root tasks, sets up a mission card for each open task, and configures the map point each task
 * sits on. It then centres the map, highlights the selectable points and starts rotating the
 * task-giver avatars. Cards come from a stack pool that the first OnEnable seeds from the
 * serialized list and OnDisable refills, while ListPrototype holds only the cards used in the
 * current showing. Clicking a point narrows the cards to that point's missions, clicking a card
 * selects one mission and opens its briefing, and ClickMapClearMission undoes either selection. A
 * blueprint filter requested through the static findBl is applied once and cleared; activated
 * tasks that are not yet open send the player to the saloon instead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine.UI;
using LevelsItem = ProgressCokies.Levels.LevelsItem;

//работа классов.
// 1)При нажатие на кнопку читаем данные о заданиие если оно выполняеться ищем его позицию в масиве префабов
// если не найдено то итин дальше ищим пустой префаб если и пустых префабов нету то инициализируем новый 
// дальше этому тасску передаём новую позицию и помещаем в масив . если задание выполнено и мы хотим перейти дальше то заполняем префаб с не выполнеными заданиями  

public class MissionLoadMultiTasks : MonoBehaviour
{
    /// <summary>
    /// Saloon controller that is told which task giver to open when a click lands on an activated
    /// task that is not yet open.
    /// </summary>
    [SerializeField] SaloonMan _saloon;
    [Header("GameObjects")]
    public GameObject MissionArea;
    /// <summary>
    /// Card prefab instantiated under MissionArea when neither the pool nor the current list can
    /// supply a card.
    /// </summary>
    public GameObject Prototype;
    public GameObject Saloon;

    [Header("Tansforms")]
    public Transform parentAvatars;
    public Transform parentFrames;

    /// <summary>
    /// ListPrototype starts with serialized cards that seed the pool. InitPrototypeMission then
    /// fills it for each showing, and OnDisable empties it back into the pool.
    /// </summary>
    [Header("Scripts")]
    public List<PrototypeScript> ListPrototype = new List<PrototypeScript>();
    public MissionPointsList PointMap;

    [Header("Others")]
    public RawImage ProtImageReward;
    public Button MapButton;

    [SerializeField] Animator AnimationStart;
    /// <summary>
    /// Seconds the crossfade between the two avatar images takes in MapAvatarsV3. At zero or below,
    /// the fade loop never runs and the images keep their colours.
    /// </summary>
    public float TimeAlpfaTint = 1f;

    /// <summary>
    /// Blueprint reward type requested before the map opens. OnEnable copies it into isFindBl and
    /// FiltrToBluePrint clears it, so one request filters one showing only.
    /// </summary>
    public static string findBl = string.Empty;

    /// <summary>
    /// IsFiltr is true while ClickMapClearMission is registered as a back action, so the action is
    /// registered once and removed once.
    /// </summary>
    bool IsFiltr, isReversSort;
    /// <summary>
    /// Set only in SortToActiveMission when the map opens from an active briefing, and never reset
    /// here.
    /// </summary>
    bool _activatedLevel;
    /// <summary>
    /// While true, both click handlers and ClickMapClearMission return at once.
    /// </summary>
    bool _isTutorial;
    /// <summary>
    /// Last content anchored position computed to centre the map on a point: the negative of that
    /// point's anchored position.
    /// </summary>
    Vector2 AvgAnchor;
    Vector2 vecLoc = -Vector2.one;
    /// <summary>
    /// Static; -Vector3.one means nothing is saved. OnDisable moves the scroll view only when
    /// another value is present, then puts the marker back.
    /// </summary>
    static Vector3 StartPosition = -Vector3.one;
    /// <summary>
    /// Per-showing copy of findBl. It is used by the first point click and cleared there, in
    /// ClickMapClearMission and in OnDisable.
    /// </summary>
    string isFindBl = string.Empty;
    DPRewards.RewardType RewardListRewards;
    SCRTasksRelations ConfigTask;
    /// <summary>
    /// Last map point set up by InitializationClick. OnEnable treats a non-null value as proof that
    /// some point exists, and OnDisable does not reset it.
    /// </summary>
    GameObject Point;
    RawImage im;
    MarkerInMission cnfMarker;

    ScrollRect rectSroll;
    SpamPosition point;
    /// <summary>
    /// Tasks already visited by SetLevelsInOrder, in visit order. HasAllIds checks parents against
    /// it, and OnEnable clears it before each walk.
    /// </summary>
    List<SCRTasksRelations.TaskItem> sortedTasks = new List<SCRTasksRelations.TaskItem>();

    GameObject InitPrototypeGameObject;
    PrototypeScript prot;

    /// <summary>
    /// Distinct points set up by InitializationClick. They are used later to stop animations and
    /// restore labels and markers.
    /// </summary>
    List<SpamPosition> spawns = new List<SpamPosition>();
    /// <summary>
    /// Ids of tasks already spawned in this showing, so a task reached twice in the walk is set up
    /// once. Cleared in OnDisable.
    /// </summary>
    List<int> initMission = new List<int>();

    /// <summary>
    /// Pool of cards. Popped by InitPrototypeMission; every card in ListPrototype is pushed back by
    /// OnDisable.
    /// </summary>
    Stack<PrototypeScript> stackOjbect = new Stack<PrototypeScript>();

    SCRTasksRelations.TaskItem[] allLevels;

    private void OnEnable()
    {
        // The pool is seeded only when empty, which is the first enable. Later enables find the
        // cards that OnDisable pushed back.
        if (stackOjbect.Count == 0)
        {
            for (int i = 0; i< ListPrototype.Count; i++)
            {
                stackOjbect.Push(ListPrototype[i]);
            }
            ListPrototype.Clear();
        }

        MusicManager.StopGui();
        MusicManager.MapBackMusic();

        sortedTasks.Clear();

        // With no opened level there is nothing to show, so the player goes to the saloon and
        // nothing below is set up.
        if (!ProgressCokies.levels.HasOpenedLevel)
        {
            OpenSaloon();
            return;
        }

        RewardListRewards = ConfigLoader.TypeReward;
        ConfigTask = ConfigLoader.TaskRelations;
        cnfMarker = ConfigLoader.MarkerMission;

        // Removing before adding keeps one listener across repeated enables.
        MapButton.onClick.RemoveListener(ClickMapClearMission);
        MapButton.onClick.AddListener(ClickMapClearMission);

        if (PointMap.ListNameScene.Count == 0)
        {
            Debug.Log("Point map list multitasks == 0");
            return;
        }

        allLevels = ConfigTask.tasks;
        // Starts the walk from root tasks, those with an empty openBy. It creates the cards and
        // configures the points, so it must run before the filtering and sorting below, which work
        // on ListPrototype and Point.
        SetLevelsInOrder(allLevels, Array.FindAll(allLevels, w => w.openBy.Length == 0));

        if (Point != null)
        {
            MusicManager.OnOpenMap();

            // A pending blueprint request replaces the default selection. Either path then hides
            // points whose name digit is beyond the highest unlocked one.
            if (findBl != string.Empty)
            {
                isFindBl = findBl;

                FiltrToBluePrint();
                DeactivePoint();
            }
            else
            {
                SortToActiveMission();
                DeactivePoint();
            }

            SetStars();
        }

        StartCoroutine(MapAvatarsV3());

        // If the filter is still pending here, the first visible card is selected and its briefing
        // opened.
        if (isFindBl != string.Empty)
        {
            isReversSort = true;
            ActiveFirstPrototype();
        }

        SortPrototypesRevers();

        // Tutorial mode applies only when the map opened from an active briefing and fewer than
        // three levels are won.
        _isTutorial = _activatedLevel && ProgressCokies.levels.CountWonLevels < 3;

        // Below five wins the card list stays hidden. ClickMapClearMission also returns early
        // then, so it cannot show the cards again.
        if (ProgressCokies.levels.CountWonLevels < 5)
        {
            for (int i = 0; i < ListPrototype.Count; i++)
                ListPrototype[i].gameObject.SetActive(false);
        }

        StartCoroutine(StartShowAnim());
    }

    void OpenSaloon()
    {
        // All switching happens inside the transition callback. Deactivating this object's parent
        // comes last and leads to OnDisable, which returns the cards to the pool.
        MANGameManager.Transition(() =>
        {
            MusicManager.StopAllMusic();
            Saloon.SetActive(true);

            MANGameManager.StateChange(MANGameManager.eStates.Saloon, true);

            GUIUpperPanel.Instance.ChangeTypePanel(GUIUpperPanel.eTypePanel.Saloon);
            GUIUpperPanel.Instance.typePanel = GUIUpperPanel.eTypePanel.Saloon;

            LogicCrossMenu.Instance.ViewObjectCrossmenu.SetVisibleBar(true);

            transform.parent.gameObject.SetActive(false);
        });
    }

    IEnumerator StartShowAnim()
    {
        // Polls once per frame until the preloader is inactive, then waits one more frame before
        // playing the side bar spawn animation.
        while( PreloaderGUI.Instance.Active )
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();

        AnimationStart.Play(("MapSideBarSpawn"));
    }

    void ActiveSelected()
    {
        // Shows the card of every level that is both open and activated, matching card to task by
        // name. It only switches cards on and never hides any.
        List<LevelsItem> cokiesData = ProgressCokies.levels.levelTasks.FindAll(w => w.isOpen && w.activatedLevel);
        SCRTasksRelations.TaskItem task = null;

        for (int i = 0; i < cokiesData.Count; i++)
        {
            task = ConfigLoader.TaskRelations.Task(cokiesData[i].id);

            var p = ListPrototype.Find(w => w.NameConfigMission == task.name);
            if (p != null)
                p.gameObject.SetActive(true);
        }
    }

    void ActiveFirstPrototype()
    {
        // Takes the first visible card in list order, centres the map on its point, opens its
        // briefing and marks it as clicked.
        var ps = ListPrototype.Find(w => w.gameObject.activeSelf);

        if (ps != null)
        {
            var point = PointMap.FindSpam(ps.NameConfigMission);
            if (point != null)
                TransformMapToPoint(point.gameObject);

            SCRTasksRelations.TaskItem task = Array.Find(ConfigLoader.TaskRelations.tasks, w => w.name == ps.NameConfigMission);

            if (task != null)
            {
                LogicCrossMenu.Instance.SetBriefing(task.id);

                ps.ClickMission.SetActive(true);
                ps.ActiveMission.SetActive(false);
            }
        }

        // Every visible card, the selected one included, then loses its ActiveMission highlight,
        // leaving only ClickMission on the selected card.
        var listProt = ListPrototype.FindAll(w => w.gameObject.activeSelf);

        for (int i = 0; i < listProt.Count; i++)
            listProt[i].ActiveMission.SetActive(false);
    }

    void FiltrToBluePrint()
    {
        // Registering the back action lets the back input undo the filter through
        // ClickMapClearMission.
        MANInputBackManager.Instance.RegisterAction(ClickMapClearMission);

        IsFiltr = true;

        // All cards are hidden first, so only matches end up visible.
        for (int i = 0; i < ListPrototype.Count; ++i)
            ListPrototype[i].gameObject.SetActive(false);

        int countTask = 0;

        bool setMissionToActive = false;

        LevelsItem levelCokies = null;

        SCRTasksRelations.TaskItem sctask = null;
        for (int i = 0; i < ListPrototype.Count; i++)
        {
            setMissionToActive = false;
            sctask = Array.Find(allLevels, w => w.name == ListPrototype[i].NameConfigMission);
            levelCokies = ProgressCokies.levels.GetLevelByID(sctask.id);

            // A card matches if the requested type sits at the current reward slot or a later one.
            // Example: typeReward [A, B, A], rewardBluePrint 1, findBl A: slot 0 is skipped as
            // already passed, slot 2 matches. The loop stops at the first match, so each card
            // counts once.
            for (int j = 0; j < ListPrototype[i].typeReward.Length && !setMissionToActive; j++)
            {
                if (ListPrototype[i].typeReward[j] == findBl && j >= levelCokies.rewardBluePrint)
                {
                    ListPrototype[i].gameObject.SetActive(true);
                    ListPrototype[i].ActiveMission.SetActive(true);

                    setMissionToActive = true;
                    countTask++;
                }
            }
        }

        // Each visible card recentres the map, so the last one in list order decides the final
        // view. Every matching point starts its animation.
        for (int i = 0; i < ListPrototype.Count; i++)
        {
            if (ListPrototype[i].gameObject.activeSelf)
            {
                SpamPosition tmp = PointMap.FindSpam(ListPrototype[i].NameConfigMission);
                if (tmp != null)
                {
                    TransformMapToPoint(tmp.gameObject);

                    StartCoroutine(SetAnimation(tmp, true));
                    MusicManager.SetPlayMarkerInMap();
                }
            }
        }

        // With exactly one matching card, its briefing opens directly.
        if (countTask == 1)
        {
            var ps = ListPrototype.Find(w => { bool a = true;  return  w.gameObject.activeSelf  == a; });
            if (ps != null)
            {
                for (int i = 0; i < allLevels.Length; i++)
                {
                    if (allLevels[i].name == ps.NameConfigMission)
                    {
                        LogicCrossMenu.Instance.SetBriefing(allLevels[i].id);
                    }
                }
            }
        }

        // Clearing the static request makes the next enable take the default path unless a new
        // request is set.
        findBl = string.Empty;
    }

    void ActiveAnimator()
    {
        LevelsItem cokiesData = null;

        for (int i = 0; i < allLevels.Length; i++)
        {
            cokiesData = ProgressCokies.levels.GetLevelByID(allLevels[i].id);

            // The condition reduces to activatedLevel, so every activated level, open or not, gets
            // its point animated, its marker set and the marker sound played.
            if (cokiesData.isOpen && cokiesData.activatedLevel || !cokiesData.isOpen && cokiesData.activatedLevel)
            {
                SpamPosition spam = PointMap.FindSpam(allLevels[i].name);
                try
                {
                    StartCoroutine(SetAnimation(spam, true));
                }
                catch (Exception )
                {
                    Debug.Log("adadad");
                }
                SetImage(spam, allLevels[i].id);

                MusicManager.SetPlayMarkerInMap();
            }
        }

    }

    void SortToActiveMission()
    {
        // если мы попали с creation (Дополнительного меню)
        // то мы спавним только одну миссию которая оназана в остчёт в таск рилишенс
        if (LogicCrossMenu.Instance.IsActiveBriefing)
        {
            // This flag, together with fewer than three wins, turns on tutorial mode in OnEnable.
            _activatedLevel = true;

            int activeID = LogicCrossMenu.Instance.ViewObjectCrossmenu.briefWindow.ActiveIdTask;
            // Only the briefed task's card stays visible, highlighted, with its point centred and
            // animated.
            ListPrototype.ForEach(item =>
            {
                if (item.gameObject.activeSelf)
                    item.gameObject.SetActive(false);
            });

            SCRTasksRelations.TaskItem task = ConfigLoader.TaskRelations.Task(activeID);

            PrototypeScript proto = ListPrototype.Find(w => w.NameConfigMission == task.name);
            if (proto == null)
                Debug.LogError("wtf not find prototype");
            else
            {
                proto.gameObject.SetActive(true);
                proto.ActiveMission.SetActive(true);

                var point = PointMap.FindSpam(task.name);
                if (point != null)
                {
                    TransformMapToPoint(point.gameObject);

                    StartCoroutine(SetAnimation(point, true));
                    SetImage(point, activeID);
                }

                MusicManager.SetPlayMarkerInMap();
            }
        }
        else
        {
            // дефолтный выбор если ты зашол в миссию - активировать освобождения важных союзников

            List<int> idMissions = new List<int>();

            // Ids of levels that are both open and activated.
            List<LevelsItem> cokiesDatass = ProgressCokies.levels.levelTasks.FindAll(w => w.isOpen && w.activatedLevel);
            for (int i = 0; i < cokiesDatass.Count; i++)
                idMissions.Add(cokiesDatass[i].id);

            if (idMissions.Count != 0)
            {
                SCRTasksRelations.TaskItem stconfig = null;
                bool heHasPerformanceMission = false; // есть ли миссии выполнение < 1 или другое <

                int idMission = 0;

                //для миссий уже активированные и доступные для выбора
                for (int i = 0; i < idMissions.Count; i++)
                {
                    stconfig = ConfigLoader.TaskRelations.Task(idMissions[i]);
                    if (stconfig.task != MANTaskManager.eTypeTask.RescueFriend && stconfig.task != MANTaskManager.eTypeTask.TheftAuto)
                    {
                        heHasPerformanceMission = true;
                        idMission = stconfig.id;
                    }
                }

                // If every open activated level is a rescue or theft, activated levels not yet
                // open are tried the same way. If none qualify there either, idMission stays 0.
                if (!heHasPerformanceMission)
                {
                    cokiesDatass = ProgressCokies.levels.levelTasks.FindAll(w => w.isOpen == false && w.activatedLevel);

                    for (int i = 0; i < cokiesDatass.Count; i++)
                    {
                        stconfig = ConfigLoader.TaskRelations.Task(cokiesDatass[i].id);
                        if (stconfig.task != MANTaskManager.eTypeTask.RescueFriend && stconfig.task != MANTaskManager.eTypeTask.TheftAuto)
                        {
                            idMission = stconfig.id;
                        }
                    }
                }

                stconfig = ConfigLoader.TaskRelations.Task(idMission);
                SpamPosition sp = PointMap.FindSpam(stconfig.name);
                TransformMapToPoint(sp.gameObject);

                // With more than one open activated level, all of their cards are shown. A single
                // one keeps the current visibility.
                if (idMissions.Count != 1)
                {
                    ActiveSelected();
                }
            }
            else
            {
                // No open activated level: the centre is chosen among activated levels not yet
                // open, with the same rescue and theft exclusion and the last match winning.
                cokiesDatass = ProgressCokies.levels.levelTasks.FindAll(w => w.activatedLevel && !w.isOpen);

                if (cokiesDatass.Count != 0)
                {
                    int idMission = 0;
                    bool heHasPerformanceMission = false;
                    SCRTasksRelations.TaskItem config = null;

                    for (int i = 0; i < cokiesDatass.Count; i++)
                    {
                        config = ConfigLoader.TaskRelations.Task(cokiesDatass[i].id);
                        if (config.task != MANTaskManager.eTypeTask.RescueFriend && config.task != MANTaskManager.eTypeTask.TheftAuto)
                        {
                            heHasPerformanceMission = true;
                            idMission = config.id;
                        }
                    }

                    if (heHasPerformanceMission)
                    {
                        TransformMapToPoint(PointMap.FindSpam(ConfigLoader.TaskRelations.Task(idMission).name).gameObject);
                    }
                    else
                    {
                        // Without a qualifying point, the null path centres on the ally task
                        // stored in progress and shows every card. ActiveSelected then has nothing
                        // left to switch on.
                        isReversSort = true;
                        TransformMapToPoint(null);
                        ActiveSelected();
                    }
                }
                else
                {
                    isReversSort = true;
                    TransformMapToPoint(null);
                    ActiveSelected();
                }
            }

            idMissions.Clear();

            // Runs on every default path, so all activated points animate whichever one was
            // centred.
            ActiveAnimator();
        }
    }

    void TransformMapToPoint(GameObject point)
    {
        // Moves the scroll content so the given point lands at the content origin, and caches the
        // ScrollRect taken from the second child. A null point means: centre on the ally task's
        // point and show all cards.
        if (point != null)
        {
            //необходимо для нормальной стыковки с дальнейшем обновлением точки
            ScrollRect scroll = rectSroll = transform.GetChild(1).GetComponent<ScrollRect>();

            RectTransform rectParent = scroll.content;
            RectTransform rect = point.GetComponent<RectTransform>();

            // устанавливаем ее в ноль из - за неуверенного состояния точек
            scroll.normalizedPosition = Vector2.zero;

            // Example: a point at anchored (300, -120) puts the content at (-300, 120).
            rectParent.anchoredPosition = Vector2.zero - rect.anchoredPosition;
            // Writing back a clamped normalized position pulls the content inside the scroll
            // bounds when the point lies near an edge.
            scroll.normalizedPosition = new Vector2(Mathf.Clamp01(scroll.normalizedPosition.x), Mathf.Clamp01(scroll.normalizedPosition.y));

            AvgAnchor = rectParent.anchoredPosition;
        }
        else
        {
            // Looks up the point of the task whose id is IndexAlly in progress. Every card is
            // shown before the view moves, and if no point matches, the view stays where it is.
            var point0 = PointMap.FindSpam(ConfigLoader.TaskRelations.Task( ProgressCokies.progressGame.IndexAlly).name);

            ListPrototype.ForEach(item =>
            {
                if (!item.gameObject.activeSelf)
                    item.gameObject.SetActive(true);
            });

            if (point0 != null)
                TransformMapToPoint(point0.gameObject);
        }
    }

    void SetStars()
    {
        var tasks = ConfigLoader.TaskRelations.tasks;

        SpamPosition sSpawn = null;

        // Only tasks with a progress record pass their won count to their map point.
        for (int i = 0; i < tasks.Length; i++)
        {
            var level = ProgressCokies.levels.GetLevelByID(tasks[i].id);

            if (level != null)
            {
                sSpawn = PointMap.FindSpam(tasks[i].name);
                sSpawn.SetWon(ProgressCokies.levels.GetLevelByID(tasks[i].id).countWon);
            }
        }
    }

    void DeactivePoint()
    {
        // Highest name digit among unlocked tasks. It starts at 1, so points with digit 1 are
        // never hidden here.
        int CountIprotant = 1;
        int thisSmartMission = 1;

        SCRTasksRelations.TaskItem[] tasks = ConfigLoader.TaskRelations.tasks;

        LevelsItem mission_t = null;

        for (int i = 0; i < tasks.Length; i++)
        {
            mission_t = ProgressCokies.levels.GetLevelByID(tasks[i].id);

            // The condition reduces to isOpen or activatedLevel. The character at index 1 of the
            // task name must be a digit, or the exception carries that character.
            if (mission_t.isOpen || (mission_t.activatedLevel && !mission_t.isOpen))
            {
                try
                {
                    thisSmartMission = int.Parse(tasks[i].name[1].ToString());
                }
                catch (Exception ) { throw new Exception(tasks[i].name[1].ToString()); }

                // Example: unlocked names carry digits 1 and 2, so CountIprotant ends at 2 and
                // every point whose name has digit 3 or higher is hidden.
                if (thisSmartMission > CountIprotant)
                    CountIprotant = thisSmartMission;
            }
        }

        SpamPosition sp = null;

        for (int i = 0; i < tasks.Length; i++)
        {
            try
            {
                thisSmartMission = int.Parse(tasks[i].name[1].ToString());
            }
            catch (Exception ) { throw new Exception(tasks[i].name + "     " + tasks[i].name[1].ToString()); }
            sp = PointMap.FindSpam(tasks[i].name);
            // Points at or below the highest unlocked digit keep their current state; this method
            // only hides and never reactivates.
            if (int.Parse(tasks[i].name[1].ToString()) > CountIprotant && sp != null)
            {
                sp.gameObject.SetActive(false);
            }
        }
    }

    void SetLevelsInOrder(SCRTasksRelations.TaskItem[] alltasks ,SCRTasksRelations.TaskItem[] tasks)
    {
        // Walks the unlock graph wave by wave. Each task in the wave is spawned and recorded in
        // sortedTasks, and each task it opens is queued for the next wave once all of its openBy
        // parents are recorded and it is not recorded itself.
        List<SCRTasksRelations.TaskItem> tmp = new List<SCRTasksRelations.TaskItem>();

        for (int i = 0; i < tasks.Length; i++)
        {
            SetToSpawnPositionTask(tasks[i]);

            sortedTasks.Add(tasks[i]);

            for (int j = 0; j < tasks[i].openId.Length; j++)
            {
                var t = Array.Find(alltasks, w => w.id == tasks[i].openId[j]);
                if (t != null)
                {
                    // Because recording happens during the wave, parents earlier in the same array
                    // already count. Example: root R opens X and Y, and Y is also opened by X.
                    // While R is processed, X is not recorded, so Y waits; in the next wave X is
                    // recorded and Y is queued.
                    if (HasAllIds(t) && sortedTasks.FindIndex(w => w.id == tasks[i].openId[j]) == -1)
                        tmp.Add(Array.Find(alltasks, w => w.id == tasks[i].openId[j]));
                }
            }
        }

        // Recursion stops when a wave queues nothing.
        if (tmp.Count > 0)
        {
            SetLevelsInOrder(alltasks, tmp.ToArray());
        }
    }

    bool HasAllIds(SCRTasksRelations.TaskItem task)
    {
        // True when every openBy id of the task is already in sortedTasks; a task with an empty
        // openBy always passes.
        for (int i = 0; i < task.openBy.Length; i++)
        {
            // проверяем наличие уже открытого ключа данной мисии если хотя-бы одно родителя не  
            // прошло проверку то пропускем мысию и добавляем в стек . если прошли проверку то задаём коордианты
            if (sortedTasks.FindIndex(w => task.openBy[i] == w.id) == -1)
            {
                return false;
            }
        }
        return true;
    }

    void SetToSpawnPositionTask(SCRTasksRelations.TaskItem task)
    {
        // Skipped when the task was already spawned this showing or its rewardBluePrint is 4 or
        // more.
        LevelsItem thisTask = ProgressCokies.levels.GetLevelByID(task.id);
        // if the point has already been set - then this move does not need
        if ( initMission.FindIndex(w => w == task.id) == -1 && thisTask.rewardBluePrint < 4)
        {
            //Если это задание на спасение или кражу не исполнено и активно не проверяется родитель !
            if (task.task == MANTaskManager.eTypeTask.RescueFriend || task.task == MANTaskManager.eTypeTask.TheftAuto)
            {
                // A rescue or theft task that is activated but not open returns either way,
                // whatever its dependants' progress, so it is neither recorded nor given a card or
                // point setup here.
                if (thisTask.isOpen == false && thisTask.activatedLevel == true)
                {
                    var parrentCokies = Array.FindAll(ConfigLoader.TaskRelations.tasks, w => Array.FindIndex(w.openBy, index => index == task.id) != -1);
                    LevelsItem parrentLevel = null;
                    for (int i = 0; i < parrentCokies.Length; i++)
                    {
                        parrentLevel = ProgressCokies.levels.GetLevelByID(parrentCokies[i].id);
                        if (parrentLevel.isOpen && parrentLevel.activatedLevel)
                            return;
                    }
                    return;
                }
            }

            // добавляем в список уже обработанных ключей 
            initMission.Add(task.id);
            // Recording the id before setup keeps later waves from spawning the task again.
            InitPrototypeMission(thisTask.id);
        }
    }

    void SortPrototypesRevers()
    {
        // Sorts ascending by indexMission, then makes each card's sibling index equal to its list
        // position so the layout follows that order.
        ListPrototype.Sort(sortReversPrototypes);

        for (int i = 0; i < ListPrototype.Count; i++)
            ListPrototype[i].gameObject.transform.SetSiblingIndex(i);
    }

    int sortReversPrototypes(PrototypeScript x, PrototypeScript y) { return x.indexMission.CompareTo(y.indexMission); }

    IEnumerator MapAvatarsV3()
    {
        // Waits one frame, then shows the first avatar on every visible point that has more than
        // one task-giver texture. Points with a single avatar are never rotated.
        yield return new WaitForEndOfFrame();

        bool rev = false;

        float currentTime = 0.0f;

        for (int i = 0; i < PointMap.ListNameScene.Count; i++)
        {
            if (PointMap.ListNameScene[i].gameObject.activeSelf && PointMap.ListNameScene[i].MorduChuvaki.Count > 1)
            {
                PointMap.ListNameScene[i].imageGiver.gameObject.SetActive(true);

                int j = PointMap.ListNameScene[i].ActiveMordocka;
                PointMap.ListNameScene[i].imageGiver.texture = PointMap.ListNameScene[i].MorduChuvaki[j];
            }
        }

        while (true)
        {
            // Every half second the next avatar goes into the image that is about to fade in:
            // imageGiver when rev is false, imageGiverOne when true.
            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < PointMap.ListNameScene.Count; i++)
            {
                if (PointMap.ListNameScene[i].blockShowMordochka)
                    continue;

                if (PointMap.ListNameScene[i].gameObject.activeSelf && PointMap.ListNameScene[i].MorduChuvaki.Count > 1)
                {
                    int c = PointMap.ListNameScene[i].ActiveMordocka;

                    if (!rev)
                        PointMap.ListNameScene[i].imageGiver.texture = PointMap.ListNameScene[i].MorduChuvaki[c];
                    else
                        PointMap.ListNameScene[i].imageGiverOne.texture = PointMap.ListNameScene[i].MorduChuvaki[c];

                    c++;

                    // The index wraps at the end of the list. Example with three avatars: index 2
                    // becomes 3, which is beyond the last index 2, so it returns to 0.
                    PointMap.ListNameScene[i].ActiveMordocka = (c <= PointMap.ListNameScene[i].MorduChuvaki.Count - 1 ? c : 0);
                }
            }

            yield return new WaitForEndOfFrame();

            currentTime = 0.0f;

            // Each frame, lerps the outgoing image toward clear and the incoming one toward white,
            // from their current colours. On the last pass the factor reaches 1 or more, so both
            // land exactly on their targets.
            while (currentTime < TimeAlpfaTint)
            {
                currentTime += Time.deltaTime;

                for (int i = 0; i < PointMap.ListNameScene.Count; i++)
                {
                    // Points with blockShowMordochka set, the one chosen in AllMission, are
                    // skipped in every phase, so their fixed avatar stays put.
                    if (PointMap.ListNameScene[i].blockShowMordochka)
                        continue;

                    RawImage currentRaw = rev ? PointMap.ListNameScene[i].imageGiver : PointMap.ListNameScene[i].imageGiverOne;
                    RawImage currentRaw1 = rev ? PointMap.ListNameScene[i].imageGiverOne : PointMap.ListNameScene[i].imageGiver;

                    if (PointMap.ListNameScene[i].gameObject.activeSelf && PointMap.ListNameScene[i].MorduChuvaki.Count > 1)
                    {
                        currentRaw.color = Color.Lerp(currentRaw.color, Color.clear, currentTime / TimeAlpfaTint);
                        currentRaw1.color = Color.Lerp(currentRaw1.color, Color.white, currentTime / TimeAlpfaTint);
                    }
                }
                yield return new WaitForEndOfFrame();
            }

            // then "kludge" in order to outlines were displayed correctly

            for (int i = 0; i < PointMap.ListNameScene.Count; i++)
            {
                if (PointMap.ListNameScene[i].blockShowMordochka)
                    continue;

                if (PointMap.ListNameScene[i].MorduChuvaki.Count > 1 && PointMap.ListNameScene[i].gameObject.activeSelf)
                {
                    // Moves the first child to sibling index 1, swapping the draw order of the
                    // first two children once per cycle.
                    PointMap.ListNameScene[i].transform.GetChild(0).SetSiblingIndex(1);
                }
            }
            // Flipping rev swaps which image is outgoing for the next cycle.
            rev = !rev;
            yield return new WaitForEndOfFrame();
        }
    }

    // метод проверяет миссию на ее наличие активации, и отключает или включает 
    void InitializationClick(int id, bool opened)
    {
        // Centres nothing; configures the map point of task id. Point and spawns are updated, and
        // the point is shown even when its task is closed.
        point = PointMap.FindSpam(ConfigTask.Task(id).name);
        int index_missionThis = ConfigLoader.TaskRelations.Task(id).id;

        if (point != null)
        {
            Point = point.gameObject;
            Point.SetActive(true);

           point.gameObject.SetActive(true);

            // The new-mission badge first follows opened; for opened tasks it is overwritten below
            // by activatedLevel.
            point.NewMission.gameObject.SetActive(opened);

            // мы будем обрабатывать только уникальные. Сделано для демо версии
            if (spawns.FindIndex(w => w.gameObject == point.gameObject) == -1)
                spawns.Add(point);

            if (opened)
            {
                im = point.missionPoint;
                SetImage(point, id);
                LevelsItem value = ProgressCokies.levels.GetLevelByID(id);

                point.NewMission.gameObject.SetActive(value.activatedLevel);

                SCRTasksRelations.TaskItem sctask = ConfigLoader.TaskRelations.Task(id);

                point.AnimatorEffect.enabled = false;

                point.LastIdMission = sctask.indexMission;

                point.NamePoint.text = string.Format("{0}", sctask.indexMapNumber);

                // Captures the index of the last card in the list at this moment. For tasks that
                // get a card, InitPrototypeMission calls this right after adding it, so the index
                // is that card's.
                int indexProt = ListPrototype.Count - 1;

                // Counts opened tasks on this point. ClickHandlerMissionLoad opens a briefing
                // directly when the count is 1.
                point.CountActiveMission++;

                // Clearing listeners first means the last opened task configured on a shared point
                // owns its click.
                point.button.onClick.RemoveAllListeners();

                point.button.onClick.AddListener(() => { ClickHandlerMissionLoad(index_missionThis, indexProt); });

                point.isActive = true;
                point.button.interactable = true;

                point.imageGiverOne.gameObject.SetActive(true);
                // Falls back to the RawImage on PointMap's second child when the point has no
                // imageGiver assigned.
                if (point.imageGiver == null)
                    point.imageGiver = PointMap.transform.GetChild(1).GetComponent<RawImage>();

                point.imageGiverOne.texture = ConfigLoader.AvatarsMap.FindTexture(ConfigTask.Task(id).taskGiver);

                // Each distinct task-giver texture is added once, so a point hosting several
                // givers gets more than one avatar and MapAvatarsV3 rotates it.
                bool has = false;
                for (int i = 0; i < point.MorduChuvaki.Count; i++)
                    if (ConfigLoader.AvatarsMap.FindTexture(ConfigTask.Task(id).taskGiver) == point.MorduChuvaki[i])
                        has = true;

                if (has == false)
                    point.MorduChuvaki.Add(ConfigLoader.AvatarsMap.FindTexture(ConfigTask.Task(id).taskGiver));
            }
            else
            {
                // A closed task does not overwrite a point already made active by an opened task
                // sharing it.
                if (point.isActive == false)
                {
                    point.NamePoint.text = string.Empty;
                    point.button.interactable = false;

                    im = point.missionPoint;

                    SetImage(point, id);
                    point.AnimatorEffect.enabled = false;
                }
            }
        }
    }

    Texture2D SearchImageReward(string type)
    {
        // Linear search returning the first reward image whose type name equals the given string.
        // It logs and returns null when none matches.
        for (int i = 0; i < RewardListRewards.RewardList.Count; i++)
        {
            if (RewardListRewards.RewardList[i].TypeReward == type)
            {
                return RewardListRewards.RewardList[i].Image;
            }
        }
        Debug.Log("ret null " + type);
        return null;
    }

    void SetImage(SpamPosition point, int id)
    {
        // A missing point is logged with the task name. The following access then fails and is
        // rethrown as ArgumentNullException with the original message.
        if (point == null)
        {
            Debug.LogError(ConfigLoader.TaskRelations.Task(id).name);
        }
        try
        {
            im = point.missionPoint;
        }
        catch (Exception e) { throw new ArgumentNullException(e.Message); }
        // Marker texture is chosen by the task's type, not by the task itself.
        Texture2D tmp = cnfMarker.FindMarker(ConfigTask.Task(id).task);
        int numberMordochka = 0;

        // Finds the first point whose ListMission contains this task's name and takes the task's
        // index in that list; it stays 0 when no point lists it.
        for (int i = 0; i < PointMap.ListNameScene.Count; i++)
        {
            int index = PointMap.ListNameScene[i].ListMission.FindIndex(w => w == ConfigLoader.TaskRelations.Task(id).name);
            if (index != -1)
            {
                numberMordochka = index;
                break;
            }
        }

        bool IsOpen = ProgressCokies.levels.GetLevelByID(id).isOpen;

        // The marker changes only for an open task or one listed first on its point. Example: a
        // point lists [A, B] and B is closed; setting B leaves the marker, setting A replaces it.
        if (IsOpen || numberMordochka == 0)
        {
            try
            {
                im.texture = tmp;
            }
            catch (Exception)
            {
                Debug.LogError("catch = " + im.gameObject.name);
            }
        }
    }

    // метод очитски точек карты и установки анимации 
    public void ClickMapClearMission()
    {
        // Does nothing in tutorial mode or below five wins, matching the hidden card list in
        // OnEnable.
        if (_isTutorial || ProgressCokies.levels.CountWonLevels < 5)
            return;

        // The back action is removed only if a filter or selection registered it.
        if (IsFiltr)
        {
            IsFiltr = false;
            MANInputBackManager.Instance.DestroyLast(ClickMapClearMission);
        }
        isFindBl = string.Empty;

        PointMap.ListNameScene.ForEach(item =>
       {
           if (item.blockShowMordochka)
               item.blockShowMordochka = false;
       });

        MusicManager.OnDeactiveMarkerMap();
        MusicManager.SetButtonMusic();
        // Every card is shown again with both highlights off.
        for (int i = 0; i < ListPrototype.Count; i++)
        {
            ListPrototype[i].gameObject.SetActive(true);
            ListPrototype[i].ActiveMission.SetActive(false);
            ListPrototype[i].ClickMission.SetActive(false);
        }

        SCRTasksRelations.TaskItem sctask = null;
        // Animation stops only on visible points, while label and marker are restored on every
        // active point from the task whose indexMission equals LastIdMission.
        for (int i = 0; i < spawns.Count; i++)
        {
            if (spawns[i].gameObject.activeSelf)
            {
                StartCoroutine(SetAnimation(spawns[i], false));
            }

            sctask = Array.Find(ConfigLoader.TaskRelations.tasks, w => w.indexMission == spawns[i].LastIdMission);
            if (spawns[i].isActive)
            {
                spawns[i].NamePoint.text = string.Format("{0}", sctask.indexMapNumber);
                int id = sctask.id;
                SetImage(spawns[i], id);
            }
        }

        var tasks = ConfigLoader.TaskRelations.tasks;
        LevelsItem level = null;
        int idTask = 0;
        bool done = false;
        // Cards of open activated levels are highlighted and their points animated.
        for (int i = 0; i < ListPrototype.Count; i++)
        {
            if (ListPrototype[i].gameObject.activeSelf)
            {
                sctask = Array.Find(tasks, w => w.name == ListPrototype[i].NameConfigMission);

                idTask = sctask.id;

                level = ProgressCokies.levels.GetLevelByID(idTask);
                if (level.isOpen && level.activatedLevel)
                {
                    ListPrototype[i].ActiveMission.SetActive(true);

                    SpamPosition o = PointMap.FindSpam(ListPrototype[i].NameConfigMission);
                    if (o != null)
                    {
                        StartCoroutine(SetAnimation(o, true));
                        // Rescue and theft tasks are left out of centring, and the last qualifying
                        // card in list order sets the target. Only the target is computed here;
                        // the content is not moved directly.
                        if (sctask.task != MANTaskManager.eTypeTask.RescueFriend && sctask.task != MANTaskManager.eTypeTask.TheftAuto)
                        {
                            ScrollRect scroll = transform.GetChild(1).GetComponent<ScrollRect>();
                            Vector2 o1 = (o.transform as RectTransform).anchoredPosition;
                            AvgAnchor = Vector2.zero - o1;
                            done = true;
                            scroll.normalizedPosition = new Vector2(Mathf.Clamp01(scroll.normalizedPosition.x), Mathf.Clamp01(scroll.normalizedPosition.y));
                        }
                   }
                    MusicManager.SetPlayMarkerInMap();
                }
            }
        }

        // The view glides to the target only when some card qualified; otherwise it stays where it
        // is.
        if (done)
            StartCoroutine(SetToPoint(AvgAnchor));

        LogicCrossMenu.Instance.ViewObjectCrossmenu.SetBriefing(false);
    }

    public void InitPrototypeMission(int idMission)
    {
        // Sets up the card for an open task, then its map point. A task that is not open gets only
        // the point setup and no card.
        SCRTasksRelations.TaskItem task = ConfigLoader.TaskRelations.Task(idMission);
        LevelsItem level = ProgressCokies.levels.GetLevelByID(idMission);

        if (level.isOpen == false)
        {
            InitializationClick(idMission, level.activatedLevel || level.isOpen);
            return;
        }

        PrototypeScript tmp = null;
        // Reuse order: a pooled card first, then an active card in the list with the same task
        // name, then a new instance. Reused cards have their reward images hidden before they are
        // filled again.
        if (stackOjbect.Count != 0)
        {
            tmp = stackOjbect.Pop();
        }

        if (tmp != null)
        {
            InitPrototypeGameObject = tmp.gameObject;
            prot = tmp;
            prot.isActive = true;
            InitPrototypeGameObject.SetActive(true);
            for (int i = 0; i < prot.Rewars.transform.childCount; i++)
            {
                prot.Rewars.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        else
        {
            prot = null;
            var _task = ConfigLoader.TaskRelations.Task(idMission);
            prot = ListPrototype.Find(w => w.NameConfigMission == _task.name && w.isActive);

            if (prot == null)
            {
                InitPrototypeGameObject = Instantiate(Prototype, MissionArea.transform);
                prot = InitPrototypeGameObject.GetComponent<PrototypeScript>();
                prot.isActive = true;

                InitPrototypeGameObject.transform.localScale = Vector3.one;
            }
            else
            {
                for (int i = 0; i < prot.Rewars.transform.childCount; i++)
                {
                    prot.Rewars.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        // The card is appended even when it was found already in the list.
        ListPrototype.Add(prot);

        prot.NameConfigMission = task.name;

        int indexProt = ListPrototype.Count - 1;

        prot.ButtonMission.onClick.RemoveAllListeners();
        // Card clicks pass isProt true, which selects this single mission; point clicks set up in
        // InitializationClick pass false.
        prot.ButtonMission.onClick.AddListener(()=> { ClickHandlerMissionLoad(task.id, indexProt,true); });
       
        string NameMission = string.Empty;

        #region LOCALIZATION
        NameMission = MANLocalizationManager.Instance.GetWord(task.realNameMission);
        #endregion
        // The title is the map number, a dot and the localized mission name.
        prot.NameMission.text = task.indexMapNumber + ". " + NameMission;
        prot.indexMission = task.indexMission;

        for (int i = 0; i < prot.Stars.Count; i++)
        {
            // One star per reward slot already passed. Example: rewardBluePrint 2 lights stars 0
            // and 1.
            prot.Stars[i].gameObject.SetActive(i < level.rewardBluePrint);
        }

        DPRewards.Reward[] rewards = task.rewards;
        int countTask = prot.Rewars.transform.childCount;
        RawImage imgae;
        // Reward images beyond the existing children are instantiated. Only the slot equal to
        // rewardBluePrint keeps its image, amount and closed chest visible, so the card shows just
        // the next reward.
        for (int i = 0; i < rewards.Length; i++)
        {
            if (countTask > i)
            {
                imgae = prot.Rewars.transform.GetChild(i).GetComponent<RawImage>();
                imgae.gameObject.SetActive(true);
            }
            else
                imgae = Instantiate(ProtImageReward, prot.Rewars.transform);

            prot.typeReward[i] = rewards[i].TypeReward;
            imgae.texture = SearchImageReward(rewards[i].TypeReward.ToString());

            prot._rewardText[i].text = "+ " + rewards[i].Suma.ToString();

            imgae.gameObject.SetActive(i == level.rewardBluePrint);
            prot._rewardText[i].gameObject.SetActive(i == level.rewardBluePrint);
            prot.chestClose[i].gameObject.SetActive(i == level.rewardBluePrint);
            prot.SetDifficulty(level.countWon);

            imgae.transform.localScale = Vector3.one;
            imgae.transform.localPosition = new Vector3(imgae.transform.localPosition.x , imgae.transform.localPosition.y, 0f);
        }

        // At slot 3 the random box is shown; at 4 or more the box image appears instead.
        if (level.rewardBluePrint == 3)
        {
            prot.RandomBox.SetActive(true);
            prot.RandomRewardImg.SetActive(true);
        }

        if (level.rewardBluePrint >= 4)
        {
            prot.BoxImage.SetActive(true);
        }

        if (prot.AvatarsGanters != null)
            prot.AvatarsGanters.GetComponent<RawImage>().texture = ConfigLoader.AvatarsMap.FindTexture(ConfigLoader.TaskRelations.Task(idMission).taskGiver);

        // Here opened is always true, since closed tasks returned at the top.
        InitializationClick(idMission, level.activatedLevel || level.isOpen);
    }

    // метод для кнопки перехода выбора миссии
    void ClickHandlerMissionLoad(int idMission, int indexProt , bool isProt = false)
    {
        // Handles a click on a point or, with isProt, on a card. Tutorial mode ignores both.
        if (_isTutorial)
            return;

        // Registers the back action once, so the back input can clear this selection.
        if (IsFiltr == false)
        {
            MANInputBackManager.Instance.RegisterAction(ClickMapClearMission);
            IsFiltr = true;
        }

        SCRTasksRelations.TaskItem thisTask = ConfigLoader.TaskRelations.Task(idMission);
        LevelsItem levelsData = ProgressCokies.levels.GetLevelByID(idMission);

        // An activated task that is not yet open is handed to the saloon as the task giver to
        // open, with Saloon pushed onto LogicCrossMenu.Enters, and the map is left.
        if (levelsData.isOpen == false && levelsData.activatedLevel)
        {
            _saloon.OpenTaskGiver = true;
            _saloon.IdOpenTaskGiver = idMission;
            LogicCrossMenu.Instance.SetBriefing(false, 0);
            LogicCrossMenu.Enters.Push(GUIUpperPanel.eTypePanel.Saloon);
            OpenSaloon();
            return;
        }

        // Finds the level of the task with bossOrder 1. Clicks on a level already won are ignored
        // until that level is won too.
        LevelsItem nextLevel = ProgressCokies.levels.GetLevelByID(Array.Find(ConfigLoader.TaskRelations.tasks, w => w.bossOrder == 1).id);

        if (levelsData.won && !nextLevel.won)
        {
            return;
        }


        LogicCrossMenu.Instance.ViewObjectCrossmenu.SetBriefing(false, 0, null);


        ListPrototype.ForEach(item =>
       {
           if (item.ActiveMission.activeSelf)
               item.ActiveMission.SetActive(false);
       });

        SpamPosition sp = PointMap.FindSpam(thisTask.name);

        MusicManager.SetButtonMusic();
        int countFilturGrats = 0;
        string lastNameLevel = string.Empty;

        // AllMission runs before the filter below, so the filter narrows the cards AllMission just
        // showed for this point.
        AllMission(idMission,indexProt , isProt);

        // A pending blueprint filter applies once, to the first point click after opening;
        // isFindBl is cleared afterwards either way.
        if (isFindBl != string.Empty && !isProt && sp != null)
        {
            PrototypeScript[] proto = new PrototypeScript[sp.CountMission];

            // Takes the first CountMission names of the point's ListMission; names without a card
            // leave null entries, which are skipped.
            for (int i = 0; i < sp.CountMission; i++)
                proto[i] = ListPrototype.Find(w => w.NameConfigMission == sp.ListMission[i]);

            for (int i = 0; i < proto.Length; i++)
            {
                if (proto[i] == null)
                    continue;

                for (int j = 0; j < proto[i].typeReward.Length; j++)
                {
                    if (proto[i].typeReward[j] == isFindBl)
                        countFilturGrats++;
                }
            }

            // countFilturGrats counts matching reward slots, not cards. With any match, only cards
            // holding the type stay visible and highlighted, and lastNameLevel keeps the last one.
            if (countFilturGrats != 0)
            {
                for (int i = 0; i < proto.Length; i++)
                {
                    if (proto[i] == null)
                        continue;

                    proto[i].gameObject.SetActive(false);

                    for (int j = 0; j < proto[i].typeReward.Length; j++)
                    {
                        if (proto[i].typeReward[j] == isFindBl)
                        {
                            proto[i].gameObject.SetActive(true);

                            lastNameLevel = proto[i].NameConfigMission;
                            proto[i].ActiveMission.gameObject.SetActive(true);
                            break;
                        }
                    }
                }
            }
            isFindBl = string.Empty;
        }

        // A card click, or a point with a single opened task, opens the clicked task's briefing.
        // Otherwise a briefing opens only when exactly one reward slot matched the filter.
        if (isProt || sp.CountActiveMission == 1)
        {
            LogicCrossMenu.Instance.SetBriefing(idMission);
        }
        else if (!isProt && countFilturGrats == 1 && lastNameLevel != string.Empty)
        {
            SCRTasksRelations.TaskItem tmpTask = Array.Find(ConfigLoader.TaskRelations.tasks, w => w.name == lastNameLevel);
            if (tmpTask != null)
                LogicCrossMenu.Instance.SetBriefing(tmpTask.id);
        }
    }

    void AllMission(int id, int indexProt, bool isProt)
    {
        int countNextMIssionForPlayer = 0;
        SpamPosition sp = PointMap.FindSpam(ConfigLoader.TaskRelations.Task(id).name);

        // Clearing every avatar block lets the previous selection's point rotate again before a
        // new one may be blocked below.
        PointMap.ListNameScene.ForEach(item =>
      {
          if (item.blockShowMordochka)
              item.blockShowMordochka = false;
      });

        // Card click: remove its highlight and glide the map so the task's point reaches the
        // content origin.
        if (isProt)
        {
            PrototypeScript tmp = ListPrototype.Find(w => w.NameConfigMission == ConfigLoader.TaskRelations.Task(id).name);
            if (tmp!=null)
            {
                tmp.ActiveMission.SetActive(false);

            }
            // необходимо для нормальной стыковки с дальнейшем обновлением точки
            ScrollRect scroll =transform.GetChild(1).GetComponent<ScrollRect>();

            if (sp != null)
            {
                vecLoc = sp.GetComponent<RectTransform>().anchoredPosition;
                AvgAnchor = Vector2.zero - vecLoc;

                StartCoroutine(SetToPoint(AvgAnchor));
            }

            scroll.normalizedPosition = new Vector2(Mathf.Clamp01(scroll.normalizedPosition.x), Mathf.Clamp01(scroll.normalizedPosition.y));
        }

        // Point click: show only the cards named in the point's ListMission, unhighlighted, and
        // count them.
        if (!isProt)
        {
            for (int i = 0; i < ListPrototype.Count; i++)
                ListPrototype[i].gameObject.SetActive(false);

            for (int i = 0; i < sp.ListMission.Count; i++)
            {
                for (int j = 0; j < ListPrototype.Count; j++)
                {
                    if (ListPrototype[j].NameConfigMission == sp.ListMission[i])
                    {
                        ListPrototype[j].gameObject.SetActive(true);
                        ListPrototype[j].ActiveMission.SetActive(false);
                        countNextMIssionForPlayer++;
                    }
                }
            }

            // All point animations are stopped, then this point's animation is started again after
            // them.
            for (int i = 0; i < spawns.Count; i++)
            {
                StartCoroutine(SetAnimation(spawns[i], false));
            }

            StartCoroutine(SetAnimation(PointMap.FindSpam(ConfigTask.Task(id).name), true));
            SetImage(PointMap.FindSpam(ConfigTask.Task(id).name), id);

            // A point with exactly one card gets that card highlighted.
            if (countNextMIssionForPlayer == 1)
            {
                PrototypeScript openPrototype = ListPrototype.Find(w => w.gameObject.activeSelf);
                if (openPrototype != null)
                {
                        openPrototype.ActiveMission.gameObject.SetActive(true);
                }
            }
        }
        else
        {

            // Card click path: animators are switched off and only the clicked card keeps
            // ClickMission.
            for (int i = 0; i < spawns.Count; i++)
            {
                spawns[i].AnimatorEffect.enabled = false;
            }
            SpamPosition sptmp = PointMap.FindSpam(ConfigTask.Task(id).name);
            SCRTasksRelations.TaskItem thisTask = ConfigTask.Task(id);
            for (int i = 0; i < ListPrototype.Count; i++)
            {
                if (ListPrototype[i].NameConfigMission != thisTask.name)
                {
                    ListPrototype[i].ActiveMission.SetActive(false);
                    ListPrototype[i].ClickMission.SetActive(false);
                }
                else
                {
                    ListPrototype[i].ClickMission.SetActive(true);
                }
            }

            for (int i = 0; i < spawns.Count; i++)
            {
                StartCoroutine(SetAnimation(spawns[i], false));
            }

            if (sptmp != null)
            {
                SetImage(sptmp, id);

                // Blocking keeps MapAvatarsV3 from rotating this point, and both avatar images are
                // set to the clicked task's giver at full white so the point shows one face.
                sptmp.blockShowMordochka = true;
                StartCoroutine(SetAnimation(sptmp, true));

                RawImage faceImage = sptmp.imageGiver;
                Color c = Color.white;
                faceImage.color = sptmp.imageGiverOne.color = c;

                faceImage.texture = sptmp.imageGiverOne.texture = ConfigLoader.AvatarsMap.FindTexture(thisTask.taskGiver);

                sptmp.NamePoint.text = string.Format("{0}", thisTask.indexMapNumber);

                SetImage(sptmp, id);
            }
        }

        MusicManager.SetPlayMarkerInMap();
    }

    IEnumerator SetAnimation(SpamPosition spawn, bool enable)
    {
        // Rebind runs immediately when disabling a visible point, resetting the animator to its
        // default state. The enabled flag changes only at the end of the frame.
        if (!enable)
        {
            if (spawn.gameObject.activeSelf)
               spawn.AnimatorEffect.Rebind();
        }

        yield return new WaitForEndOfFrame();
        spawn.AnimatorEffect.enabled = enable;
    }

    IEnumerator SetToPoint(Vector2 p)
    {
        // Glides the scroll content to p over half a second and clamps both normalized positions
        // every frame so the content stays inside its bounds.
        float time = 0;

        if (rectSroll == null)
            rectSroll = transform.GetChild(1).GetComponent<ScrollRect>();

        Vector2 beginPos = rectSroll.content.anchoredPosition;

        float maxTime = 0.5f;
        while (time < maxTime)
        {
            time += Time.deltaTime;
            // The sine curve eases out. Example: at 0.25 seconds the factor is sin(pi/4), about
            // 0.71 of the way.
            rectSroll.content.anchoredPosition = Vector2.Lerp(beginPos, p, Mathf.Sin(time / maxTime * Mathf.PI / 2));
            rectSroll.verticalNormalizedPosition = Mathf.Clamp01(rectSroll.verticalNormalizedPosition);
            rectSroll.horizontalNormalizedPosition = Mathf.Clamp01(rectSroll.horizontalNormalizedPosition);
            yield return new WaitForEndOfFrame();
        }
    }

    private void OnDisable()
    {
        // Пушим все активные прототипы и убираем из списка
        for (int i = 0; i < ListPrototype.Count; i++)
        {
            // Cards are hidden, marked inactive and pushed back to the pool, ready for reuse by
            // InitPrototypeMission on the next enable.
            ListPrototype[i].gameObject.SetActive(false);
            ListPrototype[i].isActive = false;
            stackOjbect.Push(ListPrototype[i]);
        }

        ListPrototype.Clear();

        // The second child is moved only when a start position was saved; the marker is restored
        // at the end.
        if (StartPosition != -Vector3.one)
            transform.GetChild(1).position = StartPosition;

        isFindBl = string.Empty;

        for (int i = 0; i < PointMap.ListNameScene.Count; i++)
        {
            // Points that rotated avatars get imageGiver back to the first sibling and both images
            // to white, undoing the rotation's draw-order and fade state.
            if (PointMap.ListNameScene[i].MorduChuvaki.Count > 1 && PointMap.ListNameScene[i].gameObject.activeSelf)
            {
                PointMap.ListNameScene[i].imageGiver.transform.SetSiblingIndex(0);

                PointMap.ListNameScene[i].imageGiver.color = Color.white;
                PointMap.ListNameScene[i].imageGiverOne.color = Color.white;
            }
            // Avatar lists are emptied on every point, so InitializationClick rebuilds them from
            // the tasks on the next enable.
            PointMap.ListNameScene[i].MorduChuvaki.Clear();
        }

        // подчищаем все точки для того чтобы на следующий запуск reset был нормальный
        PointMap.ListNameScene.ForEach(item =>
        {
            // Resets the opened-task count that ClickHandlerMissionLoad reads, plus the per-point
            // avatar data.
            item.CountActiveMission = 0;
            item.listFaceBookAvatars.Clear();
            item.ShowFaceBookAvatars = 0;
        });

        // Clearing initMission lets SetToSpawnPositionTask spawn every task again on the next
        // enable.
        initMission.Clear();

        StartPosition = -Vector3.one;
    }
}
