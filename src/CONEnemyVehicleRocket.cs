/*
 * Shooting enemy that also fires rockets at every target given through SetTarget. Enemies are
 * excluded from rocket hits.
 */
using UnityEngine;
using System.Collections.Generic;

public class CONEnemyVehicleRocket : CONEnemyVehicleShoot {

	public ACTRocketLauncher	rocketLauncher;
	public float				rocketCooldown;
	private float				_currentCooldown;

	private List<Transform> _possibleTargets = new List<Transform>();

	public override void Awake()
	{
		base.Awake ();

		rocketLauncher.doNotTouch = new string[1]{"Enemy"};
		rocketLauncher.lowPriority = string.Empty;
	}
	
	public override void SetTarget(IControllsVehicle player) {
		base.SetTarget (player);
		_possibleTargets.Add(player.Vehicle.transform);
	}
	public override void ClearEnemies() {
		base.ClearEnemies ();
		_possibleTargets.Clear();
	}
	protected override void Update () {
		if (!activated || !inited)
			return;

		base.Update ();

		// The timer keeps growing out of range, so the first update within 10 units in x after the
		// cooldown fires at once and resets it.
		_currentCooldown += Time.deltaTime;

		if(_currentCooldown > rocketCooldown)
		{
			var distance = Mathf.Abs(transform.position.x - player.Vehicle.transform.position.x);
			if(distance < 10)
			{
				rocketLauncher.Fire(_possibleTargets.ToArray(), null, 0);
				_currentCooldown = 0;
			}
		}
	}
}
