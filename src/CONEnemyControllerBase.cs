/*
 * Shared base for enemies. Once enabled, it calls Execute every 0.05 s. Init can load
 * per-difficulty hp, cooldown, speed, damage and reward from the enemy difficulty config. Dead
 * adds mission and achievement progress by damage type before raising OnDead. It keeps the lists
 * of player targets and other enemies that subclasses aim at. Init must run before the enemy
 * counts as inited.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public abstract class CONEnemyControllerBase : CONDamageActor, IDamageItem
{
    [System.Serializable]
    public struct RewardItem
    {
        public Pool.eTypePool killReward;
        public float chanceValue;
    }

    public delegate void OnEventEnemy(CONEnemyControllerBase con);

    public event OnEventEnemy OnDead;

    /// <summary>
    /// Static, so it is shared by every enemy: added to each enemy's own difficulty before the
    /// companion divisor is applied.
    /// </summary>
    public static int difficultyByReplay = 0;
    public static float difficultyByCompanion = 1f;
    public int difficulty;
    /// <summary>
    /// Index into ConfigLoader.EnemyDifficulty.Items, read only when isDifficultItem is set.
    /// </summary>
    public int difficultyItem;

    /// <summary>
    /// Seconds that KillObject waits before deactivating the object.
    /// </summary>
    public float timeDeath;

    [HideInInspector]
    public bool inited = false;

    public RewardItem[] rewards;

    [HideInInspector]
    public List<Transform> otherEnemies = new List<Transform>();

    /// <summary>
    /// Filled by SetTarget. Subclasses read players[0] in Init, so SetTarget must be called before
    /// Init.
    /// </summary>
    protected List<IControllsVehicle> players = new List<IControllsVehicle>();

    [HideInInspector]
    public float addHealth;

    [HideInInspector]
    public float addCooldown;

    [HideInInspector]
    public float addSpeed;

    [HideInInspector]
    public float addDamage;

    [SerializeField]
    private Renderer [] _aimRenderers;
    public bool isDifficultItem = false;
    [SerializeField]
    private float _reward;

    #region Coroutines
    private bool _aimTarget;



    #endregion


    public override void Start()
    {
        base.Start();
    }

    public virtual void Init()
    {
        // The reward is reset on every Init, so an enemy that is not difficulty-driven reports 0.
        _reward = 0f;
        if (isDifficultItem)
        {
            SetDifficultys();
        }

        inited = true;
    }

    protected virtual void OnEnable()
    {
        // The loop ends when the object is deactivated, because Unity stops coroutines then, and
        // starts again on the next enable.
        StartCoroutine(SetCheckTargets());
        if (_aimTarget)
        {
            StartCoroutine(BlinkingAim());
        }
    }

    IEnumerator SetCheckTargets()
    {
        while (true)
        {
            if (!inited)
            {     
                yield return null;
                continue;
            }
            Execute();
            yield return new WaitForSeconds(0.05f);
        }
    }

    protected virtual void Execute()
    {

    }

    /// <summary>
    /// Works out the difficulty level and copies that level's stats. For example, difficulty 2,
    /// replay 3 and companion 2 give (int)2.5 = 2, which is then clamped to [1, Units.Count].
    /// </summary>
    private void SetDifficultys()
    {
        UnitDifficultItem item = ConfigLoader.EnemyDifficulty.Items[difficultyItem];
        difficulty = Mathf.Clamp((int)(( difficulty + difficultyByReplay) / difficultyByCompanion), 1,item.Units.Count);
        // When Units has entries the clamp keeps difficulty at least 1, so difficulty - 1 is a
        // valid index into Units.
        if (difficulty > 0)
        {
            addHealth = item.Units[difficulty - 1].hp;
            addCooldown = item.Units[difficulty - 1].cooldown;
            addSpeed = item.Units[difficulty - 1].speed;
            addDamage = item.Units[difficulty - 1].damage;
            _reward = item.reward;
            float h = addHealth;
            // Sets MaxHealth before Health, because Health is clamped to MaxHealth.
            MaxHealth = h;
            Health = h;
        }
    }

    public override void Dead(ACTDamageObject.eTypeDamage type)
    {
        // The base call deactivates the object and runs the death generators before the progress
        // counters and OnDead.
        base.Dead(type);
        // Only Ram and Rocket kills count toward missions and achievements; other damage types add
        // nothing.
        if (type == ACTDamageObject.eTypeDamage.Ram)
        {
            ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.KillTaran).MyValues++;
            ProgressCokies.achivs.RoadRoller.IncreaseValue(1);
        }
        else if (type == ACTDamageObject.eTypeDamage.Rocket)
        {
            ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.KillRocket).MyValues++;
            ProgressCokies.achivs.Rocket1.IncreaseValue(1);
            ProgressCokies.achivs.Rocket2.IncreaseValue(1);
        }
        // Clears inited so that a reused enemy must call Init again.
        inited = false;
        if (OnDead != null)
        {
            OnDead(this);
        }
    }

    protected IEnumerator KillObject()
    {
        float currentTime = 0f;
        // Adds up frame time until timeDeath seconds have passed; a timeDeath of 0 or less
        // deactivates on the first pass.
        while (currentTime < timeDeath)
        {
            currentTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        gameObject.SetActive(false);
        inited = false;
    }

    IEnumerator BlinkingAim()
    {
        float time = 0;
        float speed = 4;
        float valueFernel = 2;
        while (_aimTarget)
        {
            time += Time.deltaTime * speed;
            // Goes from 0.2 to 1.0 as |sin| falls, and the doubling below gives _RimPower values
            // between 0.4 and 2.0. With speed 4 the pulse repeats about every 0.79 s.
            float fernelValue = ((1f - Mathf.Abs(Mathf.Sin(time))) * 0.8f) + 0.2f;
            for (int i = 0; i < _aimRenderers.Length; i++)
            {
                if (_aimRenderers[i])
                {
                    // Wheel renderers are skipped, so only the body pulses.
                    if (_aimRenderers[i].name.Contains("vheel") || _aimRenderers[i].name.Contains("wheel"))
                    {
                        continue;
                    }
                    if (_aimRenderers[i].material.HasProperty("_RimPower"))
                    {
                        // Renderer.material makes a per-renderer material instance, so the pulse
                        // does not change shared materials.
                        _aimRenderers[i].material.SetFloat("_RimPower", fernelValue * valueFernel);
                    }
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public bool AimTarget
    {
        get
        {
            return _aimTarget;
        }

        set
        {
            bool wasAiming = _aimTarget;
            _aimTarget = value;
            if (value && !wasAiming && gameObject.activeInHierarchy)
            {
                StartCoroutine(BlinkingAim());
            }
        }
    }
    #region IControllsVehicle
    public virtual void SetTarget(IControllsVehicle player)
    {
        players.Add(player);
    }

    public virtual void AddEnemy(Transform t)
    {
        otherEnemies.Add(t);
    }

    public virtual void ClearEnemies()
    {
        otherEnemies.Clear();
        // Clears both the enemy list and the player targets.
        players.Clear();
    }

    public float Reward
    {
        get
        {
            return _reward;
        }
    }
    #endregion
}
