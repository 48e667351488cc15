/*
 * Pooled bullet moved each frame by setting its Rigidbody position along the local right axis, not
 * by physics velocity. On entering a non-trigger collider it damages the first IDamageItem found
 * up the hierarchy unless an ignored tag matches. It plays one hit effect for damageable targets
 * and another for other surfaces, then deactivates and calls Generate. It also deactivates after
 * two seconds of flight.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider), typeof(Rigidbody))]
public class ACTBullet : CONActor, IDamageDealer, IInit
{
    public GenerationEventInPool carShotGenerator;
    public GenerationEventInPool otherShotGenerator;

    #region IDamageDealer implementation

    public float Damage
    {
        get;
        set;
    }

    #endregion

    #region IDamageDealer implementation

    private List<string> ignoreTags = new List<string>();

    public List<string> IgnoreTag
    {
        get
        {
            return ignoreTags;
        }
        set
        {
            ignoreTags = value;
        }
    }

    #endregion

    #region IDamageDealer implementation

    public string Layer
    {
        get
        {
            return LayerMask.LayerToName(gameObject.layer);
        }
        set
        {
            gameObject.layer = LayerMask.NameToLayer(value);
        }
    }

    #endregion

    #region IDamageDealer implementation

    public ACTWeapon OwnerWeapon
    {
        get;
        set;
    }

    #endregion

    private float _addSpeed;
    private float _startSpeed;

    public float speed; //скорость полета            
    public float time;  //время в течение которого пуля не удалится
    public Collider mainCollider;
    [SerializeField]
    private Rigidbody rigid;

    #region IDamageDealer implementation

    /// <summary>
    /// Speed adds to the serialized base speed captured in Awake, so sets do not accumulate: base
    /// 30 with Speed 5 gives 35, and setting 10 afterwards gives 40, not 45.
    /// </summary>
    public float Speed
    {
        get
        {
            return _addSpeed;
        }
        set
        {
            _addSpeed = value;
            speed = _startSpeed + _addSpeed;
        }
    }

    #endregion

    private VolumetricLines.VolumetricLineBehavior volLine;

    /// <summary>
    /// Ставим изначальную скорость
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        _startSpeed = speed;
    }

    private void Start()
    {
        if (rigid == null)
        {
            rigid = GetComponent<Rigidbody>();
        }
    }

    #region IInit implementation

    public void Init()
    {
    }

    #endregion

    #region IInit implementation

    public void Initialize()
    {
        volLine = GetComponent<VolumetricLines.VolumetricLineBehavior>();
    }

    #endregion

    void Update()
    {
        time += Time.deltaTime;
        // The limit is a fixed two seconds; time counts up from the value it holds on enable, and
        // OnDisable returns it to zero.
        if (time > 2)
        {
            gameObject.SetActive(false);
        }
        // Distance per frame is speed times frame time: speed 40 at 0.02 s moves 0.8 units.
        rigid.position += transform.right * speed * Time.deltaTime;
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.isTrigger)
        {
            return;
        }

        bool correctActor = true;
        for (int i = 0; i < ignoreTags.Count; i++)
        {
            if (Helpers.HasParentTag(ignoreTags[i], col.transform))
            {
                correctActor = false;
                break;
            }
        }
        if (correctActor)
        {
            IDamageItem damageItem = col.gameObject.GetComponentInParent<IDamageItem>();
            if (damageItem != null)
            {
                damageItem.SetDamage(Damage, ACTDamageObject.eTypeDamage.Bullet);
                if (carShotGenerator != null)
                    carShotGenerator.Generate();
            }
            else if (otherShotGenerator)
            {
                otherShotGenerator.Generate();
            }
        }

        // Runs even when an ignored tag matched, so the bullet stops at any non-trigger collider.
        gameObject.SetActive(false);
        Generate();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        time = 0;
        // Clearing lets the pool reuse the instance without the previous ignore tags.
        ignoreTags.Clear();
    }
}
