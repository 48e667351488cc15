/*
 * Shows only the reward cards whose Type equals the given string, hides the rest, and writes the
 * count to TextReward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CardRewardInfo : MonoBehaviour
{
	[HideInInspector]
	public	List<CardAndType> rewardImages = new List<CardAndType>();
	public	Text TextReward;

	public void SetInfoCard(string type,int countObject)
	{
		for (int i = 0; i < rewardImages.Count; i++)
		{
			CardAndType data = rewardImages[i];
			data.card.SetActive(rewardImages[i].Type == type);
			// Set inside the loop, so with an empty rewardImages list the text stays unchanged.
			TextReward.text = string.Format("{0}",countObject);
		}
	}

	[Serializable]
	public struct CardAndType
	{
		public GameObject card;
		public string Type;

	}
}
