/*
 * Freezes an Animator as soon as its layer 0 enters the StopState state and raises
 * animationComplete; with the Animator then disabled, this happens once until something re-enables
 * it.
 */
using UnityEngine;

public class DisableAnimatorState : MonoBehaviour {
	public System.Action animationComplete;
	[SerializeField]
	Animator animator;
	[SerializeField]
	string StopState;

	void Awake()
	{
		if (animator == null)
			animator = GetComponent<Animator>();
	}

	// Update is called once per frame
	void Update () {
		if (animator == null)
			return;
		if(animator.enabled)
		{
			if(animator.GetCurrentAnimatorStateInfo(0).IsName(StopState))
			{
				animator.enabled = false;
				if (animationComplete != null)
					animationComplete();
			}
		}
	}
}
