/*
 * Raises onTutorialTrigger when a collider tagged collideWithTag enters this trigger;
 * GenerateTrigger raises it directly.
 */
using UnityEngine;
using UnityEngine.Events;

public class CONTutorialVehicle : MonoBehaviour
{
    public UnityEvent onTutorialTrigger;
    public string collideWithTag = "Default";


    public void GenerateTrigger()
    {
        if (onTutorialTrigger != null)
            onTutorialTrigger.Invoke();
    }

    //Don't work without collider
    void OnTriggerEnter(Collider other)
    {
        if (other.tag != collideWithTag)
            return;

        GenerateTrigger();
    }
}
