/*
 * Grenade that explodes on any trigger contact, trigger colliders included. Every collider within
 * splashDistance has its IDamageItem damaged once as Explosion unless Helpers.HasParentTag matches
 * doNotTouch. Each distinct Rigidbody gets one explosion impulse, and then the grenade
 * deactivates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ACTGranade : MonoBehaviour
{
	public float damage;

	public float splashDistance;

	public string doNotTouch;
	[SerializeField]
	float _splashPower = 220;

	private void OnTriggerEnter(Collider col)
	{
		SetImpulseDamage();
		gameObject.SetActive(false);
	}

	private void SetImpulseDamage()
	{
		float radius = splashDistance;
		Collider[] array = Physics.OverlapSphere(transform.position, radius);
		List<Rigidbody> list = new List<Rigidbody>();
		List<IDamageItem> list2 = new List<IDamageItem>();
		for (int i = 0; i < array.Length; i++)
		{
			Rigidbody attachedRigidbody = array[i].attachedRigidbody;
			if (!Helpers.HasParentTag(doNotTouch, array[i].transform))
			{
				IDamageItem componentInParent = array[i].gameObject.GetComponentInParent<IDamageItem>();
				if (componentInParent != null && list2.IndexOf(componentInParent) == -1)
				{
					list2.Add(componentInParent);
					componentInParent.SetDamage(damage, ACTDamageObject.eTypeDamage.Explosion);
				}
			}
			// Pushing is not filtered by doNotTouch; only damage is.
			if (!(attachedRigidbody == null) && list.IndexOf(attachedRigidbody) == -1)
			{
				list.Add(attachedRigidbody);
				if (attachedRigidbody != null)
				{
					attachedRigidbody.AddExplosionForce(_splashPower, transform.position, splashDistance, 1f, ForceMode.Impulse);
				}
			}
		}
	}
}
