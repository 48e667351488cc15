/*
 * Enemy car that chases at a multiple of the player's top speed and weaves between lanes. Once it
 * is more than 13 units ahead, RotateCar spins it round and it drives back along the player's lane
 * to ram. The _kamikadze flag, which only RotateCar flips, picks the branch Update runs. A ramming
 * hit on a Player or Support object destroys this car and deals _damageSuicide to the target.
 */
using UnityEngine;
using System.Collections;

public class CONEnemyVehicleKamikadze : CONEnemyVehicle
{
	/// <summary>
	/// Multiplier on the player's MaxSpeed applied in Init; with 2.5, a player top speed of 40
	/// gives 100.
	/// </summary>
	[SerializeField] private float _coofAcceleration = 2.5f;
	private const float DISTFORW = 5.0F;
	[SerializeField] private float _damageSuicide = 1000;
	private float _needBrake;
	/// <summary>
	/// True while ramming; toggled only inside RotateCar.
	/// </summary>
	private bool _kamikadze;

	public float DamageSuicide {
		get { return _damageSuicide; }
	}

	#region Unity events

	public override void Init()
	{
		base.Init();
		MaxSpeed = player.MaxSpeed * _coofAcceleration;
		Direction = player.Direction;
		Vehicle.useForce = true;
		MusicManager.OnTalkKamikadze();
	}

	protected override void	Update()
	{
		if (!activated)
			return;

		base.Update();

		Vehicle.Accelerate(1.0f);

		if (!_kamikadze)
		{
			CheckDirections();
			CheckNeedSuicide();
		}
		else
		{
			// The ramming car has fallen more than 2 units behind the player, so RotateCar flips
			// it back to chasing.
			if (transform.position.x < player.Vehicle.transform.position.x - 2)
			{
				StartCoroutine(RotateCar());
				MusicManager.OnTalkKamikadze();
				GoToPlayerDirection = false;
			}
			KamikadzeState();
		}
	}

	/// <summary>
	/// Runs synchronously up to the yield, so the direction and flag change in the same frame. For
	/// half a second the first half of the wheels get sideways stiffness 20, angular drag drops to
	/// a quarter and lineHold quadruples, helping the car swing round. The inverse factors then
	/// restore them.
	/// </summary>
	private IEnumerator RotateCar()
	{
		Vehicle.DirVectored *= -1;
		_kamikadze = !_kamikadze;

		for (var i = 0; i < Vehicle.wheels.Length / 2; i++)
		{
			var friction = Vehicle.wheels[i].sidewaysFriction;
			friction.stiffness = 20.0F;
			Vehicle.wheels[i].sidewaysFriction = friction;
		}
		Vehicle.rigid.angularDrag /= 4f;
		Vehicle.lineHold *= 4f;

		yield return new WaitForSeconds(0.5f);

		for (var i = 0; i < Vehicle.wheels.Length / 2; i++)
		{
			var friction = Vehicle.wheels[i].sidewaysFriction;
			friction.stiffness = 1.0F;
			Vehicle.wheels[i].sidewaysFriction = friction;
		}
		Vehicle.rigid.angularDrag *= 4f;
		Vehicle.lineHold /= 4f;
	}

	#endregion


	/// <summary>
	/// More than DISTFORW ahead of the player, it follows the player's lane plus
	/// OffsetPlayerDirection. Otherwise, from more than 3 off the player's lane it steps 2 toward
	/// it (Direction 8, player 2: tries 6). Within 3, it moves only when a car in its own lane is
	/// closer than DISTFORW, trying -2 before +2.
	/// </summary>
	private void CheckDirections()
	{
		if (player == null)
		
			return;


		if (player.Vehicle.transform.position.x - transform.position.x < -DISTFORW)
		
			GoToPlayerDirection = true;
		
		if (GoToPlayerDirection)
		{
			Direction = player.Direction + OffsetPlayerDirection;
			return;
		}

		float dist;
		FindClosestByDirection(Direction, out dist);

		var newPosition = new Vector3(transform.position.x + Vehicle.rigid.velocity.x,
			transform.position.y, Direction);
		if (Mathf.Abs(Direction - player.Direction) > 3)
		{
			if (Direction - player.Direction > 0)
			
				CheckSidePositions(newPosition, -2);
			
			else
			
				CheckSidePositions(newPosition, 2);
		
			return;
		}

		if (dist == 0 || dist > DISTFORW)
		
			return;
		

		if (CheckSidePositions(newPosition, -2))
		
			return;
		

		CheckSidePositions(newPosition, 2);
	}

