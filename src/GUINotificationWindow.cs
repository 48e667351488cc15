/*
 * Notification popup that any of its buttons hides. OnEnable and OnDisable pair up to register and
 * remove the back-button action, and to block and unblock the cross menu when one exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUINotificationWindow : MonoBehaviour
{
    public Button okButton;

    public Button closeButton;

    public Button closeButtonTab;

    void Start()
    {
        if (okButton != null)
        {
            okButton.onClick.AddListener(() =>
            {
                OnClose();
            });
        }

        if (closeButton != null)
        {
            closeButton.onClick.AddListener(() =>
            {
                OnClose();
            });
        }

        // Unlike the other two buttons, the tab close button is required, and a null here throws
        // in Start.
        closeButtonTab.onClick.AddListener(() =>
        {
            OnClose();
        });
    }

    void OnClose()
    {
        this.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        MANInputBackManager.Instance.RegisterAction(OnClose);
        if (LogicCrossMenu.Instance != null)
        {
            LogicCrossMenu.Instance.Block();
        }
    }

    /// <summary>
    /// Cleanup lives here, so hiding the object by any route releases the back action and the menu
    /// block.
    /// </summary>
    void OnDisable()
    {
        MANInputBackManager.Instance.DestroyLast(OnClose);
        if (LogicCrossMenu.Instance != null)
        {
            LogicCrossMenu.Instance.UnBlock();
        }
    }
}
