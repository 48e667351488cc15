/*
 * Shooting enemy that picks an x position along its own lane from which its turret angle meets the
 * player, then throttles toward it. It sidesteps to a lane away from nearby vehicles and turns
 * round when it has passed the player. Execute runs SetAngleGun before UpdateSpeedCar because the
 * latter reads the _needX it writes, and Update applies the resulting _needSpeed every frame.
 * Motorcycles also play a sound after long jumps.
 */
using System.Collections;
using UnityEngine;

public class CONEnemyVehicleShoot : CONEnemyVehicle
{
	public enum eTypeShootVehicle
	{
		Car,
		MotorCycle,
		Truck
	}

	#region InspectorFilds
	[SerializeField] private float offsetDistance;

	public eTypeShootVehicle typeCar;

	#endregion

	#region Fields

	private const float DISTFORW = 5.0F;

	private float _randomSpeed;
	private float _randomStabilize;
	private float _randomSpeedDirection;
	private float _needX;
	private float _needSpeed = 1;
	private Vector3 _shootDirection;
	private float _needBrake;

	#endregion

	#region unity event
	public override void Awake()
	{
		base.Awake();
		// Integer overload: 0 to 199, added to the target speed in UpdateSpeedCar so cars of this
		// type spread out.
		_randomSpeed = Random.Range(0, 200);
		_randomStabilize = Random.Range(0.9f, 1.6f);
		_randomSpeedDirection = Random.Range(40, 60);
	}

	static int c;
	public override void Init()
	{
		base.Init();
		c++;
		Direction = player.Direction;
		_needBrake = 0;
		_needSpeed = 1;

		if (Vehicle.motorcycle)
		{
			Vehicle.useForce = true;
			StartCoroutine(WaitJump());
		}
		// A player engine top speed of 50 gives 80 plus addSpeed.
		Vehicle.EngineModule.MaxSpeed = players[0].Vehicle.EngineModule.MaxSpeed * 1.6f + addSpeed;
	}

