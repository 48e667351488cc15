/*
 * Prepares a level scene when it starts and holds static launch parameters shared between scenes.
 * The static loaders record the task id and tutorial flag, then ask MANGameManager to load the
 * scene. In the new scene, Start reads them back: a task id of 0 or more sets difficulty and
 * materials from the task config, while a negative id marks a test scene that takes difficulty
 * from an ObjectInXmlActive. Start then hands task id and difficulty to MANBaseManager, builds the
 * parallax background and starts MANBaseManager's Init coroutine.
 */
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;
using Lorvizo.Social;

public class MANLevelBuilder : MonoBehaviour
{
    #region REGION FIELDS

    static int currentLevel = -1;
    static int currentPack = -1;
    public static int levelDifficulty = 0;
    public static int taskId = -1;
    public static bool testScene = false;
    public static int friendId = -1;
    public static bool tutorial = false;
    public static string prevScene = String.Empty;

    public string NameParallax;
    #endregion

    private void Start()
    {
        if (taskId >= 0)
        {
            testScene = false;
            ReadXMLInfo();
            SetGroundMaterials(taskId);
            SetRockMaterials(taskId);
            SetTotemMaterials(taskId);
        }
        else
        {
            testScene = true;
            ObjectInXmlActive obj = FindObjectOfType<ObjectInXmlActive>();
            if (obj)
            {
                // showLevel is read as 1-based: 3 gives difficulty 2, and 0 or less clamps to 0.
                levelDifficulty = (int) Mathf.Clamp(obj.showLevel - 1, 0, Mathf.Infinity);
            }
        }
        // Saved so Restart in a test scene can reload this same scene.
        prevScene = SceneManager.GetActiveScene().name;

        MANBaseManager.taskId = taskId;
        MANBaseManager.difficulty = levelDifficulty;

        Parallax();
		StartCoroutine (MANBaseManager.Instance.Init ());
    }

    #region OTHER METHODS

    [SerializeField]    private Camera _parallaxCam;

    private bool hasTutorial;

    void ReadXMLInfo()
    {
        // Difficulty is whatever the level reader returns for the task's XML and the level's
        // reward blueprint.
        levelDifficulty = XMLLevelRead.ReadObject(ConfigLoader.TaskRelations.Task(taskId).xmlLoad, ProgressCokies.levels.GetLevelByID(taskId).rewardBluePrint);
    }

    [System.Obsolete("Use Id instead")]
    public static bool LoadLevel(int pack, int level)
    {
        // pack and level are 1-based indexes into the levels config.
        string scene = ConfigLoader.LevelsConfig._listLocation[pack - 1]._level[level - 1].loadedLevel;
        currentLevel = level;
        currentPack = pack;
        return MANGameManager.LoadLevelScene(scene);
    }

    #region levelLoad

    public static bool Restart(int id)
    {
        SCRTasksRelations.TaskItem task = ConfigLoader.TaskRelations.Task(id);
        string scene = task.sceneLoad;
        // Fuel is charged only when the task type is absent from the config's no-fuel list.
        bool decreaseFuel = MANGameManager.IsNeedFuel(task.task);

        if (!testScene)
        {
            taskId = id;
            return MANGameManager.LoadLevelScene(scene, decreaseFuel);
        }
        // In a test scene taskId stays unchanged and the scene recorded in Start is reloaded.
        return MANGameManager.LoadLevelScene(prevScene, decreaseFuel);
    }

    public static bool LoadLevel(int id, bool fuelDecrease = true)
    {
		tutorial = false;
        string scene = ConfigLoader.TaskRelations.Task(id).sceneLoad;
        taskId = id;
		if (FBLeaderboard.IsFBInited && FBLeaderboard.IsUserLoggedIn && FBLeaderboard.CurrentUser != null) 
		{
			int idCar =  ProgressCokies.progressGame.choosenCar;

			// Posted only when the Facebook leaderboard is initialised, the user is logged in and
			// a current user exists; the encoded values are, in order, task id, chosen car and
			// that car's damage, armor, speed and fuel progress.
			FBLeaderboard.CurrentUser.SetScore (Helpers.EncodeScore (new int[]{ 
						id,
						idCar,
						ProgressCokies.shop.cars[idCar].damageProgress,
						ProgressCokies.shop.cars[idCar].armorProgress,
						ProgressCokies.shop.cars[idCar].speedProgress,
						ProgressCokies.shop.cars[idCar].fuelProgress}));
		}
		return MANGameManager.LoadLevelScene(scene, fuelDecrease);
    }

