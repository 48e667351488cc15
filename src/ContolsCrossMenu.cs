/*
 * Each time it is enabled, hides every listed control and shows only the one picked by the saved
 * controls setting.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContolsCrossMenu : MonoBehaviour
{
	public List<GameObject> ListControls = new List<GameObject>();

	void OnEnable()
	{
		int id = ProgressCokies.progressGame.controls;

		for (int i = 0; i < ListControls.Count; i++) 
		{
			ListControls[i].SetActive(false);
		}

		// id must be a valid index into ListControls.
		ListControls[id].SetActive(true);
	}
}
