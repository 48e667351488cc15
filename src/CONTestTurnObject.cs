/*
 * Enemy vehicle that runs the base update, then accelerates at full throttle each frame.
 */
using UnityEngine;

public class CONTestTurnObject : CONEnemyVehicle
{

    protected override void Update()
    {
        base.Update();
        Vehicle.Accelerate(1);
    }
}
