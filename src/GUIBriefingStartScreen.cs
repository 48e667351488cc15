/*
 * Fills the mission briefing panel for the current task: the description, mission number and name
 * come from localization with fallbacks, and exactly the matching reward box, task giver, boss
 * location and emblem images are shown. Active shows or hides the whole panel and TotemEnable
 * toggles the totem.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс brifing window
/// </summary>
public class GUIBriefingStartScreen : MonoBehaviour
{

   

    public UnityEngine.UI.Image[] Gunters;
    public UnityEngine.UI.Image[] BossesLocation;
    public UnityEngine.UI.Image[] Emblems;
    public GameObject[] RewardsBox;

    public GameObject Totem;

    public Text MissionNumber;
    public Text NameMission;
    public Text MissionDescription;
    public SmartLocalization.Editor.LocalizedText localizationNumber;

    
	/// <summary>
	/// начальная инициализация
	/// </summary>
	public void Init(){
        SCRTasksRelations.TaskItem task = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId);
        string word = SmartLocalization.MANLocalizationManager.Instance.GetWord(task.dialog);

        // An empty localization result means no entry for the key, so the raw dialog key is shown
        // instead.
        if (word.Length!=0)
        {
            MissionDescription.text = word;
        }
        else
        {
            MissionDescription.text = task.dialog;
        }
        var desk = SmartLocalization.MANLocalizationManager.Instance.GetWord(localizationNumber.localizedKey);
        // Without a localized template the number is shown as "Mission N"; otherwise "*" in the
        // template is replaced by the map number.
        if (desk == string.Empty)
        {
            MissionNumber.text = string.Format("Mission {0}", task.indexMapNumber);
        }
        else
        {
            MissionNumber.text = desk.Replace("*", string.Format("{0}", task.indexMapNumber));
        }


        ProgressCokies.Levels.LevelsItem level = ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId);
        for (int i = 0; i < RewardsBox.Length; i++)
        {
            // Only the box whose index equals the level's rewardBluePrint is shown; a value
            // outside the array hides all of them.
            RewardsBox[i].gameObject.SetActive(i == level.rewardBluePrint);
        }

        string ss = SmartLocalization.MANLocalizationManager.Instance.GetWord(task.realNameMission);
        NameMission.text = ss;
        if (Gunters!=null)
        {
            for (int i = 0; i < Gunters.Length; i++)
            {
                Gunters[i].gameObject.SetActive(i==task.taskGiver);
            }
        }
        if (BossesLocation != null)
        {
            int id = -1;
            // The second character of the task name is read as a digit and shifted to zero-based:
            // "x3" gives 2. A failed parse leaves id at 0, which becomes -1 and hides every image.
            bool result = int.TryParse(task.name[1].ToString(), out id);
            if (id!=-1)
            {
                id--;
            }
            for (int i = 0; i < BossesLocation.Length; i++)
            {
                BossesLocation[i].gameObject.SetActive(id == i);

            }
        }
        if (Emblems!=null)
        {
            int id = -1;
            bool result = int.TryParse(task.name[1].ToString(), out id);
            if (id != -1)
            {
                id--;
            }
            for (int i = 0; i < Emblems.Length; i++)
            {
                // The index is clamped to -1..3, so digits above 4 all show emblem 3.
                Emblems[i].gameObject.SetActive(Mathf.Clamp(id, -1, 3) == i);
            }
        }
    }

    public void TotemEnable(bool enable)
    {
        Totem.gameObject.SetActive(enable);
    }
	/// <summary>
	/// возврат - активен ли текущий объект
	/// </summary>
	public bool Active{
		get{
			return gameObject.activeSelf;
		}
		set{
			gameObject.SetActive(value);
		}
	}
}
