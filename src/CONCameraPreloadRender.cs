/*
 * Renders a given object once into a small offscreen texture, using a camera placed half a unit
 * above it and looking at it. Awake creates the texture and must run before PreLoadObject;
 * OnDestroy releases it.
 */
using UnityEngine;

public class CONCameraPreloadRender : MonoBehaviour
{
#pragma warning disable

    // ******************************** Variables ******************************** //

    public Camera activeCamera;
    RenderTexture _rt;

    // ******************************** Methods ******************************** //

    void Awake()
    {
        _rt = new RenderTexture(32, 32, 24);
        _rt.Create();

        activeCamera.targetTexture = _rt;
    }

    public void PreLoadObject(GameObject obj)
    {
        SnapshotObject(obj);
    }

    void SnapshotObject(GameObject obj)
    {
        Vector3 tPos = obj.transform.position;
        tPos += new Vector3(0, 0.5f, 0);
        activeCamera.transform.position = tPos;
        activeCamera.transform.LookAt(obj.transform.position);

        // Rendering goes only to the 32x32 texture, and the target is cleared afterward so the
        // camera's later renders go to the screen.
        activeCamera.targetTexture = _rt;
        activeCamera.Render();

        RenderTexture.active = _rt;
        activeCamera.targetTexture = null;
        RenderTexture.active = null;
    }

    void OnDestroy()
    {
        if (_rt != null)
        {
            _rt.Release();
            Destroy(_rt);
        }
    }
}
