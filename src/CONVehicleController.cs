/*
 * Drives a car through its Engine module: Accelerate and Break are kept and applied every physics
 * step. The car drives along its right axis; DirVectored is the heading its forward axis is turned
 * to (Vector3.forward drives along +x), bent toward the lane targetZPosition when useStabilizingZ
 * is on. useForce also pushes the body itself, capped at the engine's speed (speed x 10 ~ rpm),
 * and brakes it with the brake torque.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lorvizo.Car2D.Modules;

public class CONVehicleController : VehicleSettings
{
    public Engine EngineModule;
    public bool enableVehicle = true;
    public bool useForce;
    public bool useStabiliing = true;
    public bool useStabilizingZ = true;
    public bool motorcycle;
    public float targetZPosition;
    public float lineHold = 1f;
    public Vector3 DirVectored = Vector3.forward;
    public Action<bool> OnNitroUse;

    private const float LANE_LOOK = 5f;
    private float _acceleration;
    private int _nitro;
    private float _nitroTime;
    private int _groundContacts;

    public bool OnGround
    {
        get { return _groundContacts > 0; }
    }

    void Awake()
    {
        if (rigid == null) rigid = GetComponent<Rigidbody>();
        if (EngineModule == null) EngineModule = GetComponent<Engine>();
        targetZPosition = transform.position.z;
    }

    void Start()
    {
        if (EngineModule.Wheels == null || EngineModule.Wheels.Count == 0) EngineModule.Wheels = new List<WheelCollider>(wheels);
        EngineModule.Init();
    }

    public void Accelerate(float value)
    {
        _acceleration = Mathf.Clamp(value, -1f, 1f);
    }

    public void Break(bool onoff, float value = 0f)
    {
        EngineModule.Break(onoff, value);
    }

    public void Nitro(int value)
    {
        _nitro = value;
    }

    public void SetNitro()
    {
        _nitroTime = ConfigLoader.GameConfig.timeNitro;
        if (OnNitroUse != null) OnNitroUse(true);
    }

    void FixedUpdate()
    {
        if (_nitroTime > 0 && (_nitroTime -= Time.fixedDeltaTime) <= 0 && OnNitroUse != null) OnNitroUse(false);
        bool nitro = _nitroTime > 0 || _nitro > 0;
        EngineModule.Move(enableVehicle ? _acceleration : 0);
        if (nitro && enableVehicle) EngineModule.NOS(1);
        if (useForce && enableVehicle) Push(nitro);
        if (useStabiliing) HoldHeading();
        for (int i = 0; i < graphWheels.Length && i < wheels.Length; i++)
        {
            if (graphWheels[i] != null) graphWheels[i].transform.localRotation *= Quaternion.Euler(0, 0, -wheels[i].rpm * 6 * Time.fixedDeltaTime);
        }
    }

    void Push(bool nitro)
    {
        Vector3 forward = transform.right;
        float speed = Vector3.Dot(rigid.velocity, forward);
        float maxSpeed = nitro ? EngineModule.NOSMaxSpeed : EngineModule.MaxSpeed;
        float torque = nitro ? EngineModule.NOSTorue : EngineModule.Torque;
        if ((_acceleration > 0 && speed * 10 < maxSpeed) || (_acceleration < 0 && -speed * 10 < maxSpeed * EngineModule.CoofBack))
        {
            rigid.AddForce(forward * _acceleration * torque, ForceMode.Force);
        }
        float brake = wheels.Length > 0 ? wheels[0].brakeTorque : 0;
        if (brake > 0)
        {
            float slow = Mathf.Min(Mathf.Abs(speed), brake / rigid.mass * Time.fixedDeltaTime);
            rigid.velocity -= forward * Mathf.Sign(speed) * slow;
        }
    }

    // Turns the car about the world up so its forward axis meets DirVectored; lineHold is the spin
    // (rad/s) per radian of error.
    void HoldHeading()
    {
        Vector3 target = DirVectored;
        if (useStabilizingZ)
        {
            Vector3 travel = Vector3.Cross(Vector3.up, DirVectored).normalized * LANE_LOOK + Vector3.forward * (targetZPosition - transform.position.z);
            target = Vector3.Cross(travel, Vector3.up);
        }
        Vector3 forward = transform.forward;
        forward.y = 0;
        target.y = 0;
        float angle = Vector3.Angle(forward, target) * Mathf.Sign(Vector3.Dot(Vector3.Cross(forward, target), Vector3.up));
        Vector3 spin = rigid.angularVelocity;
        spin.y = angle * Mathf.Deg2Rad * lineHold;
        rigid.angularVelocity = spin;
    }

    public void StabilizeRotationByDirection(Vector3 right, Vector3 back, Vector3 direction, int power)
    {
        StabilizeRotationByDirection(right, back, direction, power, 30, !OnGround);
    }

    // Rights the car about the axis direction: its up (right x back) is turned toward the world up
    // with a spin of up to maxSpeed. On the ground power is the share of the spin change made in
    // one step; in the air, with nothing else turning the car, the whole change is made.
    public void StabilizeRotationByDirection(Vector3 right, Vector3 back, Vector3 direction, float power, float maxSpeed, bool inAir)
    {
        if (!useStabiliing) return;
        Vector3 axis = direction.normalized;
        float tilt = Vector3.Dot(Vector3.Cross(Vector3.Cross(right, back), Vector3.up), axis);
        float change = Mathf.Clamp(tilt * maxSpeed, -maxSpeed, maxSpeed) - Vector3.Dot(rigid.angularVelocity, axis);
        rigid.angularVelocity += axis * change * (inAir ? 1f : Mathf.Clamp01(power));
    }

    void OnCollisionEnter(Collision col)
    {
        if (IsGround(col)) _groundContacts++;
    }

    void OnCollisionExit(Collision col)
    {
        if (IsGround(col) && _groundContacts > 0) _groundContacts--;
    }

    bool IsGround(Collision col)
    {
        return GroundObjects == null || GroundObjects.Length == 0 || Array.IndexOf(GroundObjects, LayerMask.LayerToName(col.gameObject.layer)) >= 0;
    }
}
