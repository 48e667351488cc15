/*
 * Each frame fills the boss health bar from the actor's Health over MaxHealth, and when health
 * reaches exactly 0 starts the death animation once and hides the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBossPbr : MonoBehaviour
{
	public GameObject[] bossesPortraits;
	public Image pbr;
	public GUIDeadAnimationBoss KillBoss;
	public CONDamageActor actor;
	private bool activeAnimation;

	void Update()
	{	
		if (actor != null)
		{
			pbr.fillAmount = actor.Health / actor.MaxHealth;
		}

		if (actor != null && actor.Health == 0 && !activeAnimation)
		{
			activeAnimation = true;
			// bossOrder counts from 1, so boss 1 passes index 0.
			KillBoss.StartDeadBoss(ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).bossOrder - 1);
			gameObject.SetActive(false);
		}
	}

	public void SetPbr(bool enable)
	{
		gameObject.SetActive(enable);
	}

    public void ProgressHealth(float progress)
    {
        pbr.fillAmount = progress;
    }

	public void SetPortrait(int id)
	{
		for (int i = 0; i < bossesPortraits.Length; i++) 
		{
			// Only the portrait whose index equals id stays active; an id outside the array hides
			// them all.
			bossesPortraits [i].SetActive (i == id);
		}
	}
}
