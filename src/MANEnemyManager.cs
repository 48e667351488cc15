/*
 * Keeps the roster of living enemies for a level and points each one at the player-side vehicles
 * it should chase. Init seeds the target list with the player and registers the starting enemies
 * through AddEnemy. ChangePlayer, AddSupport, AddCompanion and ToAddTarget later push new targets
 * to every enemy in the roster. When an enemy dies, OnEnemyDead drops it from the roster, rolls a
 * weighted reward drop and queues it for EnemyDead, which batches deaths into one OnEnemyDie
 * event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MANEnemyManager : MonoBehaviour {

	#region Events
	/// <summary>
	/// Raised once per multi-kill window with every enemy that died inside it, so a single kill
	/// arrives as a one-element array.
	/// </summary>
	public delegate void OnMultiKill(CONEnemyControllerBase[] enemies);
	public event OnMultiKill OnEnemyDie;

	public delegate void OnEnemyEvent(CONEnemyControllerBase enemy);
	public event OnEnemyEvent OnEnemyAdd;
	public event OnEnemyEvent OnBossDead;

	#endregion

	public const float MULTIKILLTIME = 0.65f;
	
	#region Fields
	private bool _inited;
	private CONPlayerControlls _player;
	private List<CONEnemyControllerBase> _allEnemies = new List<CONEnemyControllerBase>();
	private List<CONEnemyControllerBase> _enemyMultiList = new List<CONEnemyControllerBase>();
	public List<IControllsVehicle> _vehicles = new List<IControllsVehicle>();
	private List<IControllsVehicle> _targets;
	private float _currentMultiTime;
	private bool _counting;
	private List<Transform> otherEnemies = new List<Transform>();
	private int countEnemies = 1;
	private bool _hasCompanion;
	#endregion

	#region Public Methods

	/// <summary>
	/// Needs _targets set by Init or ChangePlayer first, otherwise the foreach throws. A boss gets
	/// a second OnDead handler, so OnBossDead fires alongside the usual death handling.
	/// </summary>
	public void AddEnemy(GameObject go, bool isBoss = false) {
		var enemy = go.GetComponent<CONEnemyControllerBase> ();
		_allEnemies.Add (enemy);
		enemy.OnDead += OnEnemyDead;

		if (isBoss) {
			enemy.OnDead += OnBossDie;
		}

		foreach (var target in _targets)
			enemy.SetTarget(target);

		//additionablly set otherEnemies
		enemy.otherEnemies = otherEnemies;

		var veh = enemy as IControllsVehicle;
		if (veh != null) {
			_vehicles.Add (veh);
			veh.Vehicles = _vehicles;
		}

		if (OnEnemyAdd != null)
			OnEnemyAdd (enemy);
	}

	/// <summary>
	/// Handler for the player's first weapon: only the enemy whose transform equals newTarget gets
	/// AimTarget true, every other one is reset, and a null target clears them all.
	/// </summary>
	void PlayerChangedTarget(Transform newTarget) {
		for (int i = 0; i < _allEnemies.Count; i++) {
			_allEnemies[i].AimTarget = _allEnemies[i].transform == newTarget;
		}
	}

	public void ClearTargets() {
		for (int i = 0; i < _allEnemies.Count; i++) {
			_player = null;
			_targets.Clear();
			_allEnemies[i].ClearEnemies();
		}
	}

	public void SetWeaponShot(bool enable) {
		for (int i = 0; i < AllEnemies.Count; i++) {
			var hm = AllEnemies[i] as CONEnemyShootable;

			if (hm != null && hm.weapon) {
				hm.weapon.disableTargets = !enable;
			}
		}
	}

	public void ChangePlayer(CONPlayerControlls player)
	{
		_player = player;

		_targets = new List<IControllsVehicle>{ player };

		for (int i = 0; i < _allEnemies.Count; i++) {
			_allEnemies [i].SetTarget (_player);
		}
	}

	void OnBossDie(CONEnemyControllerBase con) {
		if (OnBossDead != null)
			OnBossDead (con);
	}

	public void AddSupport(IControllsVehicle veh) {
		countEnemies++;

		// Unlike AddCompanion, this discards earlier targets, so enemies added later target only
		// this vehicle.
		_targets = new List<IControllsVehicle> { veh };

		_vehicles.Add (veh);
		
		for (int i = 0; i < _allEnemies.Count; i++) {
			_allEnemies [i].SetTarget (veh);
		}
	}

	public void AddCompanion(IControllsVehicle veh) {
		countEnemies ++;
		
		_targets.Add (veh);
		_vehicles.Add (veh);

		_hasCompanion = true;
		
		for (int i = 0; i < _allEnemies.Count; i++) {
			_allEnemies [i].SetTarget (veh);
		}
	}

	public void ToAddTarget(IControllsVehicle t)
	{
		otherEnemies.Add(t.Vehicle.transform);
		_vehicles.Add(t);

		for (int i = 0; i < _allEnemies.Count; i++) {
			_allEnemies [i].AddEnemy (t.Vehicle.transform);
		}
	}
	#endregion

	#region Initialization

	public void Init(CONPlayerControlls player, CONEnemyControllerBase[] enemies, int idtask)
	{
		_allEnemies = new List<CONEnemyControllerBase>();
		_player = player;
		_targets = new List<IControllsVehicle> ();
		_targets.Add (_player);
		_vehicles.Add (_player);

		// A level already won resets replay difficulty to 0; otherwise every two losses lower it
		// by one through integer division, so 5 losses give -2. An unknown level id leaves the
		// previous value.
		ProgressCokies.Levels.LevelsItem te = ProgressCokies.levels.GetLevelByID(idtask);
		if (te != null)
		{
			if (te.countWon != 0)
			{
				CONEnemyControllerBase.difficultyByReplay = 0;
			}
			else
			{
				CONEnemyControllerBase.difficultyByReplay = -(te.loses / 2);
			}
		}

		for (int i = 0; i < enemies.Length; i++)
		{
			AddEnemy(enemies[i].gameObject, false);
		}

		_inited = true;

		if (_player.Weapons.Length > 0) {
			_player.Weapons [0].changedTarget -= PlayerChangedTarget;
			_player.Weapons [0].changedTarget += PlayerChangedTarget;
		}
	}
	#endregion

	#region Multikill logic
	void OnEnemyDead(CONEnemyControllerBase con)
	{ 
		// StartCoroutine runs EnemyDead up to its first yield at once, so _counting is already
		// true before a second death in the same frame arrives.
		if (!_counting)
			StartCoroutine (EnemyDead ());
		_enemyMultiList.Add (con);
		_allEnemies.Remove (con);

		con.OnDead -= OnEnemyDead;

		var veh = con as IControllsVehicle;
		if (veh != null)
			_vehicles.Remove (veh);
		
		GenerateReward (con);
	}

	IEnumerator EnemyDead() {
		_counting = true;
		_currentMultiTime = 0;
		
		// The window opens at the first death: deaths at 0.0 s and 0.4 s are reported together
		// after about 0.65 s, while one at 0.8 s opens a new window.
		while(_currentMultiTime < MULTIKILLTIME) {
			_currentMultiTime += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}

		if (OnEnemyDie != null)
			OnEnemyDie (_enemyMultiList.ToArray ());
		
		_enemyMultiList.Clear ();
		_counting = false;
	}

	void GenerateReward(CONEnemyControllerBase enemy) {
		CONEnemyControllerBase.RewardItem[] rewards = enemy.rewards;

		if (rewards.Length == 0)
			return;

		float fullChance = 0;

		foreach (var reward in rewards) {
			fullChance += reward.chanceValue;
		}

		// Weighted pick: chances 1, 2 and 1 sum to 4; a roll of 2.5 passes the first bucket (1),
		// stops in the second (1+2=3) and picks index 1. The loop never runs past the last reward.
		float luckyValue = UnityEngine.Random.value * fullChance;

		float index = rewards [0].chanceValue;
		int index2 = 0;

		while (luckyValue > index && index2 < rewards.Length - 1) {
			index2 ++;
			index += rewards [index2].chanceValue;
		}

		if (rewards [index2].killReward != Pool.eTypePool.None) {
			GameObject element = Pool.Element(enemy.transform.position, rewards[index2].killReward);
			ACTBooster booster = element.GetComponentInChildren<ACTBooster>();

			// The drop's z starts at the player's Direction and is shifted by 1 either for a
			// health booster while countEnemies is above 1 or when a companion exists, never by 2.
			float offset_to_pass = _player.Direction;

			//helthBox check
			if (booster != null && booster.type == ACTBooster.eTypeBooster.Health && countEnemies > 1)
				offset_to_pass += 1;
			else
			if (_hasCompanion)
				offset_to_pass += 1;

			Vector3 target_pos;

			target_pos = new Vector3(enemy.transform.position.x + 10, enemy.transform.position.y, offset_to_pass);

			
			RaycastHit hit;

			//если наш попаем, то мы получаем из чего выпало(лежит)
			int mask = 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Obs");


			// Casts down from 2.7 units above the spot, up to 100 units, on the Ground and Obs
			// layers. On a hit the drop rests 0.666 above the surface, otherwise it keeps the raw
			// point.
			if (Physics.Raycast(target_pos + Vector3.up * 2.7f, Vector3.down, out hit, 100, mask)) {
				target_pos = hit.point + Vector3.up * 0.666f;
			}

			MANBaseManager.Instance.StartCoroutine(Helpers.SetPosition(element.transform, target_pos, 3.0f, 1f));
		}
	}

	public void SetToPlayerDirection(GameObject enemy, bool toPlayer) {
		var veh = _vehicles.Find (w => w.Vehicle.gameObject == enemy);

		if (veh != null) {
			veh.GoToPlayerDirection = toPlayer;
			// The integer overload of Random.Range excludes its maximum, so the offset is -2, -1,
			// 0 or 1.
			veh.OffsetPlayerDirection = Random.Range (-2, 2);
		}
	}

	#endregion


	#region Properties
	public int CountEnemies {
		get {
			return _allEnemies.Count;
		}
	}

	public List<CONEnemyControllerBase> AllEnemies {
		get { return _allEnemies; }
	}

	#endregion
}
