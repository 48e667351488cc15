// Stands in for GraphicsUtils of Unity's Post-Processing Stack v1 (only Destroy, which MaterialFactory calls).
namespace UnityEngine.PostProcessing
{
    public static class GraphicsUtils
    {
        public static void Destroy(Object obj)
        {
            if (obj != null)
                Object.Destroy(obj);
        }
    }
}