	public static void LoadTutorial()
	{
		tutorial = true;
		// A negative taskId sends Start down the test-scene path; the tutorial loads without fuel
		// cost and without the Empty scene.
		taskId = -1;

		MANGameManager.LoadLevelScene ("Lvl_01_00", false, false);
	}

	#endregion

	#region Visual change

	public void SetGroundMaterials(int id)
    {
        string nameMaterail = ConfigLoader.TaskRelations.Task(id).materialGroundName;
        if (nameMaterail == String.Empty)
        {
            return;
        }
        string loadingMaterial = String.Format("GroundMaterial/{0}", nameMaterail);
        // Exits quietly when the name is empty or no material exists at that Resources path.
        Material mat = Resources.Load(loadingMaterial) as Material;
        if (mat == null)
        {
            return;
        }
        GameObject[] Objs = GameObject.FindGameObjectsWithTag("SetMaterialGround");
        if (Objs == null)
        {
            return;
        }
        Material h = UnityEngine.Object.Instantiate(mat);
        for (int i = 0; i < Objs.Length; i++)
        {
            MeshRenderer mesh = Objs[i].GetComponent<MeshRenderer>();
            if (mesh == null)
            {
                continue;
            }
            // sharedMaterial swaps the asset on each tagged renderer, and objects without a
            // MeshRenderer are skipped.
            mesh.sharedMaterial = mat;
        }
    }

    public void SetRockMaterials(int id)
    {
        string nameMaterail = ConfigLoader.TaskRelations.Task(id).materialRockName;
        if (nameMaterail == String.Empty)
        {
            return;
        }
        string loadingMaterial = String.Format("RockMaterial/{0}", nameMaterail);
        Material mat = Resources.Load(loadingMaterial) as Material;
        if (mat == null)
        {
            return;
        }
        GameObject[] Objs = GameObject.FindGameObjectsWithTag("SetMaterialRock");
        if (Objs == null)
        {
            return;
        }
        for (int i = 0; i < Objs.Length; i++)
        {
            MeshRenderer mesh = Objs[i].GetComponent<MeshRenderer>();
            if (mesh == null)
            {
                continue;
            }
            // Same steps as SetGroundMaterials, using the RockMaterial folder and the
            // SetMaterialRock tag.
            mesh.sharedMaterial = mat;
        }
    }

    public void SetTotemMaterials(int id)
    {
        string nameMaterail = ConfigLoader.TaskRelations.Task(id).materialTotemName;
        if (nameMaterail == String.Empty)
        {
            return;
        }
        string loadingMaterial = String.Format("TotemMaterial/{0}", nameMaterail);
        Material mat = Resources.Load(loadingMaterial) as Material;
        if (mat == null)
        {
            return;
        }
        GameObject[] Objs = GameObject.FindGameObjectsWithTag("SetMaterialTotem");
        if (Objs == null)
        {
            return;
        }
        for (int i = 0; i < Objs.Length; i++)
        {
            MeshRenderer mesh = Objs[i].GetComponent<MeshRenderer>();
            if (mesh == null)
            {
                continue;
            }
            // Same steps as SetGroundMaterials, using the TotemMaterial folder and the
            // SetMaterialTotem tag.
            mesh.sharedMaterial = mat;
        }
    }

    #endregion

    void Parallax()
    {
        // An empty inspector name falls back to ParallaxTown_UPD; the tutorial ignores it and uses
        // the config's tutorial background.
        if (NameParallax.Length == 0)
            NameParallax = "ParallaxTown_UPD";

        if (!tutorial)
        {
            ParallaxManager.Init(_parallaxCam, NameParallax);
        }
        else
        {
            ParallaxManager.Init(_parallaxCam, ConfigLoader.GameConfig.tutorialBack);
        }
    }

    #endregion

    void Update()
    {
        
    }

}
