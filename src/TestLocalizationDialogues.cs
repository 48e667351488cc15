/*
 * A test screen that steps through the configured tasks and shows each one's mission name, header
 * and dialogue texts, looked up through the localization manager. Next and prev buttons move the
 * step. When a key is not found, SetText and SetHeaderName show "ERROR" and search the known keys
 * for a near match, writing any match back into the task's config entry by ref so that later
 * lookups can find it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class TestLocalizationDialogues : MonoBehaviour
{
    public Text MissionName;
    public Text dialogueName;
    public Text rewardDialogueName;
    public Text dialogue;
    public Text rewardDialogues;

    public Button next;
    public Button prev;

    public int step;

    // Use this for initialization
    public void Start()
    {
        SetStep();
        prev.onClick.AddListener(() => { SetStep(step - 1); });
        // ++step changes the field before the call, and SetStep then clamps it back into range.
        next.onClick.AddListener(() => { SetStep(++step); });

    }

    void SetStep(int i = 0)
    {
        // Keeps step inside the task array; for example, with 10 tasks, -1 becomes 0 and 12
        // becomes 9.
        step = Mathf.Clamp(i, 0, ConfigLoader.TaskRelations.tasks.Length - 1);

        MissionName.text = ConfigLoader.TaskRelations.tasks[step].name;
        dialogueName.text = rewardDialogueName.text = SetHeaderName(ref ConfigLoader.TaskRelations.tasks[step].realNameMission);

        dialogue.text = SetText(ref ConfigLoader.TaskRelations.tasks[step].dialog);
        rewardDialogues.text = SetText(ref ConfigLoader.TaskRelations.tasks[step].rewardDialog);
    }

    /// <summary>
    /// Returns the localized text or "ERROR". On a miss it tries up to four substring searches over
    /// the keys: the first half, part of the second half (only when the length is at least 8, so
    /// the length given to Substring is never negative), the first quarter, and then the first
    /// quarter of the second half. For a 12-character key these are (0,6), (6,2), (0,3) and (6,3).
    /// Substring exceptions are logged instead of thrown.
    /// </summary>
    string SetText(ref string text, bool change = true)
    {
        string retText = MANLocalizationManager.Instance.GetWord(text);
        string needText = text;
        var l = LanguageManager.Instance.GetAllKeys();

        if (string.IsNullOrEmpty(retText))
        {
            string retNewText = null;
            try
            {
                retNewText = LanguageManager.Instance.GetAllKeys().Find((w) => w.Contains(needText.Substring(0, needText.Length / 2)));
                if(string.IsNullOrEmpty(retNewText) && needText.Length >= 8)
                    retNewText = LanguageManager.Instance.GetAllKeys().Find((w) => w.Contains(needText.Substring(needText.Length / 2, (needText.Length / 2) - 4)));
                if (string.IsNullOrEmpty(retNewText))
                    retNewText = LanguageManager.Instance.GetAllKeys().Find((w) => w.Contains(needText.Substring(0, needText.Length / 4)));
                if (string.IsNullOrEmpty(retNewText))
                    retNewText = LanguageManager.Instance.GetAllKeys().Find((w) => w.Contains(needText.Substring(needText.Length / 2, needText.Length / 4)));

            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            Debug.Log(retNewText);
            retText = "ERROR";
            if (!string.IsNullOrEmpty(retNewText))
            {
                // Only the stored key is replaced; this call still returns "ERROR".
                if (change)
                    text = retNewText;
            }

        }
        return retText;
    }

    /// <summary>
    /// On a miss it searches for a key that contains the text minus its last two characters. A text
    /// shorter than two characters makes Substring throw, which is caught and logged.
    /// </summary>
    string SetHeaderName(ref string text)
    {
        string retText = MANLocalizationManager.Instance.GetWord(text);
        string needText = text;
        var l = LanguageManager.Instance.GetAllKeys();



        if (string.IsNullOrEmpty(retText))
        {
            string retNewText = null;
            try
            {
                retNewText = LanguageManager.Instance.GetAllKeys().Find((w) => w.Contains(needText.Substring(0, needText.Length - 2)));
            }
            catch (Exception)
            {
                Debug.Log("WTF");
            }

            Debug.Log(needText);

            retText = "ERROR";
            if (!string.IsNullOrEmpty(retNewText))
            {
                text = retNewText;
            }

        }
        return retText;
    }
}
