/*
 * Calls MusicManager.OnBayShop(0) on each click of btn, which falls back to this object's Button
 * when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundBayButtonComponent : MonoBehaviour
{
    public Button btn;

    void Start()
    {
        if (btn == null)
        {
            btn = GetComponent<Button>();
        }
        btn.onClick.AddListener(() =>
        {
            MusicManager.OnBayShop(0);
        });
    }
}
