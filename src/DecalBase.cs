/*
 * Records and restores the world position, rotation and scale of every Decal in the scene.
 * FindAllDecal replaces the list with a fresh snapshot; RecoveryPosition later pushes each
 * transform back to its recorded values and drops entries whose decal has been destroyed.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class DecalBaseElement
{
	public Decal decal;
	public Vector3 position;
	public Vector3 scale;
	public Quaternion rotation;
	
}


[System.Serializable]
public class DecalBase : MonoBehaviour 
{
	[HideInInspector]
	public float pushDistance = 0.02f;

	public List<DecalBaseElement> decalElemets = new List<DecalBaseElement>();

	public void FindAllDecal()
	{
		// Returns only active Decal objects, so inactive ones are not recorded.
		Decal[] allDecal = FindObjectsOfType<Decal>();
		decalElemets.Clear();
		for (int i = 0; i < allDecal.Length; i++) 
		{
			decalElemets.Add( new DecalBaseElement{
				decal = allDecal[i],
				position = allDecal[i].transform.position,
				scale = allDecal[i].transform.localScale,
				rotation = allDecal[i].transform.rotation,
			});
		}
	}

	public void RecoveryPosition()
	{
		List<DecalBaseElement> list = decalElemets;
		for (int i = 0; i < list.Count; i++) 
		{
			if (list[i].decal == null)
			{
				list.RemoveAt(i);
				// Steps back after a removal so the element shifted into slot i is still checked.
				i--;
				continue;
			}
			if (list [i].decal.transform.position != list [i].position)
				list [i].decal.transform.position = list [i].position;
			if (list [i].decal.transform.localScale != list [i].scale)
				list [i].decal.transform.localScale = list [i].scale;
			if (list [i].decal.transform.rotation != list [i].rotation)
				list [i].decal.transform.rotation = list [i].rotation;
		}
	}
}
