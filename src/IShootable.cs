/*
 * Contract for something that fires, with a cooldown value and the ACTWeapon it uses.
 */
using UnityEngine;

public interface IShootable
{
	float Cooldown {get; set;}
	ACTWeapon Weapon{get; set;}
}
