/*
 * Subscribes to the weapon's IsShoot event in Start and plays source at soundVolume each time the
 * event is raised.
 */
using UnityEngine;

public class SoundWeaponShotComponent : MonoBehaviour {
    public ACTWeapon Gun;
    public Audio.Action source;
    [Range(0, 1)]
    public float soundVolume;

	// Use this for initialization
	void Start () {
      if(Gun== null)
      {
          Gun = GetComponent<ACTWeapon>();
      }
      Gun.IsShoot += Gun_IsShoot;
	}

    /// <summary>
    /// The bool argument is not read, so every raise plays the sound.
    /// </summary>
    void Gun_IsShoot(bool value)
    {
        MusicManager.SetShotGun(source, soundVolume);
    }
}
