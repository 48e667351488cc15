// One reward of a mission or chest: its type name, amount and sort order.
using System;

namespace DPRewards
{
	[Serializable]
	public class Reward
	{
		public string TypeReward;
		public int Suma;
		public int StartValues;
	}
}
