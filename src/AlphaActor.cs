/*
 * Fades the target Image from startColor to finishColor over inTime after startDelay, holds it for
 * stayTime, fades back over outTime and then invokes callback. A negative outTime keeps the finish
 * colour and invokes callback straight after the hold.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class AlphaActor : MonoBehaviour
{
	public Image target;
	public Color startColor = new Color(1,1,1,0);
	public Color finishColor = Color.white;
	public float inTime = 1;
	public float stayTime = 1;
	public float outTime = 1;
	public float startDelay;
	public UnityEvent callback;
	public bool startAutomaticaly = true;

	void Start(){
		if(startAutomaticaly) Run();
	}

	public void Run(){
		// WaitForSeconds and deltaTime follow timeScale, so a paused game would freeze the fade.
		Time.timeScale = 1;
		StartCoroutine(RunAnim());
	}

	IEnumerator RunAnim(){
		yield return new WaitForSeconds(startDelay);
		float localTime = 0;
		while(localTime < inTime){
			localTime += Time.deltaTime;
			target.color = Color.Lerp(startColor, finishColor, localTime/inTime);
			yield return null;
		}
		yield return new WaitForSeconds(stayTime);
		if(outTime < 0){
			callback.Invoke();
			yield break;
		}
		localTime = 0;
		while(localTime < outTime){
			localTime += Time.deltaTime;
			target.color = Color.Lerp(finishColor, startColor, localTime/outTime);
			yield return null;
		}
		localTime = 0;
		callback.Invoke();
	}
}
