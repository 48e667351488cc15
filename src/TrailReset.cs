/*
 * Clears the TrailRenderer's points on enable and on disable, in edit mode too. A re-enabled
 * object then does not draw a streak from where it was before.
 */
using UnityEngine;


[RequireComponent(typeof(TrailRenderer))]
[ExecuteInEditMode]
public class TrailReset : MonoBehaviour
{
	[SerializeField]
	TrailRenderer trail;
	
	void Awake()
	{
		// The serialized reference is used if set; otherwise the required TrailRenderer on this
		// object is fetched here, since Awake runs before OnEnable.
		if (trail == null) {
			trail = GetComponent<TrailRenderer>();
		}
	}
	
	void OnDisable ()
	{
		trail.Clear ();
	}
	
	void OnEnable ()
	{
		trail.Clear ();
	}
}
