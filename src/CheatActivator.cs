/*
 * Counts presses of the attached Button; from the sixteenth press on, each press calls
 * GlobalGame.EnableCheats.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CheatActivator : MonoBehaviour
{


    int countTicks = 0;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(Tick);
    }

    void Tick()
    {
        countTicks++;
        if (countTicks > 15)
        {
            GlobalGame.EnableCheats();
        }
    }
}
