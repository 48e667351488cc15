/*
 * Fires the named Animator trigger when anything tagged Player, on itself or a parent, enters the
 * box.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode]
public class ELLETECAnimationActivator : MonoBehaviour {

	public Animator targetAnimator;
	public string trigger=string.Empty;


	/// <summary>
	/// Also runs in the editor; it turns a default 1×1×1 box into a 1×15×20 trigger.
	/// </summary>
	private void Start(){
		BoxCollider collider= GetComponent<BoxCollider>();
		collider.isTrigger= true;
		if(collider.size==Vector3.one){
			collider.size= new Vector3(1f,15f,20f);
		}
	}

	void OnTriggerEnter(Collider other){
		if(Helpers.HasParentTag("Player", other.transform)){
			targetAnimator.SetTrigger(trigger);
		}
	}

}
