/*
 * Shows one blueprint image and caption out of a serialized set, and writes a blueprint count into
 * a text label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUIGarageBlueprint : MonoBehaviour
{
	public GUIGarageBlueprint.GarageBlueprint[] blueprints;

	public Text countBlueprints;

	public void SetIndex(int index)
	{
		// Only the entry at index stays active. For example, index 2 of 4 shows only entry 2, and
		// an index outside the array hides every entry.
		for (int i = 0; i < this.blueprints.Length; i++)
		{
			this.blueprints[i].image.gameObject.SetActive(i == index);
			this.blueprints[i].text.gameObject.SetActive(i == index);
		}
	}

	public void GetCount(int count)
	{
		this.countBlueprints.text = count.ToString();
	}

	[Serializable]
	public struct GarageBlueprint
	{
		public GameObject image;

		public GameObject text;
	}
}
