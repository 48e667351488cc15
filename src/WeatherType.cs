/*
 * Eight weather kinds, numbered 0 (Snow) to 7 (Fog) in the order they are declared.
 */
using UnityEngine;

public enum WeatherType{
	Snow,
	SnowStorm,
	Sand,
	SandStorm,
	Leaves,
	Rain,
	Ember,
	Fog,
}
