/*
 * While this object is enabled, every other enabled Camera in the scene is switched off, and on
 * disable they are switched back on. The camera left running is the parent Canvas's world camera,
 * and only when that canvas renders in ScreenSpaceCamera mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIOtherCameraDeactivator : MonoBehaviour
{
    Canvas _parentCanvas;
    Camera _locateCamera;
    Stack<Camera> _disabledCameras = new Stack<Camera>();
    Stack<Canvas> _disabledCanvas = new Stack<Canvas>();

    void Awake()
    {
        _parentCanvas = transform.GetComponentInParent<Canvas>();
    }

    void OnEnable()
    {
        if (_parentCanvas != null && _parentCanvas.renderMode == RenderMode.ScreenSpaceCamera)
        {
            _locateCamera = _parentCanvas.worldCamera;
        }

        DisableObjects<Camera>(_locateCamera, _disabledCameras);
    }

    /// <summary>
    /// Pushes each enabled T except original onto the stack and disables it, so OnDisable
    /// re-enables exactly those objects and not ones that were already off.
    /// </summary>
    void DisableObjects<T>(T original, Stack<T> disabled) where T : Behaviour
    {
        var objects = GameObject.FindObjectsOfType<T>();
        for (int i = 0; i < objects.Length; i++)
        {
            if (objects[i].enabled)
            {
                if (objects[i] != original)
                {
                    disabled.Push(objects[i]);
                    objects[i].enabled = false;
                }
            }
        }
    }


    void OnDisable()
    {
        while (_disabledCameras.Count > 0)
        {
            _disabledCameras.Pop().enabled = true;
        }
        while (_disabledCanvas.Count > 0)
        {
            _disabledCanvas.Pop().enabled = true;
        }
    }
}
