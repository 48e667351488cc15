/*
 * Schedules timed enemy spawns for a death-match zone. Init arms it with a car list and a
 * duration, and the owner must call Update every frame. Each car spawns once its onTime passes and
 * is removed from the list, so the caller's list empties as it goes. When elapsed time passes the
 * duration, the manager disarms, fires the animator trigger and raises OnDeathMatchEnd once; cars
 * scheduled later never spawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Lorvizo.Audio;
using UnityEngine.SceneManagement;
using static ProgressCokies;
using Lorvizo.LogicConstructor;
using Stores;

public class MANDeathMatchManager
{
    public System.Action OnDeathMatchEnd;
    private float _time;
    private float _needTime;
    private List<DeathZoneCars> _cars;
    private bool _activated;
    private Animator _anim;
    private string _needKey;
    private Transform _player;


    public MANDeathMatchManager(Transform player)
    {
        _player = player;
    }
    public void Init(List<DeathZoneCars> cars, float time, Animator anim, string needKey)
    {
        _activated = true;
        _time = 0;
        _needTime = time;
        _cars = cars;
        _anim = anim;
        _needKey = needKey;
    }

    public void Update()
    {
        if (!_activated) return;

        _time += Time.deltaTime;

        for (int i = 0; i < _cars.Count; i++)
        {
            if (_cars[i].onTime < _time)
            {
                var ec = MANSpawnerManager.SpawnEnemyVehicle(_cars[i].typeCar, _cars[i].difficulty, _cars[i].coords, 0, false);
                // Cars spawned ahead of the player are turned 180 degrees about Y and driven along
                // Vector3.back, so they face the player.
                if (_player.transform.position.x < ec.transform.position.x)
                {                   
                    (ec as CONEnemyVehicle).Vehicle.DirVectored = Vector3.back;
                    (ec as CONEnemyVehicle).Vehicle.rigid.rotation *= Quaternion.Euler(0, 180, 0);
                }

                _cars.RemoveAt(i);
                i--;
            }
        }

        if (_time > _needTime)
        {
            _activated = false;
            if (_anim != null)
            {
                _anim.SetTrigger(_needKey);
            }

            if (OnDeathMatchEnd != null)
            {
                OnDeathMatchEnd();
            }
        }
    }

    public bool Activated
    {
        get { return _activated; }
    }
    public float TimeElapsed
    {
        get { return _time; }
    }

    public float NeedTime
    {
        get { return _needTime; }
    }
}

/// <summary>
/// One scheduled spawn, where onTime counts seconds since Init.
/// </summary>
[Serializable]
public class DeathZoneCars
{
    public int typeCar;
    public float onTime;
    public Vector3 coords;
    public int difficulty;
}
