/*
 * Holds serializable per-level data for an object: a list of entries, each with a level number,
 * two positions and a GameObject list, plus an lType value and a showLevel index.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class ObjectInXmlActive : MonoBehaviour {

	public lType slkdfaskjfdg;
	[System.Serializable]
	public class LevelsActiveObject {
		public int level;
		public Vector3 startPos;
		public Vector3 stolenPos;
		public List<GameObject> listObj = new List<GameObject>();

	}
	public enum lType {NoEnemies, Cup1, Cup2, Cup3,}
	[HideInInspector]
	public int showLevel = -1;
	public List<LevelsActiveObject> listObj = new List<LevelsActiveObject>();

}
