/*
 * Stress-tests explosions: it shows the FPS meter, then every 0.03 seconds activates the first
 * inactive child and places it at a random offset in front of the main camera.
 */
using UnityEngine;
using System.Collections;
using Lorvizo.DebugModule;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class TestExplosions : MonoBehaviour {
		
	void Start () 
	{
		FPSMetter.instance.Show();
		StartCoroutine(testing());
	}
	IEnumerator testing()
	{
		while(true)
		{
		GameObject go = FreeExp;
		if(go == null) { yield return new WaitForSeconds(0.03f); continue; }
		go.SetActive(true);
		// With integer Random.Range, x and y fall in -3 to 2 and z in 2 to 5.
		go.transform.position = Camera.main.transform.position + new Vector3(Random.Range(-3, 3), Random.Range(-3, 3), Random.Range(2, 6));
		yield return new WaitForSeconds(0.03f);
		}
		}
	GameObject FreeExp
	{
		get
		{
			for(int i = 0; i< transform.childCount; i++)
		if(!transform.GetChild(i).gameObject.activeSelf)
			return transform.GetChild(i).gameObject;
		
			return null;
		}
	}
}