	private IEnumerator jump;
	/// <summary>
	/// Loops forever. It waits while grounded, then counts airtime up to 0.25 s and plays the jump
	/// sound if the bike is still airborne. A long flight restarts the count at once, so the sound
	/// can repeat every 0.25 s.
	/// </summary>
	private IEnumerator WaitJump()
	{
		var currentTime = 0f;
		while (true)
		{
			currentTime = 0;
			while (Vehicle.OnGround) yield return null;
			while (!Vehicle.OnGround && currentTime < 0.25f)
			{
				currentTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
				
			if (currentTime >= 0.25f)
				MusicManager.OnBikeJump();
		}
			
	}
	protected override void Update()
	{
		if (!activated || !inited)
			return;

		base.Update();
		
			Vehicle.Accelerate(_needSpeed);
	}

	protected override void Execute()
	{
		if (!activated)
			return;

		base.Execute();

		// UpdateSpeedCar, run next, replaces this value unless it returns early.
		if (Vector3.Angle(transform.forward, this.Vehicle.transform.forward) > 40)
			_needSpeed = 1;
		
		SetAngleGun();
		UpdateSpeedCar();
		SetDirectionsByCars();

		CheckRotationPositions();

		Debug.DrawLine(player.Vehicle.transform.position + Vector3.forward * 100 + Vector3.up * 5,
			player.Vehicle.transform.position - Vector3.forward * 100+ Vector3.up * 5);
	}

	private void CheckRotationPositions()
	{
		if (Vehicle.motorcycle)
		{
			// For a player facing forward, norm is +x, so offSetPlayer is the player's x lead over
			// the bike.
			var norm = Vector3.Cross(-player.Vehicle.DirVectored, Vector3.up);
			var offSetPlayer = Vector3.Dot(norm, player.Vehicle.transform.position - Vehicle.transform.position);
			// A bike facing backward turns forward once the player is ahead of it, allowing for
			// this frame's x motion. A forward bike turns back when the player is more than 3
			// behind.
			if (Vehicle.DirVectored.z < 0)

					if (offSetPlayer - Vehicle.rigid.velocity.x * Time.deltaTime > 0)
					{
						MusicManager.OnBikeTalk(gameObject.transform.position);
						Vehicle.DirVectored = Vector3.forward;
						return;
					}

			if (Vehicle.DirVectored.z > 0 && offSetPlayer < -3)
			{
				MusicManager.OnBikeTalk(gameObject.transform.position);
				Vehicle.DirVectored = Vector3.back;
			}
		}
		else
		{
			if (Vehicle.DirVectored.z < 0 &&  Vector3.Distance(player.Vehicle.transform.position, transform.position) < 20)

					Vehicle.DirVectored *= -1;
		}
	}

	private void SetAngleGun()
	{
		if (player == null || weapons.Length == 0)
		
			return;
		
		_shootDirection = weapons[0].InitRotationTurret * -Vector3.forward;

		var sgn = Direction - player.Direction < 0 ? -1 : 1;
		// Rotates the turret's rest direction by a quarter of its angle, clamped to at least 20
		// degrees, toward the player's side. An angleForTurret of 120 gives 30 degrees, and 40
		// gives 20.
		var dir = Quaternion.Euler(0, Mathf.Clamp(weapons[0].angleForTurret / 4f, 20, 360) * sgn, 0) * -_shootDirection;
		if (_shootDirection.x < 0)

			dir = Vector3.Reflect(dir, Vector3.right);

		var close = new Vector3();
		var playerPosition = player.Vehicle.transform.position;
		playerPosition.y = 0;
		dir.y = 0;
		// Intersects the firing line through the player with this car's lane line, both flattened
		// to y 0. The intersection becomes the target x only if it lies within 10 units of the
		// player's x.
		var isIntersect = Helpers.LineLineIntersection(out close, playerPosition, dir * 100,
			new Vector3(-1000, 0, Direction), Vector3.right * 1000);
		_needX = isIntersect && Mathf.Abs(close.x - player.Vehicle.transform.position.x) <= 10 ? close.x : player.Vehicle.transform.position.x;
		Debug.DrawLine(player.Vehicle.transform.position, player.Vehicle.transform.position + dir * 100, Color.magenta);
		Debug.DrawLine(
			new Vector3(-1000, player.Vehicle.transform.position.y, Direction),
			new Vector3(1000, player.Vehicle.transform.position.y, Direction) + Vector3.right * 1000, Color.blue);
	}

	private void UpdateSpeedCar()
	{
		if (player == null || weapons.Length == 0)
		
			return;
		
		// sgn is -1 when this car faces opposite to the player, which flips the sign of the
		// distance error.
		var sgn = Mathf.Sign(Vector3.Dot(player.Vehicle.DirVectored, Vehicle.DirVectored));
		var needXOffset = _needX + offsetDistance;
		var dist = (needXOffset - transform.position.x - (!weapons[0].canShoot ? 3 : 0)) * sgn;
		if (Vehicle.motorcycle)

			dist += 5;
		
		// The target speed combines ten times the x speed gap, 100 per unit of distance to the
		// goal point (3 units short while the gun cannot shoot), and the random term.
		var newSpeed = (player.Vehicle.rigid.velocity.x - Vehicle.rigid.velocity.x) * 10 + dist * 100 + _randomSpeed;
		if (Vehicle.motorcycle)

			newSpeed = Mathf.Clamp(newSpeed, 100, Mathf.Infinity);

		// Below -300 it gives reverse throttle from 0 down to -1; -600 gives -0.5. Otherwise it
		// gives the fraction of the target not yet reached: speed 20 (200) against a target of 800
		// gives 0.75, and any target at or below current speed gives 0.
		_needSpeed = newSpeed < -300 ? -1 - 300 / (newSpeed) :
			Mathf.Abs(Vehicle.rigid.velocity.x) * 10 > newSpeed ? 0 : 1 - Mathf.Abs(Vehicle.rigid.velocity.x) * 10 / (newSpeed);
	}

	private void SetDirectionsByCars()
	{
		if (player == null)

			return;


		if (GoToPlayerDirection)
        {
            Direction = player.Direction + OffsetPlayerDirection;
            return;
        }

        TestBehaviour();
	}

	/// <summary>
	/// Each other vehicle within 7 units in x and 2 in z pushes the lane away with weight
	/// 2·(1-(d/2)²); at d 1 that is 1.5, and at d 0 it is 2 toward +z. With no push and no vehicle
	/// within 2.1, a player more than 3 away in z pulls Direction onto the player's lane.
	/// </summary>
	private void TestBehaviour()
	{
		float origDir = 0;
		var noCarAhead = false;

		var self = transform.position;

		for (var i = 0; i < Vehicles.Count; i++)
		{
			var otherPosition = Vehicles[i].Vehicle.transform.position;
			if (Vehicles[i].Vehicle == Vehicle) //ignore
				continue;

			var xDistance = Mathf.Abs(self.x - otherPosition.x);
			var xDistanceMax = 7;
			
			if (xDistance >= xDistanceMax) // if not a tthe same zdist then ignore
				continue;

			var distance = self.z - otherPosition.z;
			var dist = Mathf.Abs(distance);
			if (dist < 2)
			{
				var coof = 1 - dist / 2 * dist / 2;
				origDir += 2 * coof * Mathf.Sign(distance);

			}
			if (dist < 2.1f)
				noCarAhead = true;
		}

		if (origDir == 0 && !noCarAhead)
		{
			if (Mathf.Abs(player.Vehicle.transform.position.z - self.z) > 3)
			{
				origDir += player.Direction - self.z;
			}
		}


		Direction = self.z + origDir;
	}
	/// <summary>
	/// Moves Direction by offset when the target lane has no car within DISTFORW and a downward
	/// linecast, ignoring the Enemy layer, hits something at twice the offset.
	/// </summary>
	private bool CheckSidePositions(Vector3 newPosition, float offset)
	{
		float dist;
		var newPos = newPosition + Vector3.forward * offset * 2;
		FindClosestByDirection(Direction + offset, out dist);

		var layerMask = 1 << LayerMask.NameToLayer("Enemy");
		if (dist == 0 || dist > DISTFORW)
		{
			RaycastHit hit;
			if (Physics.Linecast(newPos, newPos - Vector3.up * 2, out hit, ~layerMask))
			{
				Direction += offset;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the closest vehicle within 1 lane of dir, using positions advanced by one second of
	/// velocity. dist is 0 when there is none.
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
	#endregion

	#region Databank
	public override void Dead(ACTDamageObject.eTypeDamage type)
	{
		base.Dead(type);
		// Counts motorcycle kills whatever the damage type.
		if (typeCar == eTypeShootVehicle.MotorCycle)

		{
			ProgressCokies.Daily.motorcyclesKilled.count++;
			ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.MotorcycleKilled).MyValues++;
		}
	}
	#endregion
}
