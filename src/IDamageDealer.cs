/*
 * Contract for an object that deals damage: damage, speed, tags to ignore, a layer name, the
 * owning ACTWeapon, and an Init call.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IDamageDealer
{
	float Damage {get; set;}
	float Speed {get; set;}
	List<string> IgnoreTag {get; set;}
	string Layer {get; set;}
	ACTWeapon OwnerWeapon {get; set;}
	void Init();
}
