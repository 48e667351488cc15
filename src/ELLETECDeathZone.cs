/*
 * Gives any entering collider's damageable parent damage equal to its current Health, with damage
 * type None.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
[ExecuteInEditMode]
public class ELLETECDeathZone : MonoBehaviour
{
	private Collider col;

	/// <summary>
	/// Returns in play mode, so the collider is marked as a trigger only while editing.
	/// </summary>
	void Awake(){
		if(Application.isPlaying) return;
		col=GetComponent<Collider>();
		col.isTrigger=true;
	}

	void OnTriggerEnter(Collider col){
		IDamageItem item= col.GetComponentInParent<IDamageItem>();
		if(item !=null){
			item.SetDamage(item.Health,ACTDamageObject.eTypeDamage.None);
		}
	}


	void OnDrawGizmos(){
		if(col==null){
			col=GetComponent<Collider>();
		}
		Gizmos.color= new Color(1,0,0,0.2f);
	}
}
