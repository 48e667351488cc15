/*
 * Settings panel that binds the sound and music sliders to AudioManager and saved progress.
 * OnEnable loads the saved volumes and wires the mute buttons, and Update pushes slider changes
 * each frame. OnDisable writes the final values and removes the button listeners, so the next
 * enable does not add them twice.
 */
using UnityEngine;
using UnityEngine.UI;
using Lorvizo.Audio;

public class SoundSetting : MonoBehaviour
{
    public Slider soundSlider;
    public Slider musicSlider;
    public Button SoundButton;
    public Button MussicButton;

    float lastSound;
    float lastMusic;

    void OnEnable()
    {
        // Seeding the last-frame values from the saved volumes keeps Update from treating the
        // first frame as a change.
        lastSound = ProgressCokies.progressGame.soundVolume;
        lastMusic = ProgressCokies.progressGame.musicVolume;

        soundSlider.value = ProgressCokies.progressGame.soundVolume;
        musicSlider.value = ProgressCokies.progressGame.musicVolume;

        if (SoundButton != null)
        {
            SoundButton.onClick.AddListener(() =>
            {
                ClickHandlerSoundOff();
            });
        }

        if (MussicButton != null)
        {
            MussicButton.onClick.AddListener(() =>
            {
                ClickHandlerMusicOff();
            });
        }
    }

    void OnDisable()
    {
        AudioManager.instance.soundVolume = soundSlider.value;
        AudioManager.instance.musicVolume = musicSlider.value;

        ProgressCokies.progressGame.soundVolume = soundSlider.value;
        ProgressCokies.progressGame.musicVolume = musicSlider.value;

        if (SoundButton != null)
        {
            // RemoveAllListeners clears every runtime listener on the button, not only the one
            // OnEnable added.
            SoundButton.onClick.RemoveAllListeners();
        }

        if (MussicButton != null)
        {
            MussicButton.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Toggles mute. A positive slider value is remembered in lastSoundVolume before dropping to 0,
    /// and at 0 the remembered value is restored. Starting from 0.7, one click gives 0 and a second
    /// click gives 0.7 again.
    /// </summary>
    private void ClickHandlerSoundOff()
    {
        if (soundSlider.value > 0)
        {
            ProgressCokies.progressGame.lastSoundVolume = soundSlider.value;
            ProgressCokies.progressGame.soundVolume = 0;
            soundSlider.value = 0;
            AudioManager.instance.soundVolume = 0;
        }
        else
        {
            ProgressCokies.progressGame.soundVolume = ProgressCokies.progressGame.lastSoundVolume;
            soundSlider.value = ProgressCokies.progressGame.lastSoundVolume;
            AudioManager.instance.soundVolume = ProgressCokies.progressGame.lastSoundVolume;
        }


    }
    private void ClickHandlerMusicOff()
    {
        if (musicSlider.value > 0)
        {
            ProgressCokies.progressGame.lastMusicVolume = musicSlider.value;
            ProgressCokies.progressGame.musicVolume = 0;
            musicSlider.value = 0;
            AudioManager.instance.musicVolume = 0;
        }
        else
        {
            ProgressCokies.progressGame.musicVolume = ProgressCokies.progressGame.lastMusicVolume;
            musicSlider.value = ProgressCokies.progressGame.lastMusicVolume;
            AudioManager.instance.musicVolume = ProgressCokies.progressGame.lastMusicVolume;
        }

    }

    void Update()
    {
        // Either slider moving pushes both values, so sound and music volumes are always written
        // together.
        if (lastMusic != musicSlider.value || lastSound != soundSlider.value)
        {
            AudioManager.instance.soundVolume = soundSlider.value;
            AudioManager.instance.musicVolume = musicSlider.value;

            ProgressCokies.progressGame.soundVolume = soundSlider.value;
            ProgressCokies.progressGame.musicVolume = musicSlider.value;
        }

        // Stored after the check, so the next frame compares against this frame's values.
        lastMusic = musicSlider.value;
        lastSound = soundSlider.value;
    }
}
