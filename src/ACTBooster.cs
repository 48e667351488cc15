/*
 * Pickup that, on trigger contact, reports its type and value to MANBaseManager for the touching
 * body's CONDamageActor. It then switches on the matching indicator of an ACTBoosterManager if one
 * is found, and deactivates itself so it is collected once.
 */
using UnityEngine;

public class ACTBooster : CONActor
{
	public ACTBooster.eTypeBooster type;

	public float value = 1f;

	private void OnTriggerEnter(Collider col)
	{
		string layerName = LayerMask.LayerToName(col.gameObject.layer);
		if (type == ACTBooster.eTypeBooster.Health)
		{
			// Health can be taken by the Player and Support layers; every other type only by
			// Player.
			if (!(layerName == "Player") && !(layerName == "Support"))
			{
				return;
			}
			MANBaseManager.Instance.Booster(type, value, (col.attachedRigidbody != null) ? col.attachedRigidbody.GetComponent<CONDamageActor>() : col.transform.GetComponentInParent<CONDamageActor>());
		}
		else
		{
			if (layerName != "Player")
			{
				return;
			}
			MANBaseManager.Instance.Booster(type, value, (col.attachedRigidbody != null) ? col.attachedRigidbody.GetComponent<CONDamageActor>() : col.transform.GetComponentInParent<CONDamageActor>());
		}
		ACTBoosterManager actboosterManager = null;
		if (col.attachedRigidbody == null)
		{
			actboosterManager = col.transform.GetComponentInParent<ACTBoosterManager>();
		}
		else
		{
			actboosterManager = col.attachedRigidbody.GetComponent<ACTBoosterManager>();
		}
		if (actboosterManager != null)
		{
			actboosterManager.SetBooster(type);
		}
		if (base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(false);
		}
	}

	public enum eTypeBooster
	{
		Rockets,
		Health,
		Benzine,
		Rocket = Rockets
	}
}
