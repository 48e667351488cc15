/*
 * Keeps a scene-wide singleton that builds shadow receivers for projectors. Each call creates a
 * new object with a MeshShadowReceiver tied to the given projector and to the shared meshTree and
 * root set in the inspector. The object goes on the Water layer and gets its own copy of
 * inviseMaterial.
 */
using UnityEngine;
using FastShadowReceiver;

public class MANShadowProjectionManager : MonoBehaviour {
    
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before the first Awake and after
    /// destruction; a later manager's Awake replaces an earlier one.
    /// </summary>
    private static MANShadowProjectionManager _instance;
    public static MANShadowProjectionManager Instance { get { return _instance; } }

    [SerializeField]
    public MeshTree meshTree;

    [SerializeField]
    public Transform root;

    [SerializeField]
    private Material inviseMaterial;

    public MeshShadowReceiver CreateProjectionReceiver(Projector projector)
    {
        GameObject receiverObj = new GameObject("__ShadowReceiver");
        MeshShadowReceiver receiver = receiverObj.AddComponent<MeshShadowReceiver>();
        receiver.unityProjector = projector;
        receiver.meshTree = meshTree;
        receiver.meshTransform = root;
        receiver.updateOnlyWhenProjectorMoved = true;
        receiver.multiThreadEnabled = true;
        receiver.cullBackFace = true;
        receiver.predictEnabled = true;
        receiver.gameObject.layer = LayerMask.NameToLayer("Water");

        int ignoreLayersMask = LayerMask.GetMask("Water", "Obs", "Nothing");
        // Inverting the mask makes the projector ignore every layer except Water, Obs and Nothing,
        // which includes the receiver's own Water layer.
        projector.ignoreLayers = ~ignoreLayersMask;

        // A new Material built from inviseMaterial gives each receiver a copy, so changing one
        // receiver's material leaves the asset and other receivers untouched.
        receiverObj.GetComponent<MeshRenderer>().sharedMaterial = new Material(inviseMaterial);
        receiverObj.layer = LayerMask.NameToLayer("Water");

        return receiver;
    }

    void Awake()
    {
        _instance = this;
    }
    void OnDestroy()
    {
        _instance = null;
    }
}
