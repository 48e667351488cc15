/*
 * Drives a demo wheel from the arrow keys by adding torque about its local X axis. It also passes
 * the wheel's spin rate to a motion-vector material as a clamped value.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    /// <summary>
    /// Used both as the rigidbody's spin cap and as the divisor that maps spin to a -1..1 range.
    /// </summary>
    private const float AngularVelocity = 100f;
    private const float MotionLimitCorrection = 0.25f;

    // Editor Parameters
    public float acceleration;

    // Object References
    public Renderer motionVectorRenderer;
    Rigidbody m_Rigidbody;

    // Start is called before the first frame update
    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raising the cap lets the wheel spin up to 100 rad/s, which keeps the normalised value
        // within -1..1.
        m_Rigidbody.maxAngularVelocity = AngularVelocity;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            // Up and Down push opposite ways around local X. The torque uses
            // ForceMode.Acceleration, so the result does not depend on the wheel's mass.
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }

        // Negated so that forward spin from the Up key is positive. For example, an X angular
        // velocity of -50 gives 0.5, which the clamp below cuts to 0.25.
        float angularVelocity = -m_Rigidbody.angularVelocity.x / AngularVelocity;

        if (motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(angularVelocity, -MotionLimitCorrection, MotionLimitCorrection));
        }
    }

    static class Uniforms
    {
        /// <summary>
        /// The shader property ID is looked up once and reused, so each frame does not hash the
        /// property name again.
        /// </summary>
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}
