/*
 * The first time something tagged Player, on itself or a parent, enters, hands carItems, needTime,
 * animAfterPass and needKey to MANBaseManager.OnDeathMatchBegin.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode]
public class ELLETECDeathMatch : MonoBehaviour {
	
	private BoxCollider col;
	/// <summary>
	/// Set on the first activation and never cleared here; hidden from the Inspector.
	/// </summary>
	[HideInInspector]
	public bool activated;

	public float needTime;
	public Animator animAfterPass;
	public string needKey;
	public bool localPosition;

	public List<DeathZoneCars> carItems=new List<DeathZoneCars>();

	/// <summary>
	/// Returns in play mode, so the collider setup happens only in the editor.
	/// </summary>
	private void Awake(){
		if(Application.isPlaying) return;
		col=GetComponent<BoxCollider>();
		col.isTrigger=true;
		if(col.size==Vector3.one){
			col.size= new Vector3(1f,15f,20f);
		}
	}

	void OnTriggerEnter(Collider col){
		if(activated || !Helpers.HasParentTag("Player", col.transform))
			return;
		activated=true;
		MANBaseManager.Instance.OnDeathMatchBegin(carItems,needTime,animAfterPass,needKey);


	}

}
