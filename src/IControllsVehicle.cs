/*
 * Contract for an object that steers a CONVehicleController, with a heading, a speed cap, an
 * offset for following the player's direction and a write-only enable switch.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IControllsVehicle 
{
	List<IControllsVehicle> Vehicles {get; set;}
	float Direction { get; set; }
	float MaxSpeed { get; set; }
	bool GoToPlayerDirection { get; set; }
	float OffsetPlayerDirection { get; set; }
	CONVehicleController Vehicle {get;}
	bool Enable {set;}
}
