/*
 * Applies a one-off explosion. On enable it waits until the end of the frame, then finds colliders
 * on the Obs, Player, Enemy and Support layers within radius of transformation, deals
 * distance-scaled damage through IDamageItem and pushes rigidbodies outward. Update counts the
 * lifetime, starts hiding the children one by one at its midpoint and deactivates the object at
 * its end. OnDisable stops the coroutines and restores every child's pose and visibility for the
 * next use. transformation follows the object unless useCustomTransform lets another component set
 * it.
 */
using UnityEngine;
using System.Collections;

public class ExplosionCenter : MonoBehaviour, IInit {
	public float radius;
	public float power;
	public float damage;
	public float lifeTime;
	public bool expReinited;
	public bool generShake;
	public bool useCustomTransform;
	public Vector3 transformation;

	float currentTime;
	[SerializeField]
	float RangeExp = 1f;

	Vector3[] positions;
	Quaternion[] rotations;
	
	void Awake()
	{
		// Snapshot of the children's local pose, taken once; the arrays are indexed by child
		// order, so children must not be added, removed or reordered later.
		positions = new Vector3[transform.childCount];
		rotations = new Quaternion[transform.childCount];
		for (int i = 0; i < positions.Length; i++) 
		{
			positions[i] = transform.GetChild(i).localPosition;
			rotations[i] = transform.GetChild(i).localRotation;
		}
	}

	#region IInit implementation

	public void Initialize ()
	{
		
	}

	#endregion

	void MakeExplosion () {
		// Cleared first, even on the early return below, so a reused object fades its children
		// again in the new cycle.
		began = false;
		if (power == 0 && damage == 0)
			return;
		Vector3 explosionPos = transformation;
		
		Collider[] colliders = Physics.OverlapSphere (transformation, radius, LayerMask.GetMask ("Obs", "Player", "Enemy", "Support"));

		System.Collections.Generic.List<IDamageItem> list = new System.Collections.Generic.List<IDamageItem>();

		if(generShake && MANBaseManager.Instance != null)MANBaseManager.Instance.ExplosionPerfomed (explosionPos, power, radius, damage);

		if (colliders == null)
			return;
		System.Collections.Generic.List<Rigidbody> uniqueItems = new System.Collections.Generic.List<Rigidbody>();
		for (int i = 0; i < colliders.Length; i++) {
			Rigidbody closestRigidbody = colliders [i].attachedRigidbody;

			//	Не эффективно получать одинаковые rb
			if (closestRigidbody != null && uniqueItems.IndexOf (closestRigidbody) != -1)
				continue;

			uniqueItems.Add (closestRigidbody);

			float distance = Vector3.Distance (explosionPos, colliders [i].transform.position);
			// morph falls from 1 at the centre to 0 at radius and beyond; with radius 10, RangeExp
			// 1 and distance 5 it is 0.5, so damage 100 deals 50.
			float morph = 1 - Mathf.Pow (Mathf.Clamp01 (distance / radius), RangeExp);	//	[ 1, 0]


			//	Урон
			if (damage > 0) {

				IDamageItem item;
				if (closestRigidbody == null) {
					item = colliders [i].GetComponentInParent<IDamageItem> ();
				} else {
					item = closestRigidbody.GetComponent<IDamageItem> ();
				}
				// An IDamageItem reached through several colliders is damaged only once per
				// explosion.
				if (item != null && list.IndexOf (item) == -1) {
					list.Add (item);
					item.SetDamage (morph * damage, ACTDamageObject.eTypeDamage.Explosion);
				}
			}

			//	Толчек на физ объект
			if (closestRigidbody != null) {
				Vector3 dir = (closestRigidbody.transform.position - transformation).normalized;

				Debug.DrawLine (transformation, closestRigidbody.transform.position, Color.white, 5);

				// normalized gives a zero vector when the body sits exactly at transformation;
				// this falls back to a fixed direction so the impulse still applies.
				if (dir.magnitude < 0.1f) {
					dir = Vector3.right;
				}

				closestRigidbody.AddForce (dir * power * morph, ForceMode.Impulse);

				if (useCustomTransform) {
					closestRigidbody.AddTorque (UnityEngine.Random.rotation * Vector3.forward * 100, ForceMode.Impulse);
				}
			}
		}
	}

	void OnEnable()
	{
		if(!useCustomTransform)
			transformation = transform.position;
		expReinited = true;
		StartCoroutine (StartExplosion ());
	}

	IEnumerator StartExplosion()
	{
		currentTime = 0f;
		yield return new WaitForEndOfFrame (); //для того, чтоб ядро обновилось до взрыва
		MakeExplosion ();
	}
	
	bool began;
	void Update () {
		if(!useCustomTransform)
			transformation = transform.position;
		currentTime += Time.deltaTime;
		if (currentTime > lifeTime / 2 && !began) {
			began = true;
			StartCoroutine (FadeInOrder ());
		}
		if (currentTime > lifeTime) {
			gameObject.SetActive (false);
		}
	}

	IEnumerator FadeInOrder()
	{
		
		// Spreads the hiding over the second half of the lifetime: lifeTime 4 with 4 children
		// hides one child every 0.5 seconds. With no children the step is infinite and nothing is
		// hidden.
		float hideOne = lifeTime / 2/ transform.childCount;
		float timer = 0f;
		int chargeTime = 0;
		while (currentTime < lifeTime) {

			timer+=Time.deltaTime;


			if(hideOne < timer)
			{
				int count = (int)(timer/hideOne);
				for (int j = 0; j < count; j++) 
				{
					// Alternates between the two ends: with 4 children and one hide per step, the
					// order is child 0, 3, 1, 2.
					if(chargeTime % 2 == 0)
						transform.GetChild(j + chargeTime / 2).gameObject.SetActive(false);
						else
							transform.GetChild(Mathf.Clamp(transform.childCount - j - chargeTime/2 - 1, 0, transform.childCount -1)).gameObject.SetActive(false);
						chargeTime++;
				}
				timer = 0;
			}
			yield return new WaitForEndOfFrame();
		}
	}
	
	void OnDisable() {
		StopAllCoroutines();

		for (int i = 0; i < positions.Length; i++) 
		{
			transform.GetChild(i).localPosition = positions[i];
			transform.GetChild(i).localRotation = rotations[i];
			transform.GetChild(i).gameObject.SetActive(true);
		}
	}


	void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (transform.position, radius);
	}
}
