/*
 * Shows blueprint progress in a popup whose visibility is the parent object's active state.
 * InitBluePrints shows a count and the one blueprint icon whose name matches the type. Init shows
 * progress only for open RescueFriend or TheftAuto levels whose salon reward has not been won, and
 * hides the popup otherwise.
 */
using UnityEngine;
using Core;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class FBSaloonComplete : MonoBehaviour {
	public GameObject parent;

	public Text need;
	public Color defColor;
	public Color novalColor;

	[Serializable]
	public struct BluePrints
	{
		public string name;
		public GameObject go;
	}

	public List<BluePrints> listBl = new List<BluePrints>();


	public void InitBluePrints(int MyValue, int needBl, string typePrint)
	{
		Active = true;
		need.text = string.Format ("{0}/{1}", MyValue, needBl);
		for (int i = 0; i < listBl.Count; i++) 
		{
			BluePrints bl = listBl[i];
			bl.go.SetActive(listBl[i].name == typePrint);
		}
	}

	public void Init(int id)
	{
		SCRTasksRelations.TaskItem _task =ConfigLoader.TaskRelations.Task(id);
		if (_task.task != MANTaskManager.eTypeTask.RescueFriend && _task.task != MANTaskManager.eTypeTask.TheftAuto) 
		{
			Active = false;
			return;
		}

		ProgressCokies.Levels.LevelsItem item = ProgressCokies.levels.GetLevelByID(id);
		if (item.isOpen && !item.winRewardSalon) {
			for (int i = 0; i < listBl.Count; i++) 
			{
				listBl[i].go.SetActive(false);
			}
			Active = true;
			// Shows collected blueprints over the number of task rewards; 2 of 3 shows " 2/3",
			// with a leading space that InitBluePrints does not add.
			need.text = string.Format(" {0}/{1}",  ProgressCokies.levels.GetLevelByID(id).rewardBluePrint, ConfigLoader.TaskRelations.Task(id).rewards.Length);
		} else {
			Active = false;
		}
	}
	public bool Active {
		get{ return parent.activeSelf;}
		// Calls SetActive only when the state actually changes.
		set{ if(parent.activeSelf != value)parent.SetActive(value);}
	}



}
