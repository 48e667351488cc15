/*
 * Starts the named dialogue when something tagged Player, on itself or a parent, enters.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode]
public class ELLETECDialogue : MonoBehaviour {

	public string dialogueName;

	private void Start(){
		BoxCollider col=GetComponent<BoxCollider>();
		col.isTrigger= true;
		if(col.size==Vector3.one){
			col.size= new Vector3(1f,15f,20f);
		}
	}

	void OnTriggerEnter(Collider other){
		if(Helpers.HasParentTag("Player", other.transform)){
			MANBaseManager.Instance.ForceDialogue(dialogueName);
			// Deactivating the object ends the trigger, so the dialogue starts only once.
			this.gameObject.SetActive(false);
		}
	}
}
