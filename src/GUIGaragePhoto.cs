using UnityEngine;
using UnityEngine.UI;

public class GUIGaragePhoto : MonoBehaviour
{
    public GUIGarageRenderTexture render;
    private RawImage image;

    // Use this for initialization
    void Start()
    {
        image = GetComponent<RawImage>();
    }

    // Update is called once per frame
    void Update()
    {
        image.texture = render.texture;
    }
}
