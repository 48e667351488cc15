/*
 * A popup that Init opens and that any of its three buttons or the back action closes. Init pushes
 * Close onto the back-input stack, and Close pops that entry before hiding the window.
 */
using SmartLocalization;

using UnityEngine;
using UnityEngine.UI;

public class GUIRestoreSuccess : MonoBehaviour
{
    [SerializeField]
    private Button _closeTint;
    [SerializeField]
    private Button _close;
    [SerializeField]
    private Button _success;

    private void Awake()
    {
        _close.onClick.AddListener(() => Close());
        _closeTint.onClick.AddListener(() => Close());
        _success.onClick.AddListener(() => Close());
    }

    public void Init()
    {
        // Because of this guard, a second Init while the popup is open cannot register Close
        // twice.
        if (gameObject.activeSelf)
            return;
        
        MANInputBackManager.Instance.RegisterAction(Close);
        gameObject.SetActive(true);
    }

    public void Close()
    {
        MANInputBackManager.Instance.DestroyLast(Close);
        gameObject.SetActive(false);
    }
}
