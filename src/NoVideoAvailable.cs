/*
 * Hides the no-video panel. Hide finds the GameObject named NoVideoPanel and deactivates it, and
 * the close button, wired only while enabled, deactivates this component's own object.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoVideoAvailable : MonoBehaviour {

    public Button buttonCloseNoVideo;

    public static void Show()
    {
    }

    public static void Hide()
    {
        GameObject window = GameObject.Find("NoVideoPanel");
        if (window)
        {
            window.SetActive(false);
        }
    }

    void OnEnable()
    {
        buttonCloseNoVideo.onClick.AddListener(ClosePanel);
    }
    void OnDisable()
    {
        // Removes every listener on the button, including any added elsewhere.
        buttonCloseNoVideo.onClick.RemoveAllListeners();
    }
    void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
