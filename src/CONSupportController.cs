/*
 * Drives an allied support vehicle that follows the player. It steers toward the player's lane
 * plus an offset, or holds its starting lane, and caps its top speed at a multiple of the
 * player's. It also detects being stuck upside down and kills itself. Its death reports a Support
 * failure to the base manager.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CONVehicleController))]

public class CONSupportController : CONDamageActor, IControllsVehicle
{
    [SerializeField] private float _coofSpeedCar = 1;

    public CONPlayerControlls playerControlls;
    public CONVehicleController vehicle;
    private float _defaultDirection;

    public ACTWeapon[] weapons;
    public CONPlayerControlls player;

    public bool starting;
    public float dist;

    public float instantDeath;

    public override void Start()
    {
        base.Start();
        // A missing vehicle reference is filled from the required component, and an error is
        // logged anyway.
        if (vehicle == null)
        {
            vehicle = GetComponent<CONVehicleController>();
            Debug.LogError(name + ": Vehicle is not assigned");
        }
        // The starting z position is kept as the lane to return to when not following the player.
        _defaultDirection = Direction = transform.position.z;
        MaxSpeed = player.MaxSpeed * _coofSpeedCar;
    }


    private void Update()
    {
        if (GoToPlayerDirection)
        {
            Direction = OffsetPlayerDirection + player.Direction;
        }
        else
        {
            Direction = _defaultDirection;
        }

        vehicle.Break(false, 0);
        // The car keeps full throttle unless it is more than 7 units ahead of the player on x, in
        // which case it coasts.
        vehicle.Accelerate((transform.position.x - player.transform.position.x > 7) ? 0 : 1);

        // instantDeath counts seconds spent stuck, so passing 1 deals the full current health as
        // damage.
        if (instantDeath > 1)
        {
            SetDamage(Health, ACTDamageObject.eTypeDamage.None);
        }
    }

    /// <summary>
    /// Time accumulates only while the car is in contact, nearly still (speed under 0.2, angular
    /// speed under 5) and upside down. Any other contact frame resets the counter.
    /// </summary>
    private void OnCollisionStay(Collision col)
    {
        var velocity = Vehicle.rigid.velocity;
        if (velocity.magnitude < 0.2f)
        {
            var angVelocity = Vehicle.rigid.angularVelocity;
            if (angVelocity.magnitude < 5 && transform.up.y < 0)
            {
                instantDeath += Time.deltaTime;
                return;
            }
        }

        instantDeath = 0;
    }
    public List<IControllsVehicle> Vehicles { get; set; }

    /// <summary>
    /// Reads and writes the vehicle's target z position.
    /// </summary>
    public float Direction
    {
        get
        {
            return vehicle.targetZPosition;
        }

        set
        {
            vehicle.targetZPosition = value;
        }
    }

    public float MaxSpeed
    {
        get
        {
            return Vehicle.EngineModule.MaxSpeed;
        }

        set
        {
            Vehicle.EngineModule.MaxSpeed = value;
        }
    }

    public bool GoToPlayerDirection
    {
        get; set;
    }

    public float OffsetPlayerDirection
    {
        get; set;
    }

    public CONVehicleController Vehicle
    {
        get
        {
            return vehicle;
        }
    }

    public bool Enable
    {
        set
        {
            enabled = value;
        }
    }

    public override void Dead(ACTDamageObject.eTypeDamage type)
    {
        base.Dead(type);

        MANBaseManager.Instance.OnPlayerFail(MANTaskManager.eTypeOver.Support);
    }
}
