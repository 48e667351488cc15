/*
 * Shows the tutorial tip of its type while the player's car is inside the trigger: entering asks
 * the level manager to show it, leaving to hide it.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ELLETECTutorial : MonoBehaviour {

	public enum eTypeTutorialTip { Acceleration, BrakeSpeed, ChangeWeapon, Rocket }

	public eTypeTutorialTip type;

	private void Start(){
		GetComponent<BoxCollider>().isTrigger = true;
	}

	void OnTriggerEnter(Collider col){
		if(col.GetComponentInParent<CONPlayerControlls>() != null)
			MANBaseManager.Instance.SetTutorial(type, true);
	}

	void OnTriggerExit(Collider col){
		if(col.GetComponentInParent<CONPlayerControlls>() != null)
			MANBaseManager.Instance.SetTutorial(type, false);
	}
}
