/*
 * Drives low-health and low-fuel warning sounds for a player. Thresholds are fixed at Start as
 * percentages of the starting values. Update then starts or stops each warning as the live value
 * crosses its threshold, and MusicManager's hp and fuel flags make sure each warning starts only
 * once.
 */
using UnityEngine;

public class SoundPlayerComponent : MonoBehaviour
{
    public CONPlayerControlls player;
    #region PercentHpFuel

    float boundHp;
    float boundFuel;

    public float PercentHp = 15;
    public float PercentFuel = 15;

    #endregion PercentHpFuel

    void Start()
    {
        if (player == null)
        {
            player = GetComponent<CONPlayerControlls>();
        }
        // With health 200 and PercentHp 15, boundHp is 200 / 100 * 15 = 30.
        this.boundHp = player.health / 100f * PercentHp;
        this.boundFuel = player.startCapacity / 100f * PercentFuel;
    }
	
    void Update()
    {

        if (MANGameManager.CurrentState != MANGameManager.eStates.Game)
        {
            if (MusicManager.fuel)
            {
                MusicManager.StopFuel();
            }
            if (MusicManager.hp)
            {
                MusicManager.StopHp();
            }
            return;
        }

        // Skips frames with zero delta time, such as when the time scale is zero.
        if (Time.deltaTime == 0)
            return;

        if (player.Health < boundHp)
        {
            if (!MusicManager.hp)
            {  
                // At zero or below, a warning is not started, though one already playing keeps
                // going.
                if (player.Health > 0)
                {
                    MusicManager.SetNowHp();
                }
            }
        }
        else
        {
            if (MusicManager.hp)
            {
                MusicManager.StopHp();
            }
        }
        if (player.benzineCapacity < boundFuel)
        {
            if (!MusicManager.fuel)
            {
                if (player.benzineCapacity > 0)
                {
                    MusicManager.SetNowFuel();
                }
            }
        }
        else
        {
            if (MusicManager.fuel)
            {
                MusicManager.StopFuel();
            }
        }

    }

    void OnDisable()
    {
        MusicManager.StopHp();
        MusicManager.StopFuel();
    }
}
