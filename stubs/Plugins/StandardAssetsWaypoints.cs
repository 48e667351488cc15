// Stands in for Unity Standard Assets' waypoint scripts (UnityStandardAssets.Utility). A circuit is an
// open route through its waypoints (the waypoints list, else its children, in order); the tracker
// measures how far along the route its object has got and keeps a target lookAhead further on.
using System;
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class WaypointCircuit : MonoBehaviour
    {
        public Transform[] waypoints;

        public float FullDistance
        {
            get
            {
                Vector3[] points = Points();
                float distance = 0f;
                for (int i = 1; i < points.Length; i++)
                    distance += Vector3.Distance(points[i - 1], points[i]);
                return distance;
            }
        }

        internal Vector3 GetRoutePoint(float distance)
        {
            Vector3[] points = Points();
            for (int i = 1; i < points.Length; i++)
            {
                float length = Vector3.Distance(points[i - 1], points[i]);
                // Waypoints are joined by straight lines here, and a distance past the end stops
                // at the last point. The Standard Assets circuit smooths the route and wraps the
                // distance round its closed loop.
                if (distance <= length)
                    return Vector3.Lerp(points[i - 1], points[i], length > 0f ? distance / length : 1f);
                distance -= length;
            }
            return points.Length > 0 ? points[points.Length - 1] : transform.position;
        }

        // Route distance of the route point nearest to position.
        internal float GetRouteDistance(Vector3 position)
        {
            Vector3[] points = Points();
            float nearest = float.MaxValue, result = 0f, walked = 0f;
            for (int i = 1; i < points.Length; i++)
            {
                Vector3 segment = points[i] - points[i - 1];
                float length = segment.magnitude;
                float along = length > 0f ? Mathf.Clamp(Vector3.Dot(position - points[i - 1], segment) / length, 0f, length) : 0f;
                float gap = Vector3.Distance(position, points[i - 1] + segment.normalized * along);
                if (gap < nearest)
                {
                    nearest = gap;
                    result = walked + along;
                }
                walked += length;
            }
            return result;
        }

        private Vector3[] Points()
        {
            if (waypoints != null && waypoints.Length > 0)
                return Array.ConvertAll(waypoints, w => w.position);
            Vector3[] points = new Vector3[transform.childCount];
            for (int i = 0; i < points.Length; i++)
                points[i] = transform.GetChild(i).position;
            return points;
        }
    }

    public class WaypointProgressTracker : MonoBehaviour
    {
        public WaypointCircuit circuit;
        public float lookAhead = 5f;
        public Transform target;

        public float ProgressDistance { get; private set; }

        public void Reset()
        {
            ProgressDistance = 0f;
            if (target == null)
                target = new GameObject(name + " Waypoint Target").transform;
            if (circuit != null)
                target.position = circuit.GetRoutePoint(lookAhead);
        }

        private void Update()
        {
            if (circuit == null || target == null)
                return;
            // Max keeps progress from ever going back. Moving backwards, or coming nearer to an
            // earlier segment, leaves the target where it was.
            ProgressDistance = Mathf.Max(ProgressDistance, circuit.GetRouteDistance(transform.position));
            target.position = circuit.GetRoutePoint(ProgressDistance + lookAhead);
        }
    }
}
