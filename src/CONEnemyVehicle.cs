/*
 * Base for driving enemies. It exposes its CONVehicleController through IControllsVehicle, mapping
 * Direction to the target Z lane and MaxSpeed to the engine. It becomes activated once the player
 * passes playerActivationDist in X. It kills itself after staying upside down and still against
 * something for more than 1 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class CONEnemyVehicle : CONEnemyShootable, IControllsVehicle
{
    [SerializeField]
    private CONVehicleController _vehicle;

    #region Locals
    private List<IControllsVehicle> _vehicles;

    /// <summary>
    /// Turns both this component and the vehicle's own enable flag on or off.
    /// </summary>
    public bool Enable
    {
        set
        {
            enabled = value;
            Vehicle.enableVehicle = value;
        }
    }
    public List<IControllsVehicle> Vehicles
    {
        get
        {
            return _vehicles;
        }

        set
        {
            _vehicles = value;
        }
    }

    public CONVehicleController Vehicle
    {
        get
        {
            return _vehicle;
        }
    }

    public float Direction
    {
        get
        {
            return _vehicle.targetZPosition;
        }
        set
        {
            _vehicle.targetZPosition = value;
        }
    }

    public float MaxSpeed
    {
        get
        {
            return _vehicle.EngineModule.MaxSpeed;
        }
        set
        {
            _vehicle.EngineModule.MaxSpeed = value;
        }
    }

    public bool GoToPlayerDirection
    {
        get;
        set;
    }

    public float OffsetPlayerDirection
    {
        get;
        set;
    }

    #endregion

    public float playerActivationDist;
    protected bool activated;

    private float instantDeath= 0;
    protected override void OnEnable()
    {
        base.OnEnable();
        // Runs alongside the base Execute loop started by base.OnEnable.
        StartCoroutine(CheckActivation());
    }

    IEnumerator CheckActivation()
    {
        // Waits until a player is assigned and has reached playerActivationDist in X. Update makes
        // the same check each frame with a strict comparison.
        while (player == null || playerActivationDist > player.Vehicle.transform.position.x)
        {
            yield return new WaitForEndOfFrame();
        }
        activated = true;
    }

    void OnCollisionStay(Collision col)
    {
        // The timer grows only while the vehicle is nearly stopped (speed below 0.2), barely
        // spinning (below 5) and upside down (up.y < 0). Any other state resets it.
        if (Vehicle.rigid.velocity.magnitude < 0.2f)
        {
            if (Vehicle.rigid.angularVelocity.magnitude < 5f)
            {
                if (transform.up.y < 0)
                {
                    // Time.deltaTime here is the fixed step, because this is a physics callback.
                    // The timer advances only on steps where the collision persists.
                    instantDeath += Time.deltaTime;
                }
                else
                {
                    instantDeath = 0;
                }
            }
            else
            {
                instantDeath = 0;
            }
        }
        else
        {
            instantDeath = 0;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!activated)
        {
            if (player != null)
            {
                if (player.Vehicle.transform.position.x > playerActivationDist)
                {
                    activated = true;
                }
            }
        }

        if (instantDeath > 1)
        {
            // Deals damage equal to current Health, which takes it to 0 and triggers death through
            // SetDamage.
            SetDamage(Health, ACTDamageObject.eTypeDamage.None);
        }
    }

    public override void ClearEnemies()
    {
        base.ClearEnemies();

        for (int i = 0; i < weapons.Length; i++)
        {
            // Weapons are blocked after the target lists are cleared; Init or the cooldown cycle
            // sets them back to fire.
            weapons[i].canShoot = false;
        }
        activated = false;
        // Leaves the vehicle at full throttle after deactivating it.
        Vehicle.Accelerate(1f);
    }
}
