/*
 * Asset holding the mission definitions as TaskItem entries: scene and XML to load, dialogs,
 * rewards, unlock ids, theft-auto cars, level materials, task goal and companion stats. Task finds
 * an entry by id, and RewardSum adds up the start values of the first three rewards.
 */
using UnityEngine;
using System;

public class SCRTasksRelations : ScriptableObject
{
    public TaskItem[] tasks;

    /// <summary>
    /// Get the task with specified id. if task is null it will return default;
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public TaskItem Task(int id)
    {
        // Array.Find returns the first item with this id, or null when none matches since TaskItem
        // is a class; with duplicate ids the later entries are never found.
        TaskItem task = Array.Find<TaskItem>(tasks, (w => id == w.id));

        return task;
    }

    [Serializable]
    public class TaskItem
    {
        public int id;
        public string name;
        public string realNameMission;
        public int indexMission;
        public string sceneLoad;
        public string xmlLoad;
        public string dialog;
		public string rewardDialog;
        public string indexMapNumber;
        public bool finalBoss;
        public bool connectToFaceBook;
        public bool specialMission;
        public int bossOrder;

        public bool onlyOneCar;
        public int needCar;

        public GameObject carSupp;

        #region 'Rewards, open objects, poshars, athto theft'
        public int[] openId;
        public int[] openBy;

        public DPRewards.Reward[] rewards;
		public DPRewards.Reward[] rewardSubstitute;
		public DPRewards.Reward[] rewardInSalon;

        public GameObject[] TheftAutoStartCar;
        public GameObject[] TheftAutoNextCar;

        public string materialGroundName;
        public string materialRockName;
        public string materialTotemName;
        public int idParallax;
        
        #region Mission setings
        /// <summary>
        /// The same task type keys SCRGameConfig's noFuel and fuel price lists.
        /// </summary>
        public MANTaskManager.eTypeTask task;
        public int taskGiver;

        public int needValue;
        public int addValue;
        public int openMission;
        #endregion

        public int carCompanion;
        public int damageCompanion;
        public int armorCompanion;
        public int speedCompanion;
        public int fuelCompanion;
        #endregion
        
        /// <summary>
        /// Only rewards 0, 1 and 2 are summed; any further rewards are ignored.
        /// </summary>
        public int RewardSum
        {
            get
            {
                try
                {
                    // A null array or fewer than three rewards throws inside the try and yields 0,
                    // not a partial sum: two rewards of 50 and 30 give 0, not 80.
                    return rewards[0].StartValues + rewards[1].StartValues + rewards[2].StartValues;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }
    }
}
