// A mission card of the map list (filled by MissionLoadMultiTasks): name, rewards, chest state, stars and
// difficulty of one mission.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrototypeScript : MonoBehaviour
{
	public Button ButtonMission;
	public Text NameMission;
	public GameObject ActiveMission;
	public GameObject ClickMission;
	public GameObject AvatarsGanters;
	public GameObject Rewars;
	public Text[] _rewardText = new Text[0];
	public GameObject[] chestClose = new GameObject[0];
	public GameObject RandomBox;
	public GameObject RandomRewardImg;
	public GameObject BoxImage;
	public List<GameObject> Stars = new List<GameObject>();
	public GUIDifficultyIndicator difficulty;
	public string[] typeReward = new string[3];

	[HideInInspector] public string NameConfigMission;
	[HideInInspector] public int indexMission;
	[HideInInspector] public bool isActive;

	public void SetDifficulty(int countWon)
	{
		if (difficulty != null)
			difficulty.SetDifficulty(countWon);
	}
}
