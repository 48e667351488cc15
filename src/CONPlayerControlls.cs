/*
 * Player vehicle component that sits between input and CONVehicleController. It handles throttle,
 * fuel drain, rockets, weapon facing, ram collisions and enabling or disabling the vehicle, and
 * reports events through its Action fields. Each Update first applies auto acceleration, then
 * drains fuel. Booster fuel is used up before benzineCapacity, and running dry brakes the vehicle
 * and, once it nearly stops, raises OnFuelEnd once until OnRevive. Direction, MaxSpeed and Damage
 * read and write the vehicle, engine and launcher directly.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
[RequireComponent(typeof(CONVehicleController))]
public class CONPlayerControlls : CONDamageActor, IControllsVehicle
{
#pragma warning disable
    #region Actions

    public System.Action PlayerStarted;         // Запуск игрока
    public System.Action onEndHp;
    public System.Action<Vector3, float> Impulsed;
    public Action OnFuelEnd;
    public Action<bool> onRocketLaunch;
    public Action<int> onRamShot;
    #endregion

    #region Variables

    [HideInInspector]
    public bool autoAccelerating;
    [HideInInspector]
    public bool infiniteFuel;

    [SerializeField]
    CONVehicleController _controlls;
    public CONSkinnerController skinner;
    [SerializeField]
    ACTRocketLauncher _launcher;
    [HideInInspector]
    private ACTWeapon _weapon;
    [SerializeField]
    ACTWeapon[] _weapons;

    public Audio.Action ramSound;

    private bool _started;
    private bool stop;

    [HideInInspector]
    public float startCapacity;
    [HideInInspector]
    public float boosterFuel;
    [HideInInspector]
    public float startFuelBoost;
    [SerializeField]
    public float benzineCapacity = 1000;
    [SerializeField]
    private int _rockets = 5;

    public bool playerUseRevive;
    public float boundRam = 10;

    private float _currentAcceleration;
    private bool _wasCollided;

    private string _ramEffect;

    public ParticleSystem nitroParticle;
    #endregion

    public bool WatchingBackWeapon { get; private set; }
    public override void Awake()
    {
        base.Awake();
        // Caches the pool key string for the ram effect used in SetImpulseDamage.
        _ramEffect = Pool.eTypePool.Ram_efc.ToString();
    }
    public override void Start()
    {
        base.Start();
        if (_controlls == null)
        {
            _controlls = base.GetComponent<CONVehicleController>();
        }

        // startCapacity is fixed from the starting fuel. Clamping and GetPercentFuel are both
        // relative to it.
        startCapacity = benzineCapacity;
        // Replaces the serialized array with every ACTWeapon found in the children.
        _weapons = base.GetComponentsInChildren<ACTWeapon>();
    }
    void Update()
    {
        if(autoAccelerating)
        {
            Vehicle.Accelerate(1);
        }
        FuelDecrease();
    }

    public void OnRevive()
    {
        stop = false;
    }

    private float speedAxis;
    private float instantDeath;
    void FuelDecrease()
    {
        // Brakes whenever main fuel is empty, even with infiniteFuel set.
        Vehicle.Break(benzineCapacity <= 0, 5.666f);

        if (infiniteFuel)
            return;

        var term = 0.1f * Time.deltaTime;
        // speedAxis rises from 0 to 1 over 0.25 s while any throttle, forward or reverse, is
        // applied, and falls back over 0.25 s when it is 0. Drain is speedAxis times 0.2 per
        // second for forward or zero throttle, and times 0.066 for reverse. Example: speedAxis 1
        // and deltaTime 0.02 drain 0.004.
        speedAxis = Mathf.Clamp01(speedAxis + Time.deltaTime / (_currentAcceleration == 0 ? -0.25f : 0.25f));
        if (boosterFuel == 0)
            benzineCapacity = Mathf.Clamp(benzineCapacity - (_currentAcceleration >= 0 ? speedAxis * term * 2 : speedAxis * term * 0.66f), 0, startCapacity);
        else
        {
            boosterFuel = Mathf.Clamp(boosterFuel - (_currentAcceleration >= 0 ? speedAxis * term * 2 : speedAxis * term * 0.66f), 0, startCapacity);
            benzineCapacity = Mathf.Clamp(benzineCapacity, 0, startCapacity);
        }
        // stop makes OnFuelEnd fire once, and only after speed drops below 0.5. OnRevive clears
        // it.
        if (benzineCapacity == 0 && !stop)
        {
            if (Vehicle.rigid.velocity.magnitude < 0.5f)
            {
                stop = true;
                if(OnFuelEnd != null) OnFuelEnd();
            }
        }
    }

    public void LaunchRocket()
    {
        if (Rockets > 0)
        {
            // Fires at the first weapon's target list and current target, aimed backward (-1) when
            // the weapon faces back.
            _launcher.Fire(_weapons[0].targets.ToArray(), _weapons[0].CurrentTarget, WatchingBackWeapon ? -1 : 1);
            Rockets--;
        }

        // Reports whether rockets remain, even when nothing was fired.
        if(onRocketLaunch != null) onRocketLaunch(Rockets > 0);
    }
    public void RotateWeapon()
    {
        WatchingBackWeapon = !WatchingBackWeapon;
        for (int i = 0; i < _weapons.Length; i++)
        {
            // Each weapon's stored rotations and base direction are turned 180 degrees about Y, so
            // they all flip together with the flag.
            _weapons[i].InitLocalTurret *= Quaternion.Euler(0, 180, 0);
            _weapons[i].InitRotationTurret *= Quaternion.Euler(0, 180, 0);
            _weapons[i].initTurretDirection = Quaternion.Euler(0, 180, 0) * _weapons[i].initTurretDirection;
        }
    }
    public void Accelerate(float value)
    {
        // Manual throttle is ignored while auto acceleration drives the vehicle.
        if (autoAccelerating)
            return;

        _currentAcceleration = value;
        
        // PlayerStarted fires only on the first call that has a subscriber.
        if(!_started && PlayerStarted != null)
        {
            _started = true;
            if(PlayerStarted != null) PlayerStarted();
        }

        if (benzineCapacity > 0)
            Vehicle.Accelerate(value);
        else
            Vehicle.Accelerate(0);
    }

    public int GetPercentHp()
    {
        // Example: Health 50, boosterHp 0 and MaxHealth 100 give 50. The result is clamped to
        // 1..200, so it never reports 0.
        return (int)Mathf.Clamp((Health + boosterHp) / MaxHealth * 100, 1, 200);
    }
    public int GetPercentFuel()
    {
        // Example: 500 main fuel plus 250 booster over a starting 1000 gives 75.
        return (int)Mathf.Clamp((benzineCapacity + boosterFuel) / startCapacity * 100, 1, 200);
    }

    public void ChangeWeapon(int skin)
    {
        if (skinner == null)
            return;
        skinner.SetWeapon(skin);
        GameObject weap = skinner.ActiveWeapon;
        if (weap)
        {
            var realWeapon = weap.GetComponent<ACTWeapon>();
            // The newly active weapon is given the first weapon's targets.
            realWeapon.targets = _weapons[0].targets;
        }

    }
    public void DisableRocket()
    {
        skinner.DisableRocket();
    }


    #region RammingIn
    
    void OnCollisionEnter(Collision col)
    {
        
        // Only one collision is handled per 0.2 s window, which DelayRam reopens.
        if (_wasCollided)
        {
            return;
        }
        _wasCollided = true;
        if (onRamShot != null)
        {
            // The ram event reports the other collider's layer, and only when the relative speed
            // exceeds boundRam.
            if (col.relativeVelocity.magnitude > boundRam)
                onRamShot(col.collider.gameObject.layer);
        }
        StartCoroutine(DelayRam());
    }

    IEnumerator DelayRam()
    {
        yield return new WaitForSeconds(0.2f);
        _wasCollided = false;
    }

    void OnCollisionStay(Collision col)
    {
        // Counts the time spent nearly still, upside down and barely spinning while in contact,
        // and resets as soon as any condition fails.
        if (Vehicle.rigid.velocity.magnitude < 0.2f && Vehicle.rigid.angularVelocity.magnitude < 5f && transform.up.y < 0)
        {
            instantDeath += Time.deltaTime;
        }
        else instantDeath = 0;
    }

    #endregion

    
    public override void OnHpEnd(ACTDamageObject.eTypeDamage type)
    {
        if(onEndHp != null) onEndHp();
        if (skinner)
        {
            skinner.SetDestroySkinner(true);
        }
    }

    public override void Dead(ACTDamageObject.eTypeDamage type = ACTDamageObject.eTypeDamage.None)
    {
        base.Dead(type);
        
    }

    #region GetSetVehicle

    public CONVehicleController Vehicle
    {
        get { return _controlls; }
    }

    public float Direction
    {
        get
        {
            return _controlls.targetZPosition;
        }
        set
        {
            _controlls.targetZPosition = value;
        }
    }
    public float MaxSpeed
    {
        get
        {
            return _controlls.EngineModule.MaxSpeed;
        }
        set
        {
            _controlls.EngineModule.MaxSpeed = value;
        }
    }
    public float RamPower
    {
        set
        {
            if (ram)
                ram.ramPower = value;
        }
    }
    public float Damage
    {
        get
        {
            return _launcher.damage;
        }
        set
        {
            _launcher.damage = value;
        }
    }
    public int Rockets
    {
        get { return _rockets; }
        set
        {
            _rockets = value;
            // Hides the launcher object whenever the count is 0.
            RocketLauncher.gameObject.SetActive(_rockets != 0);
        }
    }
    public int CurrentAcceleration
    {
        // Auto acceleration reports 1. Otherwise the throttle is cast to an int, so 0.5 reports 0.
        get { return autoAccelerating ? 1 : (int)_currentAcceleration; }
    }
    public ACTWeapon[] Weapons
    {
        get { return _weapons; }
    }
    public bool WatchingBack
    {
        get { return WatchingBackWeapon; }
    }

    public override void SetImpulseDamage(float damage, Vector3 center)
    {
        base.SetImpulseDamage(damage, center);

        // Spawns the ram effect from the pool at the impact point and reports the direction from
        // that point to this vehicle.
        Pool.Element(center, _ramEffect).SetActive(true);
        if(Impulsed != null) Impulsed(transform.position - center, damage);
    }

    public List<IControllsVehicle> Vehicles { get;set; }

    public bool GoToPlayerDirection { get; set; }

    public float OffsetPlayerDirection { get;set; }

    public ACTRocketLauncher RocketLauncher
    {
        get { return _launcher; }
    }

    public bool Enable
    {
        set
        {
            enabled = value;
            Vehicle.enableVehicle = value;

            if(!value)
                Vehicle.rigid.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
            else
                Vehicle.rigid.constraints = RigidbodyConstraints.None;

            for (int i = 0; i < _weapons.Length; i++)
            {
                _weapons[i].enabled = value;
            }
            enabled = value;
       }
    }
    #endregion
}
