using System.Collections;
using Lorvizo.GameManager;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MANGameManager : GameBase
{
    private static MANGameManager _game;

    private static eStates _currentState;

    private static eStates _prevState;

    public static MANGameManager instance
    {
        get
        {
            if (_game == null)
            {
                var obj = new GameObject("_gameManager");
                _game = obj.AddComponent<MANGameManager>();
                DontDestroyOnLoad(obj);
            }
            return _game;
        }
    }

    public static bool Init()
    {
        MANGameManager tmp = instance;
        return tmp != null;
    }
	
	public enum eScenes
    {
        None,
        Preloader,
        Menu,
        GarageScene,
        CrossMenu,
        AchievementScene,
        Achievements
    }

    private static eScenes _prevScene;

    private static eScenes _currentScene;

    public static void LoadScene(eScenes scenes, bool checkTransition = true, bool loadEmptyScene = true)
    {
        if (checkTransition && transiting)
            return;
        if (!checkTransition)
            StopPrevTransition();
        _prevScene = _currentScene;
        _currentScene = scenes;

        instance.StartCoroutine(LoadLevelAsync(scenes.ToString(), false, false, loadEmptyScene));
    }

    /// <summary>
    /// Loads the levelScene. Checks fuel.
    /// </summary>
    /// <returns><c>true</c>, if levelScene was started, <c>false</c> otherwise.</returns>
    /// <param name="scenes">Scene.</param>
    /// <param name="decreaseFuel">if fuel should be checked and decreased</param>
    /// <param name="emptySceneLoad">Need to load Empty scene</param>
    public static bool LoadLevelScene(string scenes, bool decreaseFuel = true, bool emptySceneLoad = true)
    {
        if (transiting)
            return true;
        // a boss car cooling down after its last mission gives way to the car chosen before it
        ProgressCokies.Shop.Car car = ProgressCokies.shop.cars[ProgressCokies.progressGame.choosenCar];
        if (car.isSpecialCar && car.timeNextPlay > System.DateTime.UtcNow)
            ProgressCokies.progressGame.choosenCar = ProgressCokies.progressGame.choosenNoBossCar;
        //if we should check fuel count
        int priceFuel = DPGameConfig.GetNeedFuel(ProgressCokies.progressGame.choosenCar);

        //check is static fuel price
        if (decreaseFuel && !ProgressCokies.progressGame.InfinityFuel) {
	        SCRTasksRelations.TaskItem cur_task = ConfigLoader.TaskRelations.Task (MANLevelBuilder.taskId);

			if (cur_task != null) {
				IsStaticPriceFuel (cur_task.task, ref priceFuel);
			}
        }

        bool haveFuel = !decreaseFuel || ProgressCokies.progressGame.InfinityFuel || GlobalGame.Instance.SetFuel(-priceFuel, "Begin Race", "Map");
        
        if (haveFuel)
        {
            car = ProgressCokies.shop.cars[ProgressCokies.progressGame.choosenCar];
            if (decreaseFuel && car.isSpecialCar)
                car.timeNextPlay = System.DateTime.UtcNow.AddMinutes(ConfigLoader.CarUpgrade.Cars[ProgressCokies.progressGame.choosenCar].TimeReload);
            _prevScene = _currentScene;

            instance.StartCoroutine(LoadLevelAsync(scenes, true, true, emptySceneLoad));
            MusicManager.OnDeactiveMarkerMap();
        }
        else
        {
            if (GUIUpperPanel.Instance && LogicHUDController.Instance == null)
            {
                GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Fuel,typeBuy: SCRShopMagazine.eTypeShopBuy.Coins);
            }
            GlobalGame.Instance.LogEvent("Not_Enough_Fuel");
        }
        return haveFuel;
    }

    public static bool IsNeedFuel(MANTaskManager.eTypeTask task)
    { 
        return !ConfigLoader.GameConfig.noFuel.Contains(task);
    }

    public static bool IsStaticPriceFuel(MANTaskManager.eTypeTask task, ref int prise)
    {
        SCRGameConfig.MissioFuelPrise item = ConfigLoader.GameConfig.FuelPrice.Find(w => w.type == task);

        if (item == null)
        {
            return false;
        }

        prise = item.count;

        return true;
    }

    public static void SetSizeCarSave()
    {
        System.Collections.Generic.List<CarUpgreding> Decks = ConfigLoader.CarUpgrade.Cars;

        if (ProgressCokies.shop.cars.Length != Decks.Count)
        {
            Boo.Lang.List<ProgressCokies.Shop.Car> _cars = new Boo.Lang.List<ProgressCokies.Shop.Car>(ProgressCokies.shop.cars);

            if (_cars.Count < Decks.Count)
            {
                for (int i = _cars.Count; i < Decks.Count; i++)
                {
                    _cars.Add(new ProgressCokies.Shop.Car());
                    _cars[i].isSpecialCar = Decks[i].CarIsBoss;
                }
            }
            else if (_cars.Count > Decks.Count)
            {
                for (int i = _cars.Count; i > Decks.Count; i--)
                {
                    _cars.RemoveAt(i-1);
                }
            }

            ProgressCokies.shop.cars = _cars.ToArray();
        }
    }

    public static AsyncOperation SceneUnload(string name = "")
    {
        var sceneName = name == string.Empty
            ? SceneManager.GetActiveScene().name
            : name;
        return SceneManager.UnloadSceneAsync(sceneName);
    }

    static void StopPrevTransition()
    {
        Debug.Log("Stopped all transitions");
        if (transiting)
            MANInputBackManager.Instance.blockBacks = _backsBlockedBefore;
        instance.StopAllCoroutines();
    }

    public static void LoadLevel(int pack, int level)
    {
        if (transiting)
            return;
        var scene = string.Format("Lvl_{0:D2}_{1:D2}", pack, level);
        instance.StartCoroutine(LoadLevelAsync(scene, true, true));
    }

    static IEnumerator LoadLevelAsync(
        string scene,
        bool deactivatePreloader = false,
        bool ico = false,
        bool loadEmptyScene = true)
    {
        PreloaderGUI.Instance.StopAllCoroutines();
        transiting = true;
        string empty = "Empty";

        var wasBlock = MANInputBackManager.Instance.blockBacks;
        _backsBlockedBefore = wasBlock;
        MANInputBackManager.Instance.blockBacks = true;
        
        yield return instance.StartCoroutine(PreloaderGUI.Instance.Activating(true, ico));
        var nameScene = SceneManager.GetActiveScene().name;
        if (loadEmptyScene)
        {
            yield return SceneManager.LoadSceneAsync(empty);
        }
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);

        async.allowSceneActivation = false;

        if (async.progress < 0.9f)
            yield return null;

        async.allowSceneActivation = true;

        yield return async;
        async.allowSceneActivation = true;
        if (!deactivatePreloader)
            yield return instance.StartCoroutine(PreloaderGUI.Instance.Activating(false));
        transiting = false;
        MANInputBackManager.Instance.blockBacks = wasBlock;
    }

    public static void PlayerAnalycticsDayliQuest()
    { 
        GlobalGame.Instance.LogEvent(
            "Daily_quests_complete",
            new System.Collections.Generic.Dictionary<string, object>()     
            {
                {"coins_balance", ProgressCokies.shop.money},
                {"gold_balance", ProgressCokies.shop.premMoney},
                {"missions_played", ProgressCokies.levels.CountLosesTotal + ProgressCokies.levels.CountWonTotal},
                {"missions_win", ProgressCokies.levels.CountWonTotal},
                {"missions_lost", ProgressCokies.levels.CountLosesTotal}
            } );
    }

    #region States

    public enum eStates
    {
        None,

        Preloader,

        CrossMenu,

        Garage,

        Map,

        Saloon,

        Game,

        Pause,

        FinishWin,

        Settings,

        Brief,

        Shop,

        Dialog,

        BriefGame,

        Revive
    }

    public static eStates CurrentState { get { return _currentState; } }

    public static eStates PrevState { get { return _prevState; } }

    public static eScenes CurrentScene { get { return _currentScene; } }

    //Only on PAUSE state!!!
    public static void ToPrevState()
    {
        StateChange(_prevState, true);
#if UNITY_EDITOR
        Debug.Log("Changed state to : " + CurrentState.ToString() + " from state " + PrevState.ToString());
#endif
    }

    public static void StateChange(eStates state, bool applyTimeScale = true)
    {
#if UNITY_EDITOR
        Debug.Log("Changed state to : " + state.ToString() + " from state " + CurrentState.ToString());
#endif
        if (_currentState == state)
            return;

        _prevState = _currentState;
        _currentState = state;

        if (applyTimeScale)
        {
            if (PauseState)
            {
                TogglePause(true);
            }
            else
            {
                TogglePause(false);
            }
        }
    }

    static bool PauseState { get { return _currentState == eStates.FinishWin || _currentState == eStates.Pause || _currentState == eStates.Settings || _currentState == eStates.BriefGame;} }

    #endregion

    #region Transition

    private static Coroutine _transition;
    public static void Transition(System.Action action)
    {
        if (!transiting)
            _transition = instance.StartCoroutine(instance.SetTransition(action));
    }

    static bool transiting = false;

    static bool _backsBlockedBefore;

    IEnumerator SetTransition(System.Action action)
    {
        transiting = true;

        var wasBlock = MANInputBackManager.Instance.blockBacks;
        _backsBlockedBefore = wasBlock;
        MANInputBackManager.Instance.blockBacks = true;
        
        yield return StartCoroutine(PreloaderGUI.Instance.Activating(true));
        if (action != null)
            action();
        yield return StartCoroutine(PreloaderGUI.Instance.Activating(false));
        transiting = false;
        MANInputBackManager.Instance.blockBacks = wasBlock;
    }

    #endregion
}
