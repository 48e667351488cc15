// Stand-in for Unity's physics: rigidbodies and colliders hold their values (no simulation step); the forces change
// the velocities as one physics step would; the queries answer from the colliders' world bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        public Vector3 centerOfMass;
        public float maxAngularVelocity = 7f;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// The transform moves at once. Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public void Sleep() { velocity = angularVelocity = Vector3.zero; }
        public void WakeUp() { }

        Vector3 Change(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return force * (Time.fixedDeltaTime / mass);
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / mass;
                default: return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) velocity += Change(force, mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }

        // The inertia is taken as the mass on every axis.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            angularVelocity += Change(torque, mode);
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * torque, mode); }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - (this.position + rotation * centerOfMass), force), mode);
        }

        // The force falls off linearly to 0 at radius; the direction's start is moved down by upwardsModifier.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 toBody = position - explosionPosition;
            float distance = toBody.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 dir = (position - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            AddForce(dir * explosionForce * scale, mode);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public Bounds bounds { get { return WorldBounds(LocalSize()); } }

        protected virtual Vector3 LocalSize() { return Vector3.zero; }

        // The world axis-aligned box around a local box of this size at center.
        Bounds WorldBounds(Vector3 size)
        {
            Quaternion r = transform.rotation;
            Vector3 e = Vector3.Scale(size * 0.5f, transform.lossyScale);
            Vector3 ex = Abs(r * new Vector3(e.x, 0f, 0f)), ey = Abs(r * new Vector3(0f, e.y, 0f)), ez = Abs(r * new Vector3(0f, 0f, e.z));
            Vector3 c = transform.position + r * Vector3.Scale(center, transform.lossyScale);
            return new Bounds(c, (ex + ey + ez) * 2f);
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        protected override Vector3 LocalSize() { return size; }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        protected override Vector3 LocalSize() { return Vector3.one * radius * 2f; }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;

        protected override Vector3 LocalSize() { return new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f); }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        protected override Vector3 LocalSize() { return sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero; }
    }

    public struct WheelFrictionCurve
    {
        public float stiffness;
    }

    // No simulation: rpm stays 0 and the wheel touches no ground.
    public class WheelCollider : Collider
    {
        public float radius = 0.5f;
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1f };

        public float rpm { get { return 0f; } }
        public bool isGrounded { get { return false; } }

        protected override Vector3 LocalSize() { return new Vector3(0f, radius * 2f, radius * 2f); }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            // This gives the collider's own transform. Unity's pose is placed at the suspension's
            // current extension and turned by steerAngle and the wheel's spin.
            pos = transform.position;
            quat = transform.rotation;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    // Made by whoever reports a collision (a host or a test); the properties are settable for that.
    public class Collision
    {
        public Collider collider { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];

        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null; } }
        public GameObject gameObject { get { return transform != null ? transform.gameObject : null; } }
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
                    yield return c;
        }

        // Every collider whose bounds come within radius of position.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> result = new List<Collider>();
            // Each collider counts if the closest point of its world axis-aligned box lies within
            // radius. Unity tests the collider's real shape, so a sphere or rotated box can count
            // here while Unity would miss it.
            foreach (Collider c in Colliders(layerMask))
                if ((c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) result.Add(c);
            return result.ToArray();
        }

        // The nearest collider bounds hit by the ray within maxDistance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Ray ray = new Ray(origin, direction);
            bool found = false;
            // Rays are tested against each collider's world axis-aligned box, not its shape. For
            // example, a ray aimed at a corner of a sphere's box hits here where Unity's ray would
            // pass by. The normal is always a box axis.
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                float d;
                if (!b.IntersectRay(ray, out d) || d > maxDistance || (found && d >= hitInfo.distance)) continue;
                found = true;
                Vector3 p = ray.GetPoint(d);
                hitInfo = new RaycastHit { point = p, distance = d, collider = c, normal = FaceNormal(b, p) };
            }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
        }

        // The normal of the box face nearest to a point on the box.
        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 d = p - b.center, e = b.extents;
            float fx = e.x > 0f ? Math.Abs(d.x) / e.x : 0f, fy = e.y > 0f ? Math.Abs(d.y) / e.y : 0f, fz = e.z > 0f ? Math.Abs(d.z) / e.z : 0f;
            if (fx >= fy && fx >= fz) return new Vector3(Math.Sign(d.x), 0f, 0f);
            return fy >= fz ? new Vector3(0f, Math.Sign(d.y), 0f) : new Vector3(0f, 0f, Math.Sign(d.z));
        }
    }
}
