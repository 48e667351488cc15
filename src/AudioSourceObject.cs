/*
 * Reports this object's AudioSource through the static audioSourceAdded event, passing true on
 * enable and false on disable.
 */
using UnityEngine;
 
[RequireComponent(typeof(AudioSource))]
public class AudioSourceObject : MonoBehaviour
{
    public static System.Action<AudioSource, bool> audioSourceAdded;
    public AudioSource source;
    private float _prevVolume = 1.0f;

    void Awake()
    {
        if (source == null)
            source = GetComponent<AudioSource>();

        // Captured once, before any listener can change it; OnDisable writes it back, so volume
        // changes made while the object was enabled are undone.
        _prevVolume = source.volume;
    }
    void OnEnable()
    {
        if (audioSourceAdded != null)
            audioSourceAdded(source, true);
    }

    void OnDisable()
    {
        if (audioSourceAdded != null)
            audioSourceAdded(source, false);

        source.volume = _prevVolume;
    }
}
