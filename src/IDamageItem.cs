/*
 * Contract for anything with health that takes typed damage, or impulse damage around a center
 * point.
 */
using UnityEngine;

public interface IDamageItem 
{
	float Health {get; set;}
	
	void SetDamage(float damage, ACTDamageObject.eTypeDamage typeDamage);
	void SetImpulseDamage(float damage, Vector3 center);
}
