/*
 * Hooks a click sound onto a button according to two flags. With neither flag set, the button
 * plays the ordinary button sound; otherwise a plus or minus click is reported to MusicManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButtonComponent : MonoBehaviour
{
    public Button btn;

    public bool btnMinus;
    public bool btnPlus;

    void Awake()
    {
        if (btn == null)
        {
            btn = GetComponent<Button>();
        }
        if (!btnMinus && !btnPlus)  // обычная кнопка
        {
            btn.onClick.AddListener(() =>
                {
                   MusicManager.SetButtonMusic();
                });
        }
        else
        {
            // If both flags are ticked, the plus branch wins and btnMinus is ignored.
            if (btnPlus)
            {
                btn.onClick.AddListener(() =>
                {
                    MusicManager.SeIsClickButtonPlus(true);
                });
            }
            else
            {
                btn.onClick.AddListener(() =>
                {
                    MusicManager.SeIsClickButtonPlus(false);
                });
            }

        }
    }
}
