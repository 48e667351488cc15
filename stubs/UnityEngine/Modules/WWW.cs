// Stand-in for UnityEngine.WWW: only the URL escaping that src uses; no network.
namespace UnityEngine
{
    public class WWW
    {
        public static string EscapeURL(string s) { return System.Uri.EscapeDataString(s); }
    }
}
