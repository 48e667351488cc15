/*
 * Shows a tap-to-continue prompt after a delay while a dialogue runs: on enable a coroutine counts
 * DelaySec down in unscaled time and fires the animator trigger once when it reaches zero. Each
 * next-dialogue step from the controller restarts the countdown. During the car-upgrade tutorial,
 * steps 1 to 3 instead suppress the prompt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class GUIDialogDelayTapToContinue : MonoBehaviour
{

    [SerializeField]
    private Animator _animation;

    [SerializeField]
    private float DelaySec;

    [SerializeField]
    private Button btnClick;

    [SerializeField]
    private string TriggerActivator;
    [SerializeField]
    private GUIDialogueController dialogController;

    private float TimeToSpawn;

    IEnumerator corotinaStart;
    private bool isActive;

    public void Start()
    {
        btnClick.onClick.AddListener(delegate { 
        });
    }

    private void NextDialog(int obj)
    {
        // In the upgrade-car tutorial, steps 1 to 3 mark the prompt as already shown so it stays
        // off; any other step restarts the delay.
        if (GUIGarageModel.ShowTutorial == GUIDataTutorial.eTypeTurorial.upgradeCar)
        {
            switch (obj)
            {
                case 1:
                case 2:
                case 3:
            isActive = true;
                    break;
                default:
                    isActive = false;
                    TimeToSpawn = DelaySec;
                    break;
            }
        }
        else
        {
            TimeToSpawn = DelaySec;
            isActive = false;
        }
    }

    private void OnEnable()
    {
        dialogController.SetNextAction += NextDialog;
        isActive = false;
        TimeToSpawn = DelaySec;
        corotinaStart = StartShopState();
        StartCoroutine(corotinaStart);
     
    }

    IEnumerator StartShopState()
    {
        while (true)
        {
            // Clamped at zero so the countdown stops at exactly 0 and the equality test below can
            // succeed.
            TimeToSpawn = Mathf.Clamp(TimeToSpawn - Time.unscaledDeltaTime, 0, float.MaxValue);
            if (TimeToSpawn == 0&&!isActive)
            {
                isActive = true;
                _animation.SetTrigger(TriggerActivator);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    private void OnDisable()
    {
        // Unsubscribes and stops the countdown so a disabled prompt neither reacts to dialogue
        // steps nor keeps running.
        dialogController.SetNextAction -= NextDialog;
        if (corotinaStart != null)
        {
            StopCoroutine(corotinaStart);
        }
    }
}
