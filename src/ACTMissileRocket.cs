/*
 * Homing rocket for an object pool. Each frame it picks a target when it has none, turns toward it
 * at a rate that grows over time, and moves along its local backward axis. On a non-trigger
 * contact it waits to the end of the frame, then damages and pushes everything within
 * _splashDistance, reports the blast to MANBaseManager, deactivates and calls Generate. Homing
 * sets the starting turn rate; OnDisable restores it and clears target, timer and doNotTouch for
 * reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider), typeof(Rigidbody))]
public class ACTMissileRocket : CONActor
{
    public Rigidbody rigid;
    public Transform[] possibleTargets;
    public string lowPriority;
    public Transform target;
    public int needDir;
    public float damage;
    public float speedCorrection = 50;
    public float speed;

    private float homing;

    [SerializeField]
    private float _splashPower = 220;

    [SerializeField]
    private float _splashDistance = 6;

    private float time;

    public List<string> doNotTouch = new List<string>();

    private float startHoming;

    public Transform trailPosition;

    public override void Awake()
    {
        base.Awake();
        // Every instance is inactive right after Awake until something enables it.
        gameObject.SetActive(false);
    }

    private void Start()
    {
        if (this.rigid == null)
        {
            Debug.LogError("Rigid is not assigned on " + gameObject.name);
            this.rigid = base.GetComponent<Rigidbody>();
        }
        this.time = 0f;
    }

    private void Update()
    {
        if (this.target == null || !target.gameObject.activeSelf)
        {
            target = FindClosestTarget(this.possibleTargets, needDir);
            // The two-second lifetime restarts when a target is acquired, and the turn rate
            // returns to its start value.
            if (this.target != null) this.time = 0f;
            homing = startHoming;
        }
        time += Time.deltaTime;
        if (time > 2)
        {
            gameObject.SetActive(false);
        }
        // LookRotation of position minus target points forward away from the target, and motion is
        // along minus forward, so the rocket flies toward it; with no target it keeps its heading.
        Quaternion a = (this.target == null) ? base.transform.rotation : Quaternion.LookRotation(base.transform.position - this.target.position);
        base.transform.rotation = Quaternion.Slerp(base.transform.rotation, a, Time.deltaTime * homing);
        this.rigid.position += -base.transform.forward * speed * Time.deltaTime;
        // Turn rate grows by speedCorrection per second: from 2 with 50, after 0.1 s it is 7, so
        // at a 0.02 s frame Slerp covers 0.14 of the turn; speed grows by 1 per second.
        homing += Time.deltaTime * speedCorrection;
        speed += Time.deltaTime;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.isTrigger)
        {
            return;
        }
        StartCoroutine(SetDamage(col));
    }

    IEnumerator SetDamage(Collider col)
    {
        yield return new WaitForEndOfFrame();
        SetImpulseDamage();
        gameObject.SetActive(false);
        Generate();
    }

    private void SetImpulseDamage()
    {
        float radius = _splashDistance;
        Collider[] array = Physics.OverlapSphere(transform.position, radius);
        List<Rigidbody> list = new List<Rigidbody>();
        List<IDamageItem> list2 = new List<IDamageItem>();
        for (int i = 0; i < array.Length; i++)
        {
            Rigidbody attachedRigidbody = array[i].attachedRigidbody;
            var skip = false;
            for (int j = 0; j < doNotTouch.Count; j++)
            {
                if (Helpers.HasParentTag(doNotTouch[j], array[i].transform))
                {
                    skip = true;
                    break;
                }
            }
            if (!skip)
            {
                IDamageItem componentInParent = array[i].gameObject.GetComponentInParent<IDamageItem>();
                if (componentInParent != null && list2.IndexOf(componentInParent) == -1)
                {
                    list2.Add(componentInParent);
                    componentInParent.SetDamage(this.damage, ACTDamageObject.eTypeDamage.Rocket);
                }
            }
            // Bodies under doNotTouch tags are still pushed; the tags only block damage.
            if (attachedRigidbody == null || list.IndexOf(attachedRigidbody) != -1)
            {
                continue;
            }
            list.Add(attachedRigidbody);
            if (attachedRigidbody != null)
            {
                attachedRigidbody.AddExplosionForce(_splashPower, this.transform.position, this._splashDistance, 1f, ForceMode.Impulse);
            }
        }

        MANBaseManager.Instance.ExplosionPerfomed(transform.position, _splashPower, _splashDistance, damage);
    }

    public Transform FindClosestTarget(Transform[] gos, int dir = 0)
    {
        if (gos == null || gos.Length == 0)
        {
            return null;
        }
        Transform result = null;
        float num = 0f;
        for (int i = 0; i < gos.Length; i++)
        {
            if (!gos[i].gameObject.activeSelf)
            {
                continue;
            }

            // Gated by the needDir field but uses the dir argument: with dir 1 only targets at or
            // right of the rocket's x pass, with -1 at or left of it, and with 0 none are dropped.
            if (needDir != 0)
            {
                Vector3 position = gos[i].transform.position;
                if ((position.x - transform.position.x) * dir < 0f)
                {
                    continue;
                }
            }
            var distance = Vector3.Distance(transform.position, gos[i].position);
            if (distance > 35)
                continue;
            // A lowPriority tag adds 60 to the score, so a tagged target at 10 scores 70 and loses
            // to a normal one at 30; nothing beyond 35 units is chosen.
            var damageProiority = 0;
            if (gos[i].tag == lowPriority)
                damageProiority += 60;
            if (distance + damageProiority < num || result == null)
            {
                num = distance + damageProiority;
                result = gos[i];
            }
        }
        if (result == null && dir != 0)
        {
            // With no match in the wanted direction it retries with dir 0, which drops the side
            // filter and cannot recurse again.
            return FindClosestTarget(gos);
        }
        return result;
    }

    public float Homing
    {
        get
        {
            return startHoming;
        }
        set
        {
            startHoming = value;
            homing = value;
        }
    }

    void OnEnable()
    {
        // Attaches a RocketSmoke pool element to trailPosition; if the pool returns nothing, or
        // the element has no ACTTrailFolower, the rocket flies without a trail.
        var go = Pool.Element(trailPosition.position, "RocketSmoke");
        if (go == null)
            return;
        var trailRocket = go.GetComponent<ACTTrailFolower>();
        if (trailRocket == null)
            return;
        trailRocket.Target = trailPosition;
    }

    void OnDisable()
    {
        time = 0;
        target = null;
        homing = startHoming;
        doNotTouch.Clear();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, _splashDistance);
    }
}
