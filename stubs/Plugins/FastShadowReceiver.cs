// Stands in for Fast Shadow Receiver (namespace FastShadowReceiver): the receiver keeps its settings and
// the MeshRenderer it draws with; no shadow mesh is built.
using UnityEngine;

namespace FastShadowReceiver
{
    public class MeshTree : ScriptableObject
    {
    }

    public class MeshShadowReceiver : MonoBehaviour
    {
        public Projector unityProjector;
        public MeshTree meshTree;
        public Transform meshTransform;
        public bool updateOnlyWhenProjectorMoved;
        public bool multiThreadEnabled;
        public bool cullBackFace;
        public bool predictEnabled;

        private void Awake()
        {
            if (GetComponent<MeshRenderer>() == null)
                gameObject.AddComponent<MeshRenderer>();
        }
    }
}
