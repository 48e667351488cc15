/*
 * Steers a vehicle toward the target of a waypoint tracker at full throttle each frame. The
 * steering vector is perpendicular to the direction to the target, and the target's Z becomes the
 * vehicle's target lane.
 */
using UnityEngine;
using UnityStandardAssets.Utility;

[RequireComponent(typeof(CONVehicleController))]
public class CONEnemyControllerWaypoint : MonoBehaviour
{
    public WaypointProgressTracker waypoint;


    private CONVehicleController Vehicle;

    void Awake()
    {
        Vehicle = GetComponent<CONVehicleController>();     
    }

    public void Update()
    {
        Vector3 dir = waypoint.target.transform.position - transform.position;
        // Down × dir gives a horizontal vector perpendicular to dir; for dir (1,0,0) it is
        // (0,0,1).
        Vector3 stabilRotEuler = Vector3.Cross(Vector3.down,dir.normalized);
        Vehicle.useStabilizingZ = false;
        Vehicle.DirVectored = stabilRotEuler;
        Vehicle.targetZPosition = waypoint.target.transform.position.z;
        Vehicle.Accelerate(1f);
    }
}
