/*
 * Holds the display references and mission data of one map point. OnEnable fills any reference
 * left unassigned: the first child Text, the RawImage on the fourth child, the object's own Button
 * with its target graphic set to that image, and its Animator. SetWon passes a count to the
 * difficulty indicator.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Lorvizo.Social;


[Serializable]
public class SpamPosition : MonoBehaviour
{
	[HideInInspector]
	public int CountMission;

	public Text NamePoint;

	public List<string> ListMission = new List<string>();

	public List<Texture2D> MorduChuvaki = new List<Texture2D>();

	[HideInInspector]
	public bool isActive=false;



	public Button button;

	public RawImage imageGiver;

	public RawImage imageGiverOne;

	[HideInInspector]
	public List<Texture>  listFaceBookAvatars=new List<Texture>();

	[HideInInspector]
	public int ActiveMordocka=0;


	public int indexName=-1;

	[HideInInspector]
	public int LastIdMission=0;

	public RawImage missionPoint;

	public Animator AnimatorEffect;



	public int CountActiveMission=0;

	[HideInInspector]
	public bool blockShowMordochka=false;

	[HideInInspector]
	public int  ShowFaceBookAvatars=0;

	public GameObject MaskFBImage;

	private void OnEnable()
	{
		if (NamePoint==null) {
			NamePoint=GetComponentInChildren<Text>();
		}
		if (missionPoint==null) {
			// GetChild(3) is the fourth child, so when missionPoint is unassigned the object needs
			// at least four children with a RawImage on that one.
			missionPoint=transform.GetChild(3).GetComponent<RawImage>();

		}
		if (button==null)
		{
			button=GetComponent<Button>();
			button.targetGraphic=missionPoint;

		}

		if (AnimatorEffect==null) {
			AnimatorEffect=GetComponent<Animator>();
		}


		
	}



	#region 

	public Image NewMission;

	public GUIDifficultyIndicator diffItem;

    public void SetWon(int count)
    {
        diffItem.SetDifficulty(count);
    }

    #endregion
}
