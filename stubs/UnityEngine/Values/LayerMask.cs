// Stand-in for UnityEngine.LayerMask over a fixed table: Unity's built-in layers and the layer names src/ uses.
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Unity has 32 layers; indices past this table give "" here, as Unity does for an unnamed
        /// layer.
        /// </summary>
        static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "Enemy", "Support", "Ground", "Obs", "Decor", "Bullet_Player", "Bullet_Enemy", "Nothing"
        };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return System.Array.IndexOf(s_Names, layerName);
        }

        public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
