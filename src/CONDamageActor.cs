/*
 * Base for anything that takes damage. Health is clamped between a minimum and the maximum. A
 * booster pool, while nonzero, absorbs hits instead of Health. Each hit raises a damage callback,
 * switches a smoke effect below 35%, may drop scrap at quarter thresholds, and on reaching zero
 * calls OnHpEnd, then Dead. Dead raises onActorDead, deactivates the object and runs the death
 * generators. Ram impacts can be scaled by an ACTRam component found in Awake.
 */
using UnityEngine;
using System;

public abstract class CONDamageActor : CONActor, IDamageItem
{
    [SerializeField]
    public float health;
    private float _currentHealth;

    [SerializeField]
    public ACTRam ram;

    public Action<CONDamageActor, float> onActorDamage;

    public delegate void DeadActor();

    public event DeadActor onActorDead;

    [SerializeField]
    private ParticleSystem _damageSmoke;

    [SerializeField]
    private float _minHP = 0;

    public float boosterHp = 0;

    [HideInInspector]
    public float startHpBoost = 0;

    [HideInInspector]
    public float startUpgradeBoost = 0;

    public GenerationEventInPool scrapGenerator;
    public bool immortal = false;

    #region Locals
    public float Health
    {
        get
        {
            return _currentHealth;
        }

        set
        {
            // Every write is clamped to [_minHP, health]. If _minHP is above 0, Health can never
            // reach 0 and SetDamage never kills the actor.
            _currentHealth = Mathf.Clamp(value, _minHP, health);
        }
    }

    public float MaxHealth
    {
        get
        {
            return health;
        }

        set
        {
            health = value;
        }
    }
    #endregion

    public override void Awake()
    {
        base.Awake();

        if (ram == null)
        {
            ram = GetComponent<ACTRam>();
        }
    }

    public virtual void Start()
    {
        // Starts at full health. Subclasses that change MaxHealth before this runs start at the
        // new value.
        Health = health;
    }

    #region IDamageable
    public void SetDamage(float damage, ACTDamageObject.eTypeDamage type = ACTDamageObject.eTypeDamage.None)
    {
        if (!enabled)
        {
            return;
        }

        if (immortal)
        {
            return;
        }
        // The health fraction before the hit, compared with the fraction after it for scrap
        // thresholds and for the death check.
        float prev = Health / health;

        if (onActorDamage != null)
        {
            // The callback gets the raw damage before any booster or health change and before the
            // immortal actor's early return is bypassed, so listeners never see immortal hits.
            onActorDamage(this, damage);
        }

        // While boosterHp is nonzero, the whole hit goes to the booster and Health is not touched,
        // even when the hit is larger than what remains in the booster.
        if (boosterHp == 0)
        {
            Health -= damage;
        }
        else
        {
            if (damage > 0f)
            {
                boosterHp = Mathf.Clamp(boosterHp - damage, 0f, startHpBoost);
            }
        }

        float cur = Health / health;
        // Smoke emission tracks this flag on every hit, so it also turns off again if Health rises
        // back above 35%.
        CriticalDamage = cur < 0.35f;

        if (scrapGenerator != null)
        {
            // At most one scrap drop per hit, even if a big hit crosses several thresholds.
            if (CanSetScraps(prev, cur))
            {
                scrapGenerator.Generate();
            }
        }


        if (Health <= 0f)
        {
            // The hit must have changed the fraction, so further hits on an actor already at zero
            // do not call OnHpEnd again.
            if (prev != cur)
            {
                OnHpEnd(type);
            }
        }
    }

    /// <summary>
    /// True when the hit moves the fraction from above to below 0.75, 0.5 or 0.25. For example, 0.8
    /// to 0.3 returns true once; landing exactly on a threshold does not count.
    /// </summary>
    bool CanSetScraps(float prev, float cur)
    {
        if (prev > 0.75f && cur < 0.75f)
        {
            return true;
        }

        if (prev > 0.5f && cur < 0.5f)
        {
            return true;
        }

        if (prev > 0.25f && cur < 0.25f)
        {
            return true;
        }

        return false;
    }

    public virtual void SetImpulseDamage(float damage, Vector3 center)
    {   
        if (ram == null)
        {
            SetDamage(damage, ACTDamageObject.eTypeDamage.Ram);
            return;
        }

        // The ram component's coefficient is subtracted from 1, so a larger coefficient means less
        // damage. The result always counts as Ram damage.
        float coof = 1f - ram.CalculateCoofDamage(center, transform.position, ACTRam.ImpulseType.Defend);
        
        SetDamage(damage* coof, ACTDamageObject.eTypeDamage.Ram);

    }

    public virtual void OnHpEnd(ACTDamageObject.eTypeDamage type)
    {
        if (immortal)
        {
            return;
        }
        Dead(type);
    }

    /// <summary>
    /// Listeners run while the object is still active. Deactivating it then stops its coroutines
    /// before the death generators fire.
    /// </summary>
    public virtual void Dead(ACTDamageObject.eTypeDamage type)
    {
        if (onActorDead != null)
        {
            onActorDead();
        }

        gameObject.SetActive(false);
        Generate();
    }
    #endregion

    #region IDamageable
    /// <summary>
    /// Clamped to [0, MaxHealth]; the new minimum only takes effect on the next Health write.
    /// </summary>
    public float MinHp { get { return _minHP; } set {  _minHP = Mathf.Clamp (value, 0f, MaxHealth); }}
    public void SetExpImpulse(Vector3 pos, float radius, float power, ForceMode type)
    {
       
    }

    /// <summary>
    /// Write-only switch for the damage smoke's emission. Nothing happens if no particle system is
    /// assigned.
    /// </summary>
    private bool CriticalDamage
    {
        set
        {
            if (_damageSmoke != null)
            {
                var s = _damageSmoke.emission;
                s.enabled = value;
            }
        }
    }
    #endregion
}
