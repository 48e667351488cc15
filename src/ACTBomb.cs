/*
 * Thrown explosive for an object pool. Init pushes it along its local right axis. On touching any
 * non-trigger collider it damages and pushes everything within _splashDistance, then deactivates
 * and calls Generate; if nothing is hit it deactivates after two seconds. OnEnable and OnDisable
 * reset the timer, velocity and ignore list, so a reused instance starts from zero.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ACTBomb : CONActor, IDamageDealer, IInit
{
	#region IDamageDealer implementation

	public float Damage {
		get;
		set;
	}

	#endregion

	#region IDamageDealer implementation

	private List<string> ignoreTags = new List<string> ();
	public List<string> IgnoreTag {
		get {
			return ignoreTags;
		}
		set {
			ignoreTags = value;
		}
	}

	#endregion
	#region IDamageDealer implementation


	public float Speed {
		get;
		set;
	}


	#endregion
	#region IDamageDealer implementation


	public ACTWeapon OwnerWeapon {
		get;
		set;
	}

	public string Layer {
		get {
			return LayerMask.LayerToName (gameObject.layer);
		}
		set {
			gameObject.layer = LayerMask.NameToLayer (value);
		}
	}

	#endregion

	#region IInit implementation

	public void Initialize ()
	{
		
	}

	#endregion
	[SerializeField]
	Rigidbody _mainRigid;
	[SerializeField]
	float _time;
	void OnEnable(){
		_time = 0;

	}
	public void Init ()
	{
		// Impulse mode changes velocity at once by _throwPower divided by the body's mass.
		_mainRigid.AddForce (transform.right*_throwPower,ForceMode.Impulse);
	}
	void OnDisable(){
		_mainRigid.velocity = Vector3.zero;
		// Clears the list object currently held, which after an IgnoreTag assignment is the
		// caller's own list.
		IgnoreTag.Clear ();
	}
	void Update(){
		_time += Time.deltaTime;
		if (_time>2) {
			gameObject.SetActive (false);
		}
	}
	[SerializeField]
	float _splashDistance = 4;
	[SerializeField]
	float _splashPower = 220;
	[SerializeField]
	float _throwPower = 200;
	[SerializeField]
	float _rangeExp = 1;
	void SetImpulseDamage ()
	{
		
		float _splashRange = _splashDistance;
		Collider[] cols = Physics.OverlapSphere (transform.position, _splashRange);
		var rigids = new List<Rigidbody> ();
		List<IDamageItem> damageItems = new List<IDamageItem> ();
		for (int i = 0; i < cols.Length; i++) {
			Rigidbody rigid = cols [i].attachedRigidbody;
			bool correctActor = true;
			// Ignored tags only block damage; bodies under an ignored tag are still pushed below.
			for (int j = 0; j < ignoreTags.Count; j++) {
				if (Helpers.HasParentTag (ignoreTags[j], cols[i].transform)) {
					correctActor = false;
					break;
				}
			}

			if (correctActor) {
				IDamageItem damageItem = cols [i].gameObject.GetComponentInParent<IDamageItem> ();
				// A target with several colliders is damaged only once per blast.
				if (damageItem != null && damageItems.IndexOf (damageItem) == -1) {
					damageItems.Add (damageItem);
					damageItem.SetDamage (Damage, ACTDamageObject.eTypeDamage.Bullet);
				}
			}

			if (rigid == null || rigids.IndexOf (rigid) != -1) {
				continue;
			}

			rigids.Add (rigid);

			if (rigid != null) {
				// Force falls off with distance and is zero at _splashDistance; the upward
				// modifier of 1 also lifts bodies.
				rigid.AddExplosionForce (_splashPower, transform.position, _splashDistance, 1, ForceMode.Impulse);
			}
		}
		MANBaseManager.Instance.ExplosionPerfomed (transform.position, _splashPower, _splashDistance, Damage);

	}

	void OnTriggerEnter (Collider col)
	{
		
		if (col.isTrigger) {
			return;
		}
		SetImpulseDamage ();
		gameObject.SetActive (false);
		Generate ();
	}
}
