/*
 * When a collider on the Player layer enters, changes the CONCameraController on the main camera
 * according to type: field of view, distance, direction or shake. With holdValue set, the hold
 * flag is cleared, the new value is applied over duration, and the flag is set again. Without it
 * the trigger only clears the hold, except ChangePerspective, which also calls
 * CameraPerspectiveField with 0 and 1.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode]
public class ELLETECCameraControlls : MonoBehaviour {

	public enum eTypeTrigger{
		Move,
		ChangePerspective,
		ChangeZoom,
		Shake
	}
	public  float value;
	public float duration;
	public float addValue;
	public bool holdValue;
	public eTypeTrigger type;

	/// <summary>
	/// Returns in play mode, so the collider setup happens only while editing.
	/// </summary>
	private void Start(){
		if(Application.isPlaying) return;
		BoxCollider collider=GetComponent<BoxCollider>();
		collider.isTrigger= true;
		if(collider.size==Vector3.one){
			collider.size= new Vector3(1f,15f,20f);
		}
	}
	void OnTriggerEnter(Collider col){

		int layer=col.gameObject.layer;
		string layerName= LayerMask.LayerToName(layer);
		CONCameraController cameraController= Camera.main.GetComponent<CONCameraController>();
		if(layerName!="Player")
			return;

		switch (type) {
			case eTypeTrigger.ChangePerspective:
				cameraController.HoldDistance=false;
				if(holdValue){
					cameraController.CameraPerspectiveField(value,duration,addValue);
					cameraController.HoldDistance=true;
				}
				else
					cameraController.CameraPerspectiveField(0,duration,1f);
				break;
			case eTypeTrigger.ChangeZoom:
				cameraController.HoldDistance=false;
				if(holdValue){
					cameraController.SetNewDistance(value,duration);
					cameraController.HoldDistance=true;
				}
				break;
			case eTypeTrigger.Move:
				cameraController.HoldDirection=false;
				if(holdValue){
					cameraController.SetNewDirection(value,duration);
					cameraController.HoldDirection=true;
				}
				break;
			case eTypeTrigger.Shake:
				cameraController.SetCameraShake(duration, value, 0.4f);
				break;
		}
	}
}
