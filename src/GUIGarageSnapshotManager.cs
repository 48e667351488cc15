/*
 * Wires the capture button to a coroutine that enables the photo camera for one frame, waits for
 * the end of that frame, disables it again, then shows the photo window and calls its SetCapture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIGarageSnapshotManager : MonoBehaviour
{
    public Camera photoCam;
    public Button captureButton;
    public GUIPhotoWindow photoWindow;

    // Use this for initialization
    private void Start()
    {
        captureButton.onClick.AddListener(() =>
        {
            ClickedCapture();
        });
    }

    private void ClickedCapture()
    {
        StartCoroutine(SetPhoto());
    }

    private IEnumerator SetPhoto()
    {
        photoCam.gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        photoCam.gameObject.SetActive(false);
        photoWindow.gameObject.SetActive(true);
        photoWindow.SetCapture();
    }
}
