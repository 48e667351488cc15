/*
 * Enemy car that flanks the player two lanes to one side and periodically swerves across following
 * an AnimationCurve. A second car of this type takes the opposite side. ToPlayerCharge sets
 * throttle and top speed from the x gap and starts the BeatCar coroutine. A cooldown separates
 * swerves, and a hit on a Player or Support layer resets it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CONEnemyVehicleSideRam : CONEnemyVehicle
{
	#region InspectorFields

	[SerializeField]
	private bool _hasGun;
	[SerializeField] private AnimationCurve curve;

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
	/// <summary>
	/// Side of the player this car flanks; its sign multiplies both the flanking lane offset and
	/// the swerve.
	/// </summary>
	public float currentDirection = 1;
	private bool isRam;

	private List<IControllsVehicle> ramVehicles;
	#endregion


	#region Test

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
		// Takes the opposite sign to the first other side-ram found, so a pair flanks both sides.
		var anotherSide = (Vehicles.Find(w => w != this && w is CONEnemyVehicleSideRam) as CONEnemyVehicleSideRam);
		if (anotherSide != null)
			currentDirection = -anotherSide.currentDirection;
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
		
		Vehicle.Break(true, _braking);
		Vehicle.Accelerate(_coofAcceleration);
		
		SetAcceleration();
		ToPlayerCharge();
	}

	#endregion


	private void FixedUpdate()
	{
		var coof = !Vehicle.OnGround ? 1f : 2;
		Vehicle.StabilizeRotationByDirection(transform.right, -transform.forward, Vector3.right,
			1 / coof, 30 / coof, !Vehicle.OnGround);
	}

	private void ToPlayerCharge()
	{
		if (player == null)
		
			return;
		
		var offset = player.Vehicle.transform.position.x - transform.position.x;
		var z = Mathf.Abs(player.Vehicle.transform.position.z - transform.position.z);
		// Full throttle while the player is more than 2 ahead, while level in z within 1, or while
		// swerving. Otherwise it reverses when more than 0.5 ahead of the player, and idles in
		// between.
		_coofAcceleration = offset > 2 || z < 1 || isRam ? 1 : (offset < - 0.5 ? -1 : 0);
		// Beyond 6 units behind, top speed is 1.5 times the player's; otherwise it is 1.05 times.
		MaxSpeed = offset > 6 ? player.MaxSpeed * 1.5f : player.MaxSpeed * 1.05f;
		if (!isRam && _timeToBeat <= 0 && offset < 3)

			StartCoroutine(BeatCar());


	}

	/// <summary>
	/// Lasts 3 s, with Direction = begin + 4·curve(t/3)·currentDirection. A curve value of 0.5 on
	/// side 1 gives begin + 2. It resumes at end of frame, after Update, so each step overrides the
	/// lane SetAcceleration wrote that frame. The start lane is fixed, so player lane changes are
	/// ignored until the swerve ends and the cooldown restarts.
	/// </summary>
	private IEnumerator BeatCar()
	{
		isRam = true;
		var maxTime = 3f;
		var currentTime = 0f;
		var beginDirection = Direction;
		while (currentTime < maxTime)
		{
			currentTime += Time.deltaTime;
			Direction = beginDirection + 4 * curve.Evaluate(currentTime / maxTime) * currentDirection;

			yield return new WaitForEndOfFrame();
		}
		Direction = beginDirection;
		_timeToBeat = BEATTIME;
		isRam = false;
	}

	private void SetAcceleration()
	{
		if (player == null)
		
			return;
		
		Direction = player.Direction + 2 * currentDirection;
		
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
