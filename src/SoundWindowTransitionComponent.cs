/*
 * Plays the window-transition sound each time this object is enabled; GO defaults to this object.
 */
using UnityEngine;

public class SoundWindowTransitionComponent : MonoBehaviour
{
    public GameObject GO;

    void Awake()
    {
        if (GO == null)
        {
            GO = gameObject;
        }
    }

    void OnEnable()
    {
        MusicManager.SetTransitionWindow();
    }
}
