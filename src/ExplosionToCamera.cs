/*
 * Moves the ExplosionCenter's blast point a quarter of its radius behind the object, away from the
 * main camera, every frame; with radius 8 the point sits 2 units farther from the camera. Setting
 * useCustomTransform stops ExplosionCenter from overwriting it.
 */
using UnityEngine;

[RequireComponent(typeof(ExplosionCenter))]
public class ExplosionToCamera : MonoBehaviour {
	ExplosionCenter expCenter;
	Camera cam;

	public void Start(){
		expCenter = GetComponent<ExplosionCenter> ();
		expCenter.useCustomTransform = true;


		cam = Camera.main;
		SetToCameraTransformation ();
	}
	
	
	public void Update () {
		SetToCameraTransformation ();
	}

	void SetToCameraTransformation(){
		Vector3 dir = (cam.transform.position - transform.position).normalized;
		expCenter.transformation = transform.position - dir * expCenter.radius / 4f;	
	}

	void OnDrawGizmos()
	{
		if (!Application.isPlaying)
			return;
		Gizmos.DrawWireSphere (expCenter.transformation, expCenter.radius);
	}
}
