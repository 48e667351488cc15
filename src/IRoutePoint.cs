/*
 * Contract for a route point whose Vector3 position and direction can both be read and set.
 */
using UnityEngine;

public interface IRoutePoint {
	Vector3 position {get; set;}
	Vector3 direction {get; set;}
}
