/*
 * Enemy with weapons that switches each frame to the player closest in X. With hasCooldown off,
 * every weapon may fire. With it on, one shared timer alternates between firing windows of
 * shootTime seconds and pauses of cooldown seconds across all weapons. Init takes damage and
 * cooldown from the difficulty values, so SetTarget must add a player before Init.
 */
using UnityEngine;

public class CONEnemyShootable : CONEnemyControllerBase
{
    public ACTWeapon[] weapons;
    [HideInInspector]
    public bool hasCooldown = false;
    public float cooldown;
    public float shootTime;
    [HideInInspector]
    public ACTWeapon weapon;

    private float _currentTime;

    protected IControllsVehicle player;

    public override void Init()
    {
        base.Init();
        // Throws if no player was added through SetTarget before Init.
        player = players[0];
        // The difficulty value replaces the inspector cooldown; if the difficulty config was not
        // applied, addCooldown stays at its default of 0.
        cooldown = addCooldown;


  
        for (int i = 0; i < weapons.Length; i++)
        {

            weapons[i].damage = addDamage;
            // Sets the tag string to "Player" on every Init call.
            weapons[i].highPriorityTag = "Player";
        }
    }

    protected virtual void Update()
    {
        float dis = 9999999f;

        for (int i = 0; i < players.Count; i++)
        {   
            // Distance is measured along X only; lane (Z) and height are ignored.
            float dis2 = Mathf.Abs(players[i].Vehicle.transform.position.x - transform.position.x);
            if (dis2 < dis)
            {
                dis = dis2;
                player = players[i];
            }
        }

        ShotCheck();
    }


    private void ShotCheck()
    {

        if (!hasCooldown)
        {
            for (int i = 0; i < weapons.Length; i++)
            {
                if (weapons != null && weapons[i] != null)
                {
                    weapons[i].canShoot = true;
                }
            }
        }
        else
        {
            for (int i = 0; i < weapons.Length; i++)
            {
                if (weapons == null || weapons[i] == null)
                {
                    continue;
                }
                ACTWeapon weapon = weapons[i];
                // A firing weapon advances the firing window and a blocked weapon advances the
                // pause. A weapon that may fire but is not currently shooting does not advance the
                // timer.
                if (weapon.canShoot == true && weapon.IsShooting)
                {
                    SetShoting();
                }
                else if (weapon.canShoot == false)
                {
                    SetCooldown();
                }  
            }
        }
    }

    private void SetShoting()
    {
        // Called once for each qualifying weapon, so with two weapons firing the shared timer
        // advances twice per frame. With shootTime 2 and cooldown 3, one weapon fires for about 2
        // s, then pauses for about 3 s.
        _currentTime += Time.deltaTime;
        if (_currentTime > shootTime)
        {
            for (int i = 0; i < weapons.Length; i++)
            {
                // Blocks every weapon at once, so each weapon then counts toward the pause.
                weapons[i].canShoot = false;
            }

            _currentTime = 0f;
        }
    }

    private void SetCooldown()
    {
        _currentTime += Time.deltaTime;
        if (_currentTime > cooldown)
        {
            for (int i = 0; i < weapons.Length; i++)
            {
                weapons[i].canShoot = true;
            }
            // Resets the timer to start a new firing window.
            _currentTime = 0f;
        }
    }

    public override void SetTarget(IControllsVehicle player)
    {
        base.SetTarget(player);
        for (int i = 0; i < weapons.Length; i++)
        {
            // Every weapon also aims at the player's vehicle, in addition to the enemies added by
            // AddEnemy.
            weapons[i].targets.Add(player.Vehicle.transform);
        }
    }

    public override void AddEnemy(Transform t)
    {
        base.AddEnemy(t);
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i].targets.Add(t);
        }
    }

    public override void ClearEnemies()
    {
        base.ClearEnemies();
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i].targets.Clear();
        }
    }
}
