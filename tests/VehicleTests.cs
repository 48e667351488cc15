/*
 * Drives a one-wheel car at full throttle for ten frames, then brakes for five, checking wheel
 * torques and speed.
 */
using Lorvizo.Car2D.Modules;
using UnityEngine;
using Xunit;

public class VehicleTests : Scene
{
    [Fact]
    public void AcceleratingDrivesTheWheelsAndBodyAndBrakingSlowsIt()
    {
        var go = new GameObject("car");
        go.AddComponent<Rigidbody>();
        var wheel = new GameObject("wheel").AddComponent<WheelCollider>();
        wheel.transform.SetParent(go.transform);
        var engine = go.AddComponent<Engine>();
        engine.MaxSpeed = 1000;
        engine.Torque = 100;
        var car = go.AddComponent<CONVehicleController>();
        car.wheels = new[] { wheel };
        car.graphWheels = new GameObject[0];
        car.useForce = true;

        car.Accelerate(1);
        PlayerLoop.RunFrames(10);
        // The expected motor torque is the engine's Torque of 100 with its sign flipped.
        Assert.Equal(-100, wheel.motorTorque);
        // The speed after accelerating is the baseline for the braking check.
        float speed = car.rigid.velocity.x;
        Assert.True(speed > 0);

        car.Accelerate(0);
        car.Break(true, 50);
        PlayerLoop.RunFrames(5);
        Assert.Equal(50, wheel.brakeTorque);
        Assert.True(car.rigid.velocity.x < speed);
    }
}
