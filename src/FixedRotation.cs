/*
 * Locks the object's world rotation to its value at Start, undoing any change every frame.
 */
using UnityEngine;
public class FixedRotation : MonoBehaviour {
	Quaternion rotation;
	// Use this for initialization
	void Start () {
		rotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
		transform.rotation = rotation;
	}
}
