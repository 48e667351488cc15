/*
 * Abstract base that adds vehicle tuning data and scene references on top of Car2DControllerBase,
 * and declares no methods of its own.
 */
using UnityEngine;
using Lorvizo.Car2D;

public abstract class VehicleSettings : Car2DControllerBase
{
    public bool _hideFlag = false;
    public float health;
    public WheelCollider[] wheels;
    public GameObject[] graphWheels;
    public GameObject Weapon;
    public GameObject WeaponChild;
    public Rigidbody rigid;
    public Transform mainGraphics;
    public Vector3 centerOfMass;
    public float speed = 0;
    public float coolDown;
    public float acceleration;
    public bool hasNOS = false;
    public float NOSAddSpeed = 0;
    /// <summary>
    /// Range only limits the inspector slider to 0 to 500; values set from code are not clamped.
    /// </summary>
    [Range(0f, 500)]
    public float rotationAcceleration;
    public float mass;
    public float backCoofSpeed = 1;
    public string[] GroundObjects;

    public ParticleEmitt TurboGraphics;

}
