/*
 * On enable, plays SoundEffect at SoundVolume (0 to 1), but only while the game state is Game.
 */
using UnityEngine;

public class SoundBoomEffectComponent : MonoBehaviour
{
    public Audio.Action SoundEffect;
    [Range(0, 1)]
    public float SoundVolume;

    public void OnEnable()
    {
        if (MANGameManager.CurrentState == MANGameManager.eStates.Game)
            MusicManager.PlayAudio(SoundEffect, SoundVolume, false);
    }
}
