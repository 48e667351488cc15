/*
 * Enemy vehicle that drives at three times the player's speed. Once it is close to the player and
 * above them, it swerves to a new lane, drops a single grenade when it is nearly in the player's
 * lane and at least 1 unit above, then deactivates itself 5 s later.
 */
using UnityEngine;

public class CONEnemyThrowGranade : CONEnemyVehicle
{
    private bool throwing = false;
    private Vector3 dir;
    public Pool.eTypePool granade;
    protected override void OnEnable()
    {
        base.OnEnable();
        // Resets the 5 s countdown used after the grenade drop.
        _time = 0;
        setGranade = false;
        throwing = false;
    }


    public override void Start()
    {
        base.Start();
        // Keeps its current Z as the target lane until CheckTurn changes it.
        Direction = transform.position.z;
    }

    public override void Init()
    {
        base.Init();
        // Three times the player's top speed and torque, so it overtakes quickly.
        MaxSpeed = player.MaxSpeed * 3f;
        Vehicle.EngineModule.Torque = player.Vehicle.EngineModule.Torque * 3;
    }

    protected override void Update()
    {
        base.Update();
        Vehicle.Break(false);
        Vehicle.Accelerate(1f);
        CheckTurn();
        if (throwing)
        {
            // Checked every frame once the swerve has started, until the grenade is placed.
            Granade();
        }

        if (setGranade)
        {
            _time += Time.deltaTime;
            // The countdown only runs after a grenade has been dropped.
            if (_time > 5)
            {
                this.gameObject.SetActive(false);
            }
        }
    }

    bool setGranade;
    float _time;

    void Granade()
    {
        if (!setGranade)
        {
            // Drops the grenade only when the vehicle is within 1 unit of the player's Z and more
            // than 1 unit above them.
            if (Mathf.Abs(transform.position.z - player.Vehicle.transform.position.z) < 1f)
            {
                if (transform.position.y - player.Vehicle.transform.position.y > 1f)
                {
                    // The grenade is taken from the pool 1 unit below the vehicle and must be
                    // activated by hand.
                    GameObject obj = Pool.Element(transform.position - Vector3.up, granade);
                    obj.SetActive(true);
                    setGranade = true;
                }
            }
        }
    }


    void FixedUpdate()
    {
        if (Vehicle.OnGround)
        {
            // The forward direction is updated only while on the ground, so in the air the vehicle
            // keeps stabilizing toward the last grounded heading.
            dir = transform.forward;
        }
        Vehicle.StabilizeRotationByDirection(transform.right, -transform.forward, dir, 1);
    }

    private void CheckTurn()
    {
        if (player == null)
        {
            return;
        }
        // Fires once the vehicle is no more than 5 units behind the player in X and more than 2
        // units above them.
        if (transform.position.x - player.Vehicle.transform.position.x > -5f)
        {
            if (transform.position.y - player.Vehicle.transform.position.y > 2f)
            {
                if (!throwing)
                {
                    // Done once. For example, with the player's lane at 0 and its own lane at 2,
                    // the new target lane is 0 - 6 = -6.
                    Direction = player.Direction - Direction * 3;
                    throwing = true;
                }
            }
        }
    }
}
