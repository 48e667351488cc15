/*
 * At Start, when both the projector and MANShadowProjectionManager exist, asks the manager for a
 * shadow receiver for the projector. It then mirrors this object's enabled state onto the
 * receiver's GameObject.
 */
using UnityEngine;

public class ACTProjectorReceiver : MonoBehaviour
{
    public Projector projector;

    FastShadowReceiver.MeshShadowReceiver receiver;

    // Use this for initialization
    void Start()
    {
        CreateProjector();
    }

    public void CreateProjector()
    {
        if (projector && MANShadowProjectionManager.Instance)
        {
            receiver = MANShadowProjectionManager.Instance.CreateProjectionReceiver(projector);
        }
    }

    void OnDestroy()
    {
        // Destroy on a component removes only the receiver component, not its GameObject.
        if (receiver != null)
            Destroy(receiver);
    }

    void OnDisable()
    {
        if (receiver != null)
            receiver.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        if (receiver != null)
            receiver.gameObject.SetActive(true);
    }

}
