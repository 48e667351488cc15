/*
 * A level trap: when its activator enters (or leaves) the trigger, the target object is switched
 * to isactive and, unless staykinematic, its rigidbody's isKinematic is set (a released log falls).
 * It fires once, or every time in staymode.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ELLETECGameTrigger : MonoBehaviour {

	public enum eTriggerType { Enter, Exit }
	public enum eTypeActivator { Player, Enemy, Any }

	public eTriggerType type;
	public eTypeActivator activator;
	public GameObject target;
	public bool isactive = true;
	public bool staymode;
	public bool isKinematic;
	public bool staykinematic;

	private bool fired;

	private void Start(){
		GetComponent<BoxCollider>().isTrigger = true;
	}

	void OnTriggerEnter(Collider col){
		if(type == eTriggerType.Enter) Fire(col);
	}

	void OnTriggerExit(Collider col){
		if(type == eTriggerType.Exit) Fire(col);
	}

	void Fire(Collider col){
		bool player = col.GetComponentInParent<CONPlayerControlls>() != null;
		bool enemy = col.GetComponentInParent<CONEnemyControllerBase>() != null;
		bool match = activator == eTypeActivator.Player ? player : activator == eTypeActivator.Enemy ? enemy : player || enemy;
		if(!match || target == null || (fired && !staymode))
			return;
		fired = true;
		target.SetActive(isactive);
		Rigidbody body = target.GetComponent<Rigidbody>();
		if(body != null && !staykinematic)
			body.isKinematic = isKinematic;
	}
}
