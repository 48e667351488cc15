/*
 * Repairs saved progress after a game update by reconciling each level save's opensBy links and
 * the shop car data with the current config in ConfigLoader. InitSaveAfterUpdate is the entry
 * point and runs the steps in a fixed order on the lazily created singleton. Theft-auto and
 * rescue-friend levels are activated once their prerequisites are done, then boss cars and player
 * car blueprints are adjusted. Next the final boss level is checked, and last every unopened or
 * won level's opensBy list is rebuilt against the config. All steps change ProgressCokies state in
 * place.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
/// <summary>
/// класс открывает уровни, машины, бпшки и прочий прогресс для уже пользующихся игрой
/// </summary>
public class OpenAfterUpdate
{
	/// <summary>
	/// Player cars occupy indices 0 to 4 of both ProgressCokies.shop.cars and
	/// ConfigLoader.CarUpgrade.Cars.
	/// </summary>
	const int COUNTPLAYERCARS = 5;
	/// <summary>
	/// Upgrade level written to all four progress fields of an unbought boss car.
	/// </summary>
	const int COUNTMAXUPGRADE = 3;
	private static OpenAfterUpdate _openAfterUpdate;
	private OpenAfterUpdate() { }
	/// <summary>
	/// возвращаем сингтон
	/// </summary>
	public static OpenAfterUpdate OpensAfterUpdate
	{
		get
		{
			if (_openAfterUpdate == null)
			{
				_openAfterUpdate = new OpenAfterUpdate();
			}
			return _openAfterUpdate;
		}
	}
	/// <summary>
	/// задача вызывающиеся после обновления - исправит связи
	/// </summary>
	public void InitSaveAfterUpdate()
	{
		#region start local variables
		List<ProgressCokies.Levels.LevelsItem> levelTasks = ProgressCokies.levels.levelTasks;
		#endregion
		// ChangeLinkAfterUpdate runs last, so levels activated by the earlier steps are skipped by
		// its first pass, which only takes saves that are neither open nor activated.
		ActiveTheftAutoMission(levelTasks);
		ActiveArenaMission(levelTasks);
		OpenBossCar();
		OpenPlayerCarSetBlueprint();
		OpenNewLevelAfterFinalBoss();
		ChangeLinkAfterUpdate();
	}
	/// <summary>
	/// активация связей для левел угона (тасков)
	/// </summary>
	/// <param name="levelTasks"> список сохранений</param>
	private void ActiveTheftAutoMission(List<ProgressCokies.Levels.LevelsItem> levelTasks)
	{
		#region local variables
		SCRTasksRelations.TaskItem[] tasksTheftAuto = Array.FindAll(ConfigLoader.TaskRelations.tasks,
			w => w.task == MANTaskManager.eTypeTask.TheftAuto);
		int count = tasksTheftAuto.Length;
		List<int> listCloseTasks = new List<int>();
		ProgressCokies.Levels.LevelsItem findSaveLevelItem = null;
		int id = 0;
		int preCount = 0;
		#endregion
		for (int i = 0; i < count; i++)
		{
			ProgressCokies.Levels.LevelsItem levelsItem = ProgressCokies.levels.GetLevelByID(tasksTheftAuto[i].id);
			preCount = levelsItem.opensBy.Count;
			// Levels already open, won or activated are left as they are; preCount is read before
			// this check so it reflects the list before any removal.
			if (levelsItem.isOpen || levelsItem.won || levelsItem.activatedLevel)
			{
				continue;
			}
			for (int k = 0; k < tasksTheftAuto[i].openBy.Length; k++)
			{
				id = tasksTheftAuto[i].openBy[k];
				findSaveLevelItem = ProgressCokies.levels.GetLevelByID(id);
				// A prerequisite counts as done only when it is open, won and its prize was taken;
				// its id is then dropped from opensBy.
				if (findSaveLevelItem.isOpen && findSaveLevelItem.won && findSaveLevelItem.tookThePrize)
				{
					levelsItem.opensBy.Remove(findSaveLevelItem.id);
				}
			}
			// Activates only when this pass emptied a list that had entries. Example: opensBy {4,
			// 7} with both done gives Count 0 and preCount 2, so the level is activated; a list
			// that was already empty leaves the level unchanged.
			if (levelsItem.opensBy.Count == 0 && preCount != 0)
			{
				levelsItem.activatedLevel = true;
			}
		}
	}
	/// <summary>
	/// активация связей для левел арены (для таска rescue friend)
	/// </summary>
	/// <param name="levelTasks"> список сохранений</param>
	private void ActiveArenaMission(List<ProgressCokies.Levels.LevelsItem> levelTasks)
	{
		#region local variables
		SCRTasksRelations.TaskItem[] tasksArena = Array.FindAll(ConfigLoader.TaskRelations.tasks,
			w => w.task == MANTaskManager.eTypeTask.RescueFriend);
		int count = tasksArena.Length;
		List<int> listCloseTasks = new List<int>();
		ProgressCokies.Levels.LevelsItem findSaveLevelItem = null;
		int id = 0;
		int preCount = 0;
		#endregion
		// Same steps as ActiveTheftAutoMission, applied to RescueFriend tasks.
		for (int i = 0; i < count; i++)
		{
			ProgressCokies.Levels.LevelsItem levelsItem = ProgressCokies.levels.GetLevelByID(tasksArena[i].id);
			preCount = levelsItem.opensBy.Count;
			if (levelsItem.isOpen || levelsItem.won || levelsItem.activatedLevel)
			{
				continue;
			}
			for (int k = 0; k < tasksArena[i].openBy.Length; k++)
			{
				id = tasksArena[i].openBy[k];
				findSaveLevelItem = ProgressCokies.levels.GetLevelByID(id);
				if (findSaveLevelItem.isOpen && findSaveLevelItem.won && findSaveLevelItem.tookThePrize)
				{
					levelsItem.opensBy.Remove(findSaveLevelItem.id);
				}
			}
			if (levelsItem.opensBy.Count == 0 && preCount != 0)
			{
				levelsItem.activatedLevel = true;
			}
		}
	}
	/// <summary>
	/// Активация машины босса на загаре 
	/// </summary>
	private void OpenBossCar()
	{
		//simply correct size of cars
		#region start init
		MANGameManager.SetSizeCarSave();
		#endregion //end region
		#region local variables
		SCRTasksRelations.TaskItem[] tasksBoss = Array.FindAll(ConfigLoader.TaskRelations.tasks,
			w => w.task == MANTaskManager.eTypeTask.KillBoss);
		ProgressCokies.Levels.LevelsItem findSaveLevelitem = null;
		int count = ConfigLoader.CarUpgrade.Cars.Count;
		int ind = 0;
		#endregion
		for (int i = 0; i < tasksBoss.Length; i++)
		{
			findSaveLevelitem = ProgressCokies.levels.GetLevelByID(tasksBoss[i].id);
			// Boss cars sit at the end of the car list, placed by bossOrder. Example: 10 cars and
			// 3 boss tasks give ind = 10 - 3 - 1 + bossOrder, so bossOrder 1 maps to index 7 and
			// bossOrder 3 to index 9.
			ind = count - tasksBoss.Length - 1 + tasksBoss[i].bossOrder;
			// Grants the full config blueprint count only when the boss level is won with salon
			// reward and prize taken, is not activated, and the car still has zero blueprints.
			if (findSaveLevelitem.isOpen && findSaveLevelitem.won && !findSaveLevelitem.activatedLevel && findSaveLevelitem.winRewardSalon && findSaveLevelitem.tookThePrize && ProgressCokies.shop.cars[ind].bluePrint == 0)
			{
				ProgressCokies.shop.cars[ind].bluePrint = ConfigLoader.CarUpgrade.Cars[ind].CountBluePrint;
			}
			// Any unbought boss car gets every upgrade track set to COUNTMAXUPGRADE, whatever the
			// level state above.
			if (!ProgressCokies.shop.cars[ind].bought)
			{
				ProgressCokies.shop.cars[ind].armorProgress = ProgressCokies.shop.cars[ind].damageProgress =
					ProgressCokies.shop.cars[ind].fuelProgress = ProgressCokies.shop.cars[ind].speedProgress = COUNTMAXUPGRADE;
			}
			
		}
	}
	/// <summary>
	/// при второейм и более запуске - установит всем блюпринтам первый объем и при обновлени (после обновления игры снова порваться связь)
	/// только тем бпшкам, которые куплены или те, которые не открыты и не куплены
	/// </summary>
	private void OpenPlayerCarSetBlueprint()
	{
		#region start local variables
		List<CarUpgreding> cars = ConfigLoader.CarUpgrade.Cars;
		#endregion
		for(int i = 0; i < COUNTPLAYERCARS; i++ )
		{
			// Clamps saved blueprints down to the config count. Example: saved 12 with config 10
			// gives 10.
			if(ProgressCokies.shop.cars[i].bluePrint > ConfigLoader.CarUpgrade.Cars[i].CountBluePrint)
			{
				ProgressCokies.shop.cars[i].bluePrint = ConfigLoader.CarUpgrade.Cars[i].CountBluePrint;
			}
			// Below the config count, only bought cars or cars being built are raised to the full
			// count; the others keep their partial count.
			if(ProgressCokies.shop.cars[i].bluePrint < ConfigLoader.CarUpgrade.Cars[i].CountBluePrint)
			{
				if(ProgressCokies.shop.cars[i].bought || ProgressCokies.shop.cars[i].building)
				{
					ProgressCokies.shop.cars[i].bluePrint = ConfigLoader.CarUpgrade.Cars[i].CountBluePrint;
				}
			}
		}
	}

	private void OpenNewLevelAfterFinalBoss()
	{
        // Array.Find takes the first task flagged finalBoss; with none, there is nothing to do.
        SCRTasksRelations.TaskItem finalboss = Array.Find(ConfigLoader.TaskRelations.tasks, w => w.finalBoss);
        if (finalboss == null)
        {
            return;
        }
        ProgressCokies.Levels.LevelsItem findSaveLevelitem = ProgressCokies.levels.GetLevelByID(finalboss.id);
		if (findSaveLevelitem.isOpen && findSaveLevelitem.won)
		{
			ProgressCokies.levels.CheckActivatedAfterWon(findSaveLevelitem.id);
		}
	}
	/// <summary>
	/// фиксим связи для тасков
	/// </summary>
	private void ChangeLinkAfterUpdate()
	{
		#region local variables
		// First pass: for levels neither open nor activated, opensBy is rebuilt from the config's
		// openBy list. An exception for one level is logged and the loop goes on to the next.
		List<ProgressCokies.Levels.LevelsItem> saves = ProgressCokies.levels.levelTasks.FindAll(w => !w.isOpen && !w.activatedLevel);
		SCRTasksRelations.TaskItem task = null;
		ProgressCokies.Levels.LevelsItem findSave = null;
		int removedCount = 0;
		#endregion

		for (int i = 0; i < saves.Count; i++)
		{
			task = ConfigLoader.TaskRelations.Task(saves[i].id);
			
			try
			{
				for (int j = 0; j < task.openBy.Length; j++)
				{
					findSave = ProgressCokies.levels.GetLevelByID(task.openBy[j]);
					// A won prerequisite still listed is removed, and an unopened, unactivated
					// prerequisite missing from the list is added. Unlike the earlier steps,
					// tookThePrize is not required here.
					if (findSave.isOpen && findSave.won && saves[i].opensBy.FindIndex(w => w == findSave.id) != -1)
					{
						saves[i].opensBy.RemoveAll(w => w == task.openBy[j]);
					}
					else if (!findSave.isOpen && !findSave.activatedLevel &&
						saves[i].opensBy.FindIndex(w => w == findSave.id) == -1)
					{
						saves[i].opensBy.Add(findSave.id);
					}
				}
			}
			catch (Exception e)
			{
				Debug.Log(string.Format("formation save {0} link error {1}", saves[i].id, e));
			}
			try
			{
				// Drops ids the config no longer lists. After RemoveAll, j goes back by the
				// removed count so the increment revisits the shifted slot. Example: opensBy {3,
				// 9, 5} with 9 not in config: at j = 1 one removal gives j = 0, then the increment
				// makes j = 1, which now holds 5.
				for (int j = 0; j < saves[i].opensBy.Count; j++)
				{
					if (Array.FindIndex(task.openBy, w => w == saves[i].opensBy[j]) == -1)
					{
						removedCount = saves[i].opensBy.RemoveAll(w => w == saves[i].opensBy[j]);
						j -= removedCount;
					}
				}
				// A list left empty after this cleanup activates the level.
				if (saves[i].opensBy.Count == 0)
				{
					saves[i].activatedLevel = true;
				}
			}
			catch (Exception e)
			{
				Debug.Log(string.Format("open save {0} link error {1}", saves[i].id, e));
			}
		}
		saves.Clear();
		// Second pass: won levels that gain an unopened, unactivated prerequisite from the config
		// are closed again.
		saves = ProgressCokies.levels.levelTasks.FindAll(w => w.isOpen && w.won);
		for (int i = 0; i < saves.Count; i++)
		{
			task = ConfigLoader.TaskRelations.Task(saves[i].id);
			
			try
			{
				for (int j = 0; j < task.openBy.Length; j++)
				{
					findSave = ProgressCokies.levels.GetLevelByID(task.openBy[j]);
					if (!findSave.isOpen && !findSave.activatedLevel &&
						saves[i].opensBy.FindIndex(w => w == findSave.id) == -1)
					{
						saves[i].opensBy.Add(findSave.id);
					}
				}
				// Any non-empty opensBy closes the level, including ids that were already in the
				// list before this pass.
				if (saves[i].opensBy.Count != 0)
				{
					saves[i].isOpen = false;
					saves[i].activatedLevel = false;
				}
			}
			catch (Exception e)
			{
				Debug.Log(string.Format("close level {0} link error {1}", saves[i].id, e));
			}
		}
	}
}
