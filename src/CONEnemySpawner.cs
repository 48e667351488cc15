/*
 * Enemy vehicle that paces the nearest player and spawns another enemy of type typeEnemy behind
 * itself every cooldownSpawn seconds. It only spawns while it is not more than 3 units behind the
 * player in X.
 */
using UnityEngine;

public class CONEnemySpawner : CONEnemyVehicle
{
    public int typeEnemy;
    public float cooldownSpawn;
    private float _curTimeSpawn = 0f;

    private float _needSpeed;

    public override void Init()
    {
        base.Init();
        // Uses the player picked in Init: a lane 2 units from the player's, the same top speed and
        // double the engine torque.
        Direction = player.Direction + 2;
        MaxSpeed = player.MaxSpeed * 1;
        Vehicle.EngineModule.Torque = player.Vehicle.EngineModule.Torque * 2;
    }
    protected override void Update()
    {
        base.Update();
        if (player == null)
        {
            return;
        }
        Vehicle.Break(false);
        // Uses the _needSpeed from the previous frame, because SetSpeed runs after this call.
        Vehicle.Accelerate(_needSpeed);
        SetSpeed();
        CheckSpawn();
    }

    private void SetSpeed()
    {
        _needSpeed = 1f;
        // Within 2 units the throttle becomes the gap divided by 2. For example, a player 1 unit
        // ahead gives 0.5 and a player 1 unit behind gives -0.5, so the spawner settles level with
        // the player.
        if (Mathf.Abs(transform.position.x - player.Vehicle.transform.position.x) < 2f)
        {
            _needSpeed =( player.Vehicle.transform.position.x - transform.position.x) / 2f;
        }
        // More than 3 units ahead of the player gives full reverse. Between 2 and 3 units ahead
        // the throttle stays at 1.
        if (transform.position.x - player.Vehicle.transform.position.x > 3f)
        {
            _needSpeed =  -1;
        }
    }

    private void CheckSpawn()
    {
        _curTimeSpawn += Time.deltaTime;
        if (_curTimeSpawn > cooldownSpawn)
        {
            // The timer is reset only when a spawn happens. If the spawner falls too far behind,
            // it spawns as soon as it catches up.
            if (transform.position.x - player.Vehicle.transform.position.x > -3f)
            {
                _curTimeSpawn = 0f;
                // The new enemy appears 15 units behind in X and uses this spawner's difficulty.
                MANSpawnerManager.SpawnEnemyVehicle(typeEnemy,difficulty, transform.position - Vector3.right * 15f);
            }
        }
    }
}
