/*
 * Health bar for a companion or support actor. Init stores the actor, Update sets the bar fill
 * from its two health members every frame, and IsSupport picks which of two icons is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDFriendHpBar : MonoBehaviour
{

	public Animator _animation;
	[HideInInspector]
	public CONDamageActor support;
	public Image pbr;
	public Image imageCompanion;
	public Image imageSupport;

	private bool isKill;

	public void Init(CONDamageActor actor)
	{
		// A null actor leaves the previously stored actor in place.
		if (actor == null)
			return;
		support = actor;
	}

	public void Update()
	{
		// With no actor, the bar keeps its last fill.
		if (support == null)
		{
			return;
		}
		pbr.fillAmount = support.Health / support.health;
	}

	public bool Active
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public bool IsSupport
	{
		set
		{
			imageCompanion.gameObject.SetActive(!value);
			imageSupport.gameObject.SetActive(value);
		}
	}

}
