/*
 * Calls Play(0) on the attached Animator each time the accumulated frame time exceeds two seconds,
 * then resets the counter to zero.
 */
using UnityEngine;

public class dfklgjdf : MonoBehaviour 
{
	public float time = 0f;
	
	void Update () {
		time += Time.deltaTime;
		if(time > 2)
		{
			GetComponent<Animator>().Play(0);
			time = 0f;
		}
	}
}
