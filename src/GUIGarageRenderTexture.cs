using UnityEngine;

public class GUIGarageRenderTexture : MonoBehaviour
{
    public RenderTexture texture;

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        texture = source;
    }
}
