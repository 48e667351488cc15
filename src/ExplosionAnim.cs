/*
 * Animates an explosion shader: OnEnable resets the timer and randomizes _StartOffset, and Update
 * advances _Period and _RampOffset, deactivating the object once the timer passes lifeTime.
 */
using UnityEngine;

public class ExplosionAnim : MonoBehaviour {
	[SerializeField]
	MeshRenderer mesh;

	float currentTime;
	float lifeTime = 5f;

	void Awake () {
		if (mesh == null)
			mesh = GetComponent<MeshRenderer> ();
	}
	
	void OnEnable () {
		currentTime = 0;
		mesh.material.SetFloat ("_Amount", 2f);
		mesh.material.SetFloat ("_StartOffset", UnityEngine.Random.value * 10f);
	}
	
	// Update is called once per frame
	void Update () {
		// At nine times real time, lifeTime 5 lasts about 0.56 seconds.
		currentTime += Time.deltaTime * 9f;
		mesh.material.SetFloat ("_Period", currentTime);
		// A sine over the lifetime: with lifeTime 5, currentTime 1.25 gives 0, 2.5 gives -0.5 and
		// 5 gives 0.5.
		mesh.material.SetFloat ("_RampOffset", -Mathf.Sin ((currentTime - lifeTime/4f) / (lifeTime / 2f) * Mathf.PI)/2);

		if (currentTime > lifeTime) {
			gameObject.SetActive (false);
		}
	}
}
