/*
 * Drives a turret weapon. Every 8th frame it filters targets by x distance into an in-range list,
 * picks the nearest valid one with a priority bonus and raises changedTarget when the choice
 * changes. Each frame the turret yaws toward the target within angleForTurret of its rest
 * direction, and the gun pitches between its limits. A coroutine started on enable checks every
 * delayShooting whether the gun faces the target and then fires pooled projectiles, ejects a
 * sleeve and plays effects. Awake must run first, because it records the rest rotations that the
 * clamps and the target filter rely on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ACTWeapon : MonoBehaviour {
    public bool canShoot = true;

    public bool disableTargets;
    public float damage = 5;
    public float distance = 20;
    /// <summary>
    /// Sets the minimum seconds between shot sounds; timersound counts up in Update and is compared
    /// with it in Shot.
    /// </summary>
    [Range(0.01f, 1)] [SerializeField] private float TimeSound = 0.1f;
    [Range (0, 360)] public float angleForTurret = 180;
    [Range(-180, 180)] public float maxAngleGun = 30;
    [Range(-180, 180)] public float minAngleGun = -30;

    public delegate void ChangedTarget(Transform newTarget);
    public event ChangedTarget changedTarget;

    private float cooldownShooting;
    [SerializeField] private float delayShooting = 0.1f;
    [SerializeField] private float scatter = 12;

    public string IgnoreTags;
    /// <summary>
    /// Holds the source list; UpdatePossibleTargets copies the entries within range into
    /// targetsOnRange.
    /// </summary>
    public List<Transform> targets = new List<Transform>();
    private List<Transform> targetsOnRange = new List<Transform>();

    [SerializeField] private Transform _turret;
    [SerializeField] private Transform _gun;
    [SerializeField] private Transform _shootPoint;
    [SerializeField] private Collider _gunCollider;
    [SerializeField] private Pool.eTypePool ObjThrow = Pool.eTypePool.Bullet;
    [SerializeField] private Audio.Action currentAudio;
    private string _currentAudioStr;

    public int countShoots = 1;

    public bool isPlayerWeapon;

    public float Delay { get { return delayShooting; } }
    /// <summary>
    /// Counts frames from Update, and FindTarget only works when this count is a multiple of 8.
    /// </summary>
    public int ticks;

    public delegate void Shooting(bool value);
    public event Shooting IsShoot;
    public bool IsShooting { get { return _shooting; } }
    private bool _shooting;
    
    private Quaternion _needTurretRotation;
    private Quaternion _needGunRotation;
    
    private Vector3 _needDirection;
    /// <summary>
    /// Points from the target to the weapon, which is the same reversed direction the gun's
    /// LookRotation uses, so CheckForTargets can compare it directly with the gun's forward axis.
    /// </summary>
    private Vector3 Direction
    {
        get{ return _currentTarget != null ? transform.position - _currentTarget.position : transform.forward; }  
    }

    [HideInInspector] private Quaternion _initRotationTurret;
    [HideInInspector] private Quaternion _initLocalTurret;
    private Transform _currentTarget;
    private Transform _prevTarget;

    private Vector3 _initLocalEulerTurret;
    public Vector3 initTurretDirection;
    
    Animator shotAnim;
    /// <summary>
    /// Scores each valid candidate by squared distance plus 1000 when its tag is not
    /// highPriorityTag. For example, a priority target at 400 (20 units) beats another at 100 (10
    /// units), which scores 1100. Candidates closer than about 0.22 units, outside the turret arc
    /// or inactive are skipped, and null is returned when none remain.
    /// </summary>
    private Transform Target
    {
        get
        {
            if (disableTargets)
                return null;
            float minDist = 0;
            Transform t = null;
            Vector3 obj = _turret.transform.position;
            for (int j = 0; j < targetsOnRange.Count; j++)
            {
                var item = targetsOnRange[j];
                var dist = item.position;
                if (item == null || (obj - dist).sqrMagnitude <= 0.05f || !CanRotateTurret(dist - obj) || !item.gameObject.activeInHierarchy)
                    continue;

                if (minDist == 0)
                    minDist = (obj - dist).sqrMagnitude;
                var bonus = highPriorityTag == item.tag ? 0 : 1000;
                // The first accepted candidate becomes the best so far, with its bonus included.
                if (t == null)
                {
                    t = item;
                    minDist = (obj - dist).sqrMagnitude + bonus;
                }
                var curDist = (obj - dist).sqrMagnitude + bonus;
                if (curDist < minDist)
                {
                    minDist = curDist;
                    t = item;
                }
            }
            return t;
        }
    }

    public Transform CurrentTarget { get { return _currentTarget; } }
    /// <summary>
    /// ToArray returns a new array, so callers cannot change the internal list.
    /// </summary>
    public Transform[] TargetsOnRange { get { return targetsOnRange.ToArray(); } }
    public float Scatter { get { return scatter; } }

    public Quaternion InitLocalTurret
    {
        get { return _initLocalTurret; }
        // The cached Euler angles give MoveTurret its rest yaw for clamping.
        set { _initLocalTurret = value; _initLocalEulerTurret = _initLocalTurret.eulerAngles; }
    }

    public Quaternion InitRotationTurret
    {
        get { return _initRotationTurret; }
        set { _initRotationTurret = value; }
    }

    public string highPriorityTag;
    private string _strObj;
    public float randomShoot;
    float timersound = 0;


    private void Awake()
    {
        InitRotationTurret = _turret.transform.rotation;
        InitLocalTurret = _turret.transform.localRotation;
        var turretLocator = !_turret.parent ? _turret : _turret.parent;
        // Turrets aim with their backward axis, so -forward in parent space is the rest aiming
        // direction that CanRotateTurret(Vector3) measures against.
        initTurretDirection = turretLocator.InverseTransformDirection(-_turret.transform.forward);

        shotAnim = GetComponent<Animator>();

        // The pool key string is built once here instead of on every shot.
        _strObj = ObjThrow.ToString();

        if (currentAudio != Audio.Action.None)
            _currentAudioStr = currentAudio.StringValue();
    }

    private void OnEnable()
    {
        // A shooting loop is started on every enable.
        StartCoroutine(CheckShooting());
    }

    // Update is called once per frame
    private void Update()
    {
        ticks++;
        // Target selection comes before the turret and gun move, so both rotate toward this
        // frame's target.
        FindTarget();
        MoveTurret();
        MoveGun();
        timersound += Time.deltaTime;
        cooldownShooting -= Time.deltaTime;

        // _currentTarget only changes inside FindTarget, so this holds the value from before the
        // next selection.
        _prevTarget = _currentTarget;
    }

    private IEnumerator CheckShooting()
    {
        while (true)
        {
            yield return new WaitForSeconds(delayShooting);
            CheckForTargets();
        }
    }

    private void FindTarget()
    {
        // Selection runs on ticks 8, 16, 24 and so on, which spreads the search over frames.
        if (ticks % 8 != 0)
            return;
        UpdatePossibleTargets();
        _currentTarget = Target;
        if (_currentTarget != _prevTarget && changedTarget != null)
            changedTarget(_currentTarget);
    }

    private void UpdatePossibleTargets()
    {
        targetsOnRange.Clear();
        var pos = transform.position;
        foreach (var item in targets)
        {
            // Range is checked only along x: a target 50 units away along z but at the same x
            // still counts.
            if (Mathf.Abs(pos.x - item.position.x) < distance)
                targetsOnRange.Add(item);
        }
    }

    private void CheckForTargets()
    {
        // The dot product of unit vectors must exceed 0.9, which allows the gun to be about 25.8°
        // off the target before it shoots.
        _shooting = canShoot && _currentTarget != null && (Vector3.Dot(_gun.transform.forward, Direction.normalized) > 0.9) ? true : false;

        if (_shooting)
            Shot();
    }

    private void MoveTurret()
    {
        _needTurretRotation = CalculateTurretRotation(_currentTarget);
        Quaternion needTurretRotation = _needTurretRotation;

        // The turret turns at most 400° per second toward the wanted rotation before the arc clamp
        // is applied.
        _turret.transform.rotation = Quaternion.RotateTowards(_turret.rotation, needTurretRotation, 400 * Time.deltaTime);

        var localAngle = _turret.localEulerAngles;
        // The local yaw offset from rest is clamped to ±angleForTurret/2; for example 180 allows
        // ±90°. Pitch and roll are then dropped, so the turret only yaws.
        localAngle.y = _initLocalEulerTurret.y + Helpers.ClampAngle(localAngle.y - _initLocalEulerTurret.y, -angleForTurret / 2, angleForTurret / 2);
        Quaternion ret = Quaternion.Euler(0, localAngle.y, 0);
        _turret.localRotation = ret;
    }

    private void MoveGun()
    {
        Quaternion lastRotGun = _gun.localRotation;

        _needGunRotation = CalculateGunRotation(_currentTarget);
        // The gun turns at most 150° per second. DeltaAngle maps the 0–360 pitch to −180..180
        // before clamping, so 350 becomes −10.
        _gun.transform.rotation = Quaternion.RotateTowards(_gun.rotation, _needGunRotation, 150 * Time.deltaTime);
        var maxGunRotation = Mathf.Clamp(Mathf.DeltaAngle(0, _gun.localRotation.eulerAngles.x), minAngleGun, maxAngleGun);
        _gun.transform.localEulerAngles = new Vector3(maxGunRotation, 0, 0);
    }

    private void Shot()
    {
        for(int i = 0; i < countShoots; i++)
        {
            GameObject temp = Pool.Element(_shootPoint.position, _strObj);
            // Sounds play only during the Game state and at most once per TimeSound seconds, so
            // several projectiles in one Shot play one sound.
            if (MANGameManager.CurrentState == MANGameManager.eStates.Game && timersound >= TimeSound)
            {
                timersound = 0;
                MusicManager.SetShotGun(_currentAudioStr, _shootPoint.transform.position, ProgressCokies.progressGame.soundVolume);
            }
            // The projectile's right axis is set to -gun forward, which points toward the target.
            temp.transform.right = -_gun.forward;
            // One random value is used on all three axes; for example, scatter 12 tilts each axis
            // by the same amount between −12° and 12°.
            var scattering = Vector3.one * Random.Range(-scatter, scatter);
            temp.transform.rotation *= Quaternion.Euler(scattering);
            var bullet = temp.GetComponent<IDamageDealer>();
            bullet.Damage = damage;
            // Speed gets a random value within ±randomShoot/2, which is 0 when randomShoot is 0.
            bullet.Speed = Random.Range(-randomShoot / 2, randomShoot / 2);
            // Player projectiles ignore the Player and Support tags, while enemy ones ignore
            // Enemy.
            if (isPlayerWeapon)
            {
                bullet.IgnoreTag.Add("Support");
                bullet.IgnoreTag.Add("Player");
            }else
               bullet.IgnoreTag.Add("Enemy");
            bullet.Layer = !isPlayerWeapon ? "Bullet_Enemy" : "Bullet_Player";
            bullet.OwnerWeapon = this;
            temp.SetActive(true);
            cooldownShooting = delayShooting;
            bullet.Init();
        }
        // One sleeve is ejected per Shot call, however many projectiles countShoots produced.
        GameObject sleeveTemp = Pool.Element(_gun.transform.position, "Sleeve");

        Rigidbody sleeveBody = sleeveTemp.GetComponent<Rigidbody>();
        // The velocity is zeroed so a reused pooled sleeve starts from rest.
        sleeveBody.velocity = Vector3.zero;
        
        // The integer overload of Random.Range(-3, 3) returns −3 to 2, so the sideways push is
        // uneven.
        Vector3 sleeveDirect = _gun.transform.forward * 5 + _gun.transform.up * Random.value * 2 + _gun.transform.right * Random.Range(-3, 3);
        
        // The impulse is applied at the world origin, not at the sleeve, so it also adds spin that
        // depends on where the sleeve is.
        sleeveBody.AddForceAtPosition(sleeveDirect, Vector3.zero, ForceMode.Impulse);

        if(activateShotGraph!=null)
        activateShotGraph.SetActive(true);

        if(shotAnim !=null){
            shotAnim.SetTrigger("Shot");
            var clipInfo = shotAnim.GetCurrentAnimatorStateInfo(0);
            // The animation is sped up so the clip fits one shot interval; for example, a 0.3 s
            // clip with a 0.1 s delay plays at speed 3.
            if(clipInfo.length > delayShooting)
                shotAnim.speed = shotAnim.GetCurrentAnimatorStateInfo(0).length / delayShooting; 
        }
    }

    /// <summary>
    /// Looks away from the target, matching Direction. With no target it returns the turret's
    /// recorded rest forward.
    /// </summary>
    private Quaternion CalculateTurretRotation(Transform t)
    {
        var initDir = InitRotationTurret * new Vector3(0, 0, 1);
        Vector3 dir = t != null ? transform.position - t.position : initDir;

        var direction = Quaternion.LookRotation(dir, new Vector3(0, 1, 0));

        return direction;
    }

    private Quaternion CalculateGunRotation(Transform t)
    {
        Vector3 dir = t != null ? transform.position - t.position : transform.forward;

        return Quaternion.LookRotation(dir, Vector3.up);
    }

    /// <summary>
    /// Returns whether a world yaw lies within half the arc of the rest yaw. If it does not,
    /// currentDelta receives the clamped offset plus the rest yaw.
    /// </summary>
    private bool CanRotateTurret(float angle, out float currentDelta)
    {
        float deltaAngle = Mathf.DeltaAngle(angle, (InitRotationTurret).eulerAngles.y);

        bool canRotateTurret = Mathf.Abs(deltaAngle) < angleForTurret / 2;
        currentDelta = !canRotateTurret ? Mathf.Clamp(deltaAngle, -angleForTurret / 2, angleForTurret / 2) + InitRotationTurret.eulerAngles.y : angle;

        return canRotateTurret;
    }

    private bool CanRotateTurret(float angle)
    {
        var cur = transform.rotation;
        // The transform's yaw is set for a moment to read the resulting local yaw, then the
        // original rotation is restored.
        transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, angle, transform.eulerAngles.z);
        bool a = Mathf.Abs(Mathf.DeltaAngle(transform.localEulerAngles.y, InitLocalTurret.eulerAngles.y)) < angleForTurret / 2;
        transform.rotation = cur;

        return a;
    }

    /// <summary>
    /// Flattens the direction to the horizontal plane in the turret parent's space and accepts it
    /// when it lies within half the arc of the rest direction. For example, an arc of 180 accepts
    /// directions less than 90° from rest.
    /// </summary>
    private bool CanRotateTurret(Vector3 dir)
    {
        dir.y = 0;
        var localDir = _turret.parent ? _turret.parent.InverseTransformDirection(dir) : dir;
        localDir.y = 0;
        localDir.Normalize();

        float delta = Vector3.Angle(localDir, initTurretDirection);
        bool can = (delta < angleForTurret / 2);

        return can;
    }

    /// <summary>
    /// Reports whether the pitch of localDir lies strictly between minAngleGun and maxAngleGun.
    /// Otherwise delta receives the pitch clamped to those limits.
    /// </summary>
    private bool CanRotateGun(Vector3 localDir, out float delta)
    {
        Quaternion lookRot = Quaternion.LookRotation(localDir);
        float newDelta = lookRot.eulerAngles.x;
        float deltaAngle = Mathf.DeltaAngle(0, newDelta);

        bool canRotateGun = (deltaAngle > minAngleGun && deltaAngle < maxAngleGun);
        delta = (canRotateGun) ? newDelta : Mathf.Clamp(deltaAngle, minAngleGun, maxAngleGun);
        lookRot = Quaternion.Euler(delta, lookRot.eulerAngles.y, lookRot.eulerAngles.z);

        return canRotateGun;
    }

    private void OnDrawGizmosSelected()
    {
        if (_turret == null || _gun == null)
            return;
        Gizmos.color = Color.yellow;

        // In play mode the recorded rest yaw is used because the turret is moving; in the editor
        // its current yaw is used.
        float currTurretRotY = (!Application.isPlaying) ? _turret.rotation.eulerAngles.y : InitRotationTurret.eulerAngles.y;
        Vector3 dir = Quaternion.Euler(_turret.rotation.eulerAngles.x, currTurretRotY, _turret.rotation.eulerAngles.z) * Vector3.forward;
        // The two yellow lines, each distance long, mark the edges of the turret arc around the
        // rest direction.
        Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(0, -angleForTurret / 2, 0) * -dir * distance);
        Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(0, angleForTurret / 2, 0) * -dir * distance);
        Gizmos.color = Color.green;
        // The green lines mark the gun's pitch limits.
        Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(0, transform.eulerAngles.y + 90, maxAngleGun) * Vector3.right * distance);
        Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(0, transform.eulerAngles.y + 90, minAngleGun) * Vector3.right * distance);
    }



    /// <summary>
    /// This optional object is activated on every shot when it is assigned.
    /// </summary>
    [SerializeField] private GameObject activateShotGraph;
}
