/*
 * Component exposing an inspector-serialized list of GameObjects, nothing else.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MapPointsLocation : MonoBehaviour {

	public List<GameObject> LocationPoints = new List<GameObject>();

}
