// Stands in for TextMesh Pro (namespace TMPro) as the sample Benchmark03 uses it: text components that
// hold their values and draw nothing.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Center
    }

    public class TMP_Text : MonoBehaviour
    {
        public string text;
        public float fontSize;
        public Color color;
        public TextAlignmentOptions alignment;
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