	/// <summary>
	/// RotateCar sets _kamikadze here, so this fires once per chase. The second half of the wheels
	/// lose sideways grip until SetBackFriction restores stiffness 1 a second later.
	/// </summary>
	private void CheckNeedSuicide()
	{
		if (player == null)
		
			return;

		if (player.Vehicle.transform.position.x - transform.position.x < -13)
		{
			StartCoroutine(RotateCar());
			for (var i = Vehicle.wheels.Length / 2; i < Vehicle.wheels.Length; i++)
			{
				var friction = Vehicle.EngineModule.Wheels[i].sidewaysFriction;
				friction.stiffness = 0;
				Vehicle.EngineModule.Wheels[i].sidewaysFriction = friction;
			}

			Invoke("SetBackFriction", 1f);
		}
	}

	private void SetBackFriction()
	{
		for (var i = Vehicle.wheels.Length / 2; i < Vehicle.wheels.Length; i++)
		{
			var friction = Vehicle.EngineModule.Wheels[i].sidewaysFriction;
			friction.stiffness = 1.0f;
			Vehicle.EngineModule.Wheels[i].sidewaysFriction = friction;
		}
	}

	/// <summary>
	/// The lane Direction + offset is taken when it has no car within DISTFORW and a 2-unit
	/// downward linecast, at twice the step along z and ignoring the Enemy layer, hits something.
	/// Returns true when Direction changed.
	/// </summary>
	private bool CheckSidePositions(Vector3 newPosition, float offset)
	{
		float dist;
		var newPos = newPosition + Vector3.forward * offset * 2;
		FindClosestByDirection(Direction + offset, out dist);

		var mask = 1 << LayerMask.NameToLayer("Enemy");
		if (dist == 0 || dist > DISTFORW)
		{
			RaycastHit hit;
			if (Physics.Linecast(newPos, newPos - Vector3.up * 2, out hit, ~mask))
			{
				Direction += offset;
				return true;
			}
		}

		return false;
	}

	private void KamikadzeState()
	{
		Direction = player.Direction;
	}

	/// <summary>
	/// Finds the nearest vehicle whose lane is within 1 of dir, with both positions advanced by one
	/// second of velocity. dist stays 0 when none is found, and callers treat that as a clear lane.
	/// </summary>
	private Vector3 FindClosestByDirection(float dir, out float dist)
	{
		var close = Vector3.zero;
		dist = 0;
		for (var i = 0; i < Vehicles.Count; i++)
		{
			if (Vehicles[i].Vehicle.transform.position - transform.position == Vector3.zero)
			
				continue;
			
			var dirDist = Mathf.Abs(Vehicles[i].Direction - dir);
			var localDist = Vector3.Distance(transform.position + Vehicle.rigid.velocity,
				Vehicles[i].Vehicle.transform.position + Vehicles[i].Vehicle.rigid.velocity);
			if (dirDist < 1)
			{
				if (dist > localDist || dist == 0)
				{
					close = Vehicles[i].Vehicle.transform.position;
					dist = localDist;
				}
			}
		}
		return close;
	}

	#region Collision detection

	/// <summary>
	/// Only a ramming hit under a Player or Support tag counts. It kills this car with its full
	/// MaxHealth and deals Ram damage to an IDamageItem on the hit object or its parents.
	/// </summary>
	private void OnCollisionEnter(Collision col)
	{
		if (!Helpers.HasParentTag("Player", col.transform) 
		&& 
		!Helpers.HasParentTag("Support", col.transform))
		
			return;
		

		if (!_kamikadze)
		
			return;
		

		SetDamage(MaxHealth, ACTDamageObject.eTypeDamage.None);
		var mc = col.gameObject.GetComponentInParent<IDamageItem>();
		if (mc != null)
		
			mc.SetDamage(_damageSuicide, ACTDamageObject.eTypeDamage.Ram);
		
	}

	#endregion

	#region Databank

	public override void Dead(ACTDamageObject.eTypeDamage type)
	{
		base.Dead(type);
		if (type != ACTDamageObject.eTypeDamage.DestroyByHimself)
		{
			ProgressCokies.Daily.kamikadzeKilled.count++;
			ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.KamikadzeKilled).MyValues++;
		}
	}

	#endregion
}
