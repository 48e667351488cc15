/*
 * Copies each camera frame into a texture, created on first use at the source's size, then passes
 * the frame on unchanged.
 */
using UnityEngine;

public class GUIGarageRenderTexture : MonoBehaviour
{
    public RenderTexture texture;

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (texture == null)
            texture = new RenderTexture(source.width, source.height, source.depth, source.format);
        Graphics.Blit(source, texture);
        Graphics.Blit(source, destination);
    }
}
