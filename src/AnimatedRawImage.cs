/*
 * Shows textures in a RawImage and, when given several, cycles through them with a diagonal wipe.
 * SetAnimatedTextures copies the first texture into a texture the component owns, stores the array
 * and restarts the Animating coroutine. Animating moves to the next index, picks a random corner
 * and runs Diagonalic, which copies the next image's pixels diagonal by diagonal into the owned
 * texture, then pauses half a second. The owned copy is destroyed when it is replaced and in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(RawImage))]
public class AnimatedRawImage : MonoBehaviour
{
    public enum AnimType { BottomLeft, BottomRight, TopLeft, TopRight}

    RawImage rawImage;
    Texture2D texture;
    Texture2D[] textures;
    /// <summary>
    /// Starts at −1 so the first increment in Animating selects index 0.
    /// </summary>
    int currentImage = -1;

    /// <summary>
    /// Reuses or adds the component and copies the source pixels into a new texture of the same
    /// size. RGB24 has no alpha channel, so transparency is dropped.
    /// </summary>
    static AnimatedRawImage SetTexture(GameObject go, Texture2D texture)
    {
        AnimatedRawImage script = go.GetComponent<AnimatedRawImage>();
        if (script == null)
        {
            script = go.AddComponent<AnimatedRawImage>();
        }
        Color32[] pixels = texture.GetPixels32();
        // The previously owned copy is destroyed before it is replaced.
        if (script.texture != null)
            Destroy(script.texture);
        script.texture = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, false);
        script.texture.SetPixels32(pixels);
        script.texture.Apply();
        script.rawImage = script.GetComponent<RawImage>();
        script.rawImage.texture = script.texture;
        return script;
    }

    public static void Delete(GameObject go)
    {
        AnimatedRawImage script = go.GetComponent<AnimatedRawImage>();
        if (script != null)
        {
            Destroy(script);
        }
        // Delete hides the object even when no component was found.
        go.SetActive(false);
    }

    public static void SetAnimatedTextures(GameObject go, params Texture2D[] textures)
    {
        // An empty array throws, because the first texture is needed for the initial copy.
        if(textures.Length == 0)
            throw new System.Exception("Array of texture must be not null!");

        AnimatedRawImage script = SetTexture(go, textures[0]);
        script.textures = textures;
        script.gameObject.SetActive(true);
        // Any running animation stops before the new array takes over.
        script.StopAllCoroutines();
        // A single texture is shown as a still image.
        if(textures.Length > 1)
            script.StartCoroutine(script.Animating());
    }

    IEnumerator Animating()
    {
        while (true)
        {
            currentImage++;
            // The index wraps; with 3 textures it goes 0, 1, 2, 0.
            if(currentImage > textures.Length - 1)
                currentImage = 0;
            // The integer overload returns 0 to 3, which covers each of the four corner types.
            AnimType type = (AnimType)Random.Range(0, 4);
            // Yielding the started coroutine waits until the whole wipe has finished.
            yield return StartCoroutine(Diagonalic(type));
            yield return StartCoroutine(Wait(0.5f));
        }
    }

    /// <summary>
    /// The wait counts down by frame time, checking once per frame.
    /// </summary>
    IEnumerator Wait(float seconds = 0.5f)
    {
        while (seconds > 0)
        {
            seconds -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator Diagonalic(AnimType type)
    {
        // Each step copies one anti-diagonal where i + j = x, starting from the chosen corner.
        for (int x = 0; x < Mathf.Max(texture.width, texture.height); x++)
        {
            for(int i = Mathf.Min(x, texture.width), j = x - i; i >= 0 && j <= texture.height; i--, j++)
            {
                texture.SetPixel(GetXPos(i, type, 0), GetYPos(j, type, 0), 
                                 textures[currentImage].GetPixel(GetXPos(i, type, 0), GetYPos(j, type, 0)));
            }
            texture.Apply();
            rawImage.texture = texture;
            // The loop yields every third diagonal, so a 256-pixel side takes about 86 frames for
            // this loop.
            if (x % 3 == 0)
                yield return new WaitForEndOfFrame();
        }
        // The second loop walks the mirrored diagonals from the opposite corner inward. For a 4×4
        // image, the first loop covers X+Y = 0..3 and this loop covers X+Y = 4..8, so the wipe
        // moves without a gap.
        for (int x = texture.width; x >= 0; x--)
        {
            for(int i = x, j = 0; i >= 0 && j <= texture.height; i--, j++)
            {
                texture.SetPixel(GetXPos(i, type, 1), GetYPos(j, type, 1),
                                 textures[currentImage].GetPixel(GetXPos(i, type, 1), GetYPos(j, type, 1)));
            }
            texture.Apply();
            rawImage.texture = texture;
            if (x % 3 == 0)
                yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// num 0 counts from the corner's own side and num 1 mirrors the count. The top types reuse
    /// their bottom counterparts (type − 2) for x.
    /// </summary>
    int GetXPos(int i, AnimType type, int num)
    {
        switch (type)
        {
            case AnimType.BottomLeft:
                return num == 0 ? i : texture.width - i;
            case AnimType.BottomRight:
                return num == 0 ? texture.width - i : i;
            case AnimType.TopLeft:
                return GetXPos(i, type - 2, num);
            case AnimType.TopRight:
                return GetXPos(i, type - 2, num);
        }
        // Reached only for values outside the four defined types.
        return 0;
    }

    int GetYPos(int j, AnimType type, int num)
    {
        switch (type)
        {
            case AnimType.BottomLeft:
                return num == 0 ? j : texture.height - j;
            case AnimType.BottomRight:
                return num == 0 ? j : texture.height - j;
            case AnimType.TopLeft:
                // The top types flip num, so their rows are counted from the top edge first.
                return GetYPos(j, type - 2, 1 - num);
            case AnimType.TopRight:
                return GetYPos(j, type - 2, 1 - num);
        }
        return 0;
    }

    /// <summary>
    /// Only the owned copy is destroyed; the textures passed in are left alone.
    /// </summary>
    void OnDestroy()
    {
        if (texture != null)
            Destroy(texture);
    }
}
