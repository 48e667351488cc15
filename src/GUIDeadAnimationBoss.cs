/*
 * Shows the portrait for one boss, plays the panel's death animation, and hides the panel once the
 * current animator state's length has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIDeadAnimationBoss : MonoBehaviour
{
    public GameObject[] PortretBoss;
    public Animator _animation;

    public void StartDeadBoss(int id)
    {
        for (int i = 0; i < PortretBoss.Length; i++)
        {
            PortretBoss[i].SetActive(i == id);
        }
        gameObject.SetActive(true);

        StartCoroutine(StartAnimation());
    }

    private IEnumerator StartAnimation()
    {
        float currectTIme = 0;
        // The state length is read again on each pass and time is counted unscaled, so the wait
        // also runs while the game timescale is 0.
        while (currectTIme<_animation.GetCurrentAnimatorStateInfo(0).length)
        {
            currectTIme += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        gameObject.SetActive(false);
    }
}
