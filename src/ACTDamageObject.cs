/*
 * Destructible object. SetDamage lowers Health, clamped at zero. The first time Health reaches
 * zero, a coroutine waits _timeDeath seconds, deactivates the object, calls Generate and clears
 * _isDead; until then _isDead stops later hits from starting a second coroutine.
 */
using System.Collections;
using UnityEngine;

public class ACTDamageObject : CONActor, IDamageItem
{
	public override void Awake()
	{
		base.Awake();
		foreach (var item in deathGenerators)
		{
			item.OnDissables = false;
		}
	}
	#region IDamageItem implementation

	public void SetDamage(float damage, ACTDamageObject.eTypeDamage type)
	{
		Health = Mathf.Clamp(Health - damage, 0f, float.PositiveInfinity);
		if (!_isDead && Health <= 0f)
		{
			_isDead = true;
			StartCoroutine(SetDead());
		}
	}

	IEnumerator SetDead()
	{
		yield return new WaitForSeconds (_timeDeath);
		gameObject.SetActive (false);
		Generate ();
		_isDead = false;
	}

	/// <summary>
	/// The impulse vector is ignored; the hit counts as Ram damage.
	/// </summary>
	public void SetImpulseDamage(float damage, Vector3 impulse)
	{
		SetDamage(damage, eTypeDamage.Ram);
	}

	#endregion

	public float Health
	{
		get
		{
			return _health;
		}
		set
		{
			_health = value;
		}
	}

	[SerializeField]
	private float _health;
	[SerializeField]
	private float _timeDeath;

	public enum eTypeDamage
	{
		None,
		Rocket,
		Explosion,
		Bullet,
		Ram,
		DestroyByHimself
	}
	bool _isDead;
}
