/*
 * Spawns one enemy the first time an object tagged Player or Support enters. It passes the index,
 * difficulty and boss flag, this position plus position, and transform x plus activationOffset.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode]
public class ELLETECEnemyActivator : MonoBehaviour {

	private bool activated;
	public float activationOffset;
	public int choosenDifficulty=1;
	private UnitDifficultItem diff;
	public int choosenIndex;
	public bool isBoss;
	public Vector3 position=Vector3.zero;

	private void Start(){
		BoxCollider collider= GetComponent<BoxCollider>();
		collider.isTrigger= true;
		if(collider.size==Vector3.one){
			collider.size= new Vector3(1f,15f,20f);
		}

		// Clamps choosenIndex to the last difficulty item, e.g. 5 with three items becomes 2; with
		// no items it becomes -1.
		if(ConfigLoader.EnemyDifficulty.Items.Count<=choosenIndex){
			choosenIndex=ConfigLoader.EnemyDifficulty.Items.Count-1;
		}
	}
	void OnTriggerEnter(Collider col){

		if(activated || (col.gameObject.tag!="Player" && col.gameObject.tag!="Support"))
			return;

		activated=true;

		MANSpawnerManager.SpawnEnemyVehicle(choosenIndex,choosenDifficulty,transform.position+position,transform.position.x+activationOffset,isBoss);

	}


}
