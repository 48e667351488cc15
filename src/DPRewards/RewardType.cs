// Config asset CNFRewardType: the icon of each reward type.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DPRewards
{
	public class RewardType : ScriptableObject
	{
		[Serializable]
		public class RewardImage
		{
			public string TypeReward;
			public Texture2D Image;
		}

		public List<RewardImage> RewardList = new List<RewardImage>();

		public RewardImage FindReward(string type)
		{
			return RewardList.Find(w => w.TypeReward == type);
		}
	}
}
