/*
 * Enemy car that follows the player's lane and charges with nitro when it is the nearest vehicle
 * to the player. Hitting a Player or Support layer stops the charge, and the car then backs off
 * until a 4-second cooldown re-arms it with doubled torque. It turns to face backward whenever the
 * player falls behind. Nearby ram cars push one another a lane apart. Update applies the brake,
 * throttle and nitro values from the previous frame before SetAcceleration, ToPlayerCharge and
 * DirectionCharge compute new ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CONEnemyVehicleRam : CONEnemyVehicle
{
	#region InspectorFields

	[SerializeField]
	private bool _hasGun;

	#endregion

	#region InspectorFields

	private const float BEATTIME = 4;
	private const float DISTANCEBEAT = 10;
	private const float BRAKESPEED = 250;

	private bool _accelerating;
	private float _timeToBeat;
	private float _initAcceleration;
	private float _initNosSpeed;
	private float _coofAcceleration;
	private float _initTorque;
	private float _braking;
	private float _offsetDirection;
	private bool _facingBack;
	private bool _useNitro;
	private List<IControllsVehicle> ramVehicles;
	#endregion


	#region Test

	/// <summary>
	/// Top speed is 1.5 times the player's, and nitro allows 4 times the player's speed and 4 times
	/// the base torque. The base torque is kept so later boosts stay at a fixed double rather than
	/// compounding.
	/// </summary>
	public override void Init()
	{
		base.Init();
		MaxSpeed = player.MaxSpeed * 1.5f;
		Vehicle.EngineModule.NOSMaxSpeed = player.MaxSpeed * 4;
		Vehicle.EngineModule.NOSTorue = Vehicle.EngineModule.Torque * 4;
		_initAcceleration = player.MaxSpeed * 1.2f;
		_initNosSpeed = MaxSpeed * 2;
		_coofAcceleration = 1;
		_accelerating = true;
		_initTorque = Vehicle.EngineModule.Torque;
		Vehicle.useForce = true;
	}

	protected override void Update()
	{
		if (!activated)
			return;
		base.Update();
		if (player == null)
			return;

		if (_timeToBeat > 0)
		
			_timeToBeat -= Time.deltaTime;
		


		if (!_facingBack)
		{
			// Another ram car within 1.5 lanes and 3 units of x sets the offset to ±1 away from
			// it. The x-distance-0 skip excludes this car itself.
			ramVehicles = Vehicles.FindAll(w => w is CONEnemyVehicleRam);
			foreach (var ramCar in ramVehicles)
			{

				var dis = Mathf.Abs(ramCar.Vehicle.transform.position.x - transform.position.x);
				if (dis == 0)
				 
					continue;

				if (Mathf.Abs(ramCar.Direction - Direction) < 1.5f && dis < 3)
				
					_offsetDirection = Mathf.Sign(transform.position.z - ramCar.Vehicle.transform.position.z);
			}
		}

		Vehicle.Break(true, _braking);
		Vehicle.Accelerate(_coofAcceleration);

		Vehicle.Nitro(_useNitro ? 1 : 0);
		SetAcceleration();
		ToPlayerCharge();
		DirectionCharge();
	}

	#endregion

	/// <summary>
	/// In the air coof is 1, giving stabilization arguments 1 and 30. On the ground it is 2,
	/// halving them to 0.5 and 15.
	/// </summary>
	private void FixedUpdate()
	{
		var coof = !Vehicle.OnGround ? 1f : 2;
		Vehicle.StabilizeRotationByDirection(transform.right, -transform.forward, Vector3.right,
			1 / coof, 30 / coof, !Vehicle.OnGround);
		
	}

	private void DirectionCharge()
	{
		var xDist = player.Vehicle.transform.position.x - transform.position.x;
		if (!_facingBack && xDist < 0 && Vehicle.OnGround)
		{
			StartCoroutine(RotateCar(Vector3.back));
			// Offsets the lane 2 toward the player's side while driving backward. _facingBack
			// stops the turn from restarting each frame.
			_offsetDirection = 2 * Mathf.Sign(player.Vehicle.transform.position.z - transform.position.z);
			_facingBack = true;
		}
		else if(_facingBack && xDist > 0)
		{
			StartCoroutine(RotateCar(Vector3.forward));
			_offsetDirection = 0f;
			_facingBack = false;
		}
	}

	/// <summary>
	/// For two seconds the front half of the wheels grip sideways at 50, angular drag is divided by
	/// 10 and lineHold multiplied by 10. The inverse factors restore them afterwards.
	/// </summary>
	private IEnumerator RotateCar(Vector3 ang)
	{
		Vehicle.DirVectored = ang;
		for (var i = 0; i < Vehicle.wheels.Length / 2; i++)
		{
			var friction = Vehicle.wheels[i].sidewaysFriction;
			friction.stiffness = 50.0F;
			Vehicle.wheels[i].sidewaysFriction = friction;
		}
		Vehicle.rigid.angularDrag /= 10f;
		Vehicle.lineHold *= 10f;

		yield return new WaitForSeconds(2f);

		for (var i = 0; i < Vehicle.wheels.Length / 2; i++)
		{
			var friction = Vehicle.wheels[i].sidewaysFriction;
			friction.stiffness = 1.0F;
			Vehicle.wheels[i].sidewaysFriction = friction;
		}
		Vehicle.rigid.angularDrag *= 10f;
		Vehicle.lineHold /= 10f;
	}

	private void ToPlayerCharge()
	{
		if (player == null)
		
			return;
		

		_braking = 0f;

		if (!isPlayerClosest())
		{
			_coofAcceleration = 1f;
			return;
		}
		if (Mathf.Abs(player.Vehicle.transform.position.x - transform.position.x) > 10)
		
			_coofAcceleration = 1.0f;
		
		else
		{
			_coofAcceleration = 1f;
			// Within 10 units, it uses nitro while charging. After a hit it reverses while RPM
			// exceeds 50, then idles. Farther away, _useNitro keeps its last value.
			_useNitro = _accelerating ? true : false;
			_coofAcceleration = _accelerating ? 1 : (Vehicle.EngineModule.CurrentRPM > 50 ? -1 : 0);
		}
	}
	private void SetAcceleration()
	{
		if (player == null)
		
			return;
		

		Direction = player.Direction + _offsetDirection;
		// Re-arms the charge only when all of these hold: within 1.2 of the player in z, within
		// DISTANCEBEAT in x, and the cooldown run below zero.
		if (Mathf.Abs(player.Vehicle.transform.position.z - transform.position.z) < 1.2f && !_accelerating
		    && NeedDistanceToBeat && _timeToBeat < 0)
		{
			_accelerating = true;
			Vehicle.EngineModule.Torque = _initTorque * 2;
			_timeToBeat =  BEATTIME;
		}
	}

	/// <summary>
	/// Returns false when another vehicle in the same 0.5 z band lies between this car and the
	/// player on x. With self at x 0 and the player at 10, a car at 5 blocks (10 &gt; 5) and one at
	/// -5 does not. If the player is off that band, the world origin is the reference.
	/// </summary>
	private bool isPlayerClosest()
	{
		var pPosition = player.Vehicle.transform.position;
		var playerClosest = Mathf.Abs(pPosition.z - transform.position.z) < 0.5f ? player.Vehicle.transform.position : Vector3.zero;
		var sgn = playerClosest.x - transform.position.x < 0 ? -1 : 1;
		for (var i = 0; i < Vehicles.Count; i++)
		{
			if (Vehicles[i].Vehicle.transform.position - transform.position == Vector3.zero)
			
				continue;

			var offset = (playerClosest.x - Vehicles[i].Vehicle.transform.position.x) * sgn;

			if (Mathf.Abs(playerClosest.z - Vehicles[i].Vehicle.transform.position.z) < 0.5f && offset > 0)

			{
				if (Mathf.Abs(playerClosest.x - transform.position.x) > offset)

					return false;
			}
		}

		return true;
	}

	#region Collision detection

	private void OnCollisionEnter(Collision col)
	{
		var layerName = LayerMask.LayerToName(col.collider.gameObject.layer);

		if (layerName == "Player" || layerName == "Support")
		{
			_accelerating = false;
			_timeToBeat =  BEATTIME;
		}
	}

	private bool NeedDistanceToBeat
	{
		get
		{
			return Mathf.Abs(player.Vehicle.transform.position.x - transform.position.x) < DISTANCEBEAT;
		}
	}
	#endregion
}
