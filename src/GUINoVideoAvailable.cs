/*
 * Popup for when a video is not available. Open shows it with either the take button or the
 * try-again button. Enabling it registers Close with the back-input manager. Close, take and the
 * back input all run Close, which unregisters, hides the popup and fires onClose. Try-again only
 * fires onTryAgain and leaves the popup open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUINoVideoAvailable : MonoBehaviour
{
    public Action onClose;
    public Action onTryAgain;
    public Button close;
    public Button take;
    public Button tryAgainButton;
    private bool _withTryAgain;

    private void OnEnable()
    {
        MANInputBackManager.Instance.RegisterAction(Close);
    }
    private void Start()
    {
        close.onClick.AddListener(Close);
        take.onClick.AddListener(Close);
        tryAgainButton.onClick.AddListener(SetTryAgain);
    }

    public void Open(bool withTryAgain)
    {
        gameObject.SetActive(true);
        // The take and try-again buttons are never shown together.
        take.gameObject.SetActive(!withTryAgain);
        tryAgainButton.gameObject.SetActive(withTryAgain);
    }

    private void SetTryAgain()
    {
        if (onTryAgain != null)
            onTryAgain();
    }

    private void Close()
    {
        MANInputBackManager.Instance.DestroyLast(Close);
        gameObject.SetActive(false);
        if (onClose != null)
            onClose();
    }

    public bool ActiveWindow
    {
        get { return gameObject.activeSelf; }
        set
        {
            // Hiding through this property unregisters Close but does not fire onClose.
            if (!value)
                MANInputBackManager.Instance.DestroyLast(Close);
            gameObject.SetActive(value);
        }
    }
}
