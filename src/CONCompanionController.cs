/*
 * Drives a helper vehicle that, once the player passes activationDistance on X, keeps pace with
 * the player and uses the first weapon's targets. Each Update picks forward, hold or reverse from
 * the X gap to the player. It then splits targets by X relative to itself, turns the weapon toward
 * the larger group, and may fire a rocket through CheckRocket. Start copies the first weapon's
 * priority tag and sets its Z lane 2.5 units off the player's.
 */
using UnityEngine;

[RequireComponent(typeof(CONPlayerControlls))]
[RequireComponent(typeof(CONVehicleController))]
public class CONCompanionController : MonoBehaviour
{
    #region Variables
    public CONPlayerControlls player;

    private CONVehicleController _vehicle;
    private CONPlayerControlls _playerControlls;
    private float _timeAfterLaunch;
    private string _highPriorityTag;

    public float activationDistance;
    private bool active;
    #endregion

    void Start()
    {
        _vehicle = GetComponent<CONVehicleController>();
        _playerControlls = GetComponent<CONPlayerControlls>();
        _highPriorityTag = _playerControlls.Weapons[0].highPriorityTag;
        // Direction maps to the vehicle's target Z position, so this puts the companion in a lane
        // beside the player.
        _playerControlls.Direction = player.Direction + 2.5f;
    }

    void Update()
    {
        // Once set, active is never cleared, so the companion keeps driving even if the player
        // moves back.
        if(player.transform.position.x > activationDistance)
            active = true;
        
        if(!active)
            return;

        float distance = player.transform.position.x - transform.position.x;
        // A gap over 1 means full forward, a gap between -2 and 1 means no throttle, and anything
        // else reverses. Example: player x 10 and companion x 8 give a gap of 2, so it
        // accelerates.
        if(distance > 1f)
            _playerControlls.Accelerate(1);
        else if(distance > -2f)
            _playerControlls.Accelerate(0);
        else
            _playerControlls.Accelerate(-1);

        #region Weapon

        var targetsBack = new System.Collections.Generic.List<Transform>();
        var targetsFront = new System.Collections.Generic.List<Transform>();
        foreach (var item in _playerControlls.Weapons[0].TargetsOnRange)
        {
            // Targets with a greater X than the companion go into targetsBack, and all others go
            // into targetsFront.
            if (item.position.x - transform.position.x > 0)
                targetsBack.Add(item);
            else
                targetsFront.Add(item);
        }
        
        // The weapon is rotated whenever the other group is larger than the one it currently
        // faces. Equal counts leave it as it is.
        if(_playerControlls.WatchingBack && targetsBack.Count > targetsFront.Count)
            _playerControlls.RotateWeapon();
        else if(!_playerControlls.WatchingBack && targetsBack.Count < targetsFront.Count)
            _playerControlls.RotateWeapon();

        System.Collections.Generic.List<Transform> targets = _playerControlls.WatchingBack ? targetsFront : targetsBack;
        CheckRocket(targets);
        _timeAfterLaunch += Time.deltaTime;

        #endregion
    }

    void CheckRocket(System.Collections.Generic.List<Transform> objs)
    {
        Transform myTarget = _playerControlls.Weapons[0].CurrentTarget;
        if(myTarget == null)
            return;

        // Exits if 2 s have not passed since the last launch. It also exits when a priority tag is
        // set and the current target does not carry it.
        if(!string.IsNullOrEmpty(_highPriorityTag) && !myTarget.CompareTag(_highPriorityTag) || _timeAfterLaunch < 2)
            return;
        
        for (int i = 0; i < objs.Count; i++)
        {
            if (objs[i] == null)
                continue;
                
            if(myTarget != objs[i])
            {
                // Fires when another target in the list lies within 3 units of the current one,
                // then resets the 2 s cooldown.
                if((myTarget.transform.position - objs[i].position).magnitude < 3f)
                {
                    _playerControlls.LaunchRocket();
                    _timeAfterLaunch = 0;
                    return;
                }
            }
        }
    }
}
