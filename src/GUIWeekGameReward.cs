/*
 * Plays a one-shot popup for a finished mission: Init shows the icons matching the mission's
 * reward type and its amount, fires the animation, and a coroutine hides the popup when it ends.
 */
using static SCRDailyMission;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIWeekGameReward : MonoBehaviour
{
  [SerializeField]
  private Animator _animationReward;
  [SerializeField]
  private List<GUIWeekGameTasks.CompleteIcoGameObject> rewardType = new List<GUIWeekGameTasks.CompleteIcoGameObject>();

  [SerializeField]
  private Text value;
  [SerializeField]
  private List<GUIWeekGameTasks.CompleteIcoGameObject> icoReward = new List<GUIWeekGameTasks.CompleteIcoGameObject>();

  private IEnumerator rewardAnimation;

  public void Init(DailyMission mission)
  {
    for (int i = 0; i < rewardType.Count; i++)
    {
      rewardType[i].go.SetActive(rewardType[i].type == mission.rewardType);
    }

    for (int i = 0; i < icoReward.Count; i++)
    {
      icoReward[i].go.SetActive(icoReward[i].type == mission.rewardType);
    }

    // Only the first entry of rewards is shown.
    value.text = string.Format("{0}", mission.rewards[0]);

    gameObject.SetActive(true);
    _animationReward.SetTrigger("GetReward");

    rewardAnimation = WaitEndAnimation();
    StartCoroutine(rewardAnimation);
  }

  private IEnumerator WaitEndAnimation()
  {
    float currentTime = 0.0f;
    // Waiting one frame lets the animator act on the trigger; while it is still blending, the
    // length of the target state is used.
    yield return null;
    float maxTime = _animationReward.IsInTransition(0)
      ? _animationReward.GetNextAnimatorStateInfo(0).length
      : _animationReward.GetCurrentAnimatorStateInfo(0).length;

    while (currentTime < maxTime)
    {
      // Unscaled time keeps the wait running when Time.timeScale is 0.
      currentTime += Time.unscaledDeltaTime;
      yield return new WaitForEndOfFrame();
    }

    gameObject.SetActive(false);
  }

  private void OnDisable()
  {
    // Stops a pending hide when the popup is disabled early.
    if (rewardAnimation != null)
    {
      StopCoroutine(rewardAnimation);
    }
  }
}
