/*
 * Adds a click listener calling MusicManager.SetStartUpgrade; btn defaults to this object's Button
 * when left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundStartUpgradeComponent : MonoBehaviour
{
    public Button btn;

    void Awake()
    {
        if (btn == null)
        {
            btn = GetComponent<Button>();
        }
        btn.onClick.AddListener(() =>
        {
            MusicManager.SetStartUpgrade();
        });
    }
}
