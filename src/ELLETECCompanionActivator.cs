/*
 * Spawns one companion vehicle the first time an object itself tagged Player enters, at this
 * trigger's position plus position, passing transform x plus activationPoint as the activation x.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode]
public class ELLETECCompanionActivator : MonoBehaviour {

	/// <summary>
	/// Never reset, so the trigger fires once per instance.
	/// </summary>
	private bool activated;
	public float activationPoint;
	public Vector3 position=Vector3.zero;

	private void Start(){
		BoxCollider collider= GetComponent<BoxCollider>();
		collider.isTrigger= true;
		if(collider.size==Vector3.one){
			collider.size= new Vector3(1f,15f,20f);
		}
	}
	void OnTriggerEnter(Collider col){
		if(activated || col.gameObject.tag!="Player")
			return;

		activated=true;

		MANSpawnerManager.SpawnCompanionVehicle(transform.position+position,transform.position.x+activationPoint);

	}
}
