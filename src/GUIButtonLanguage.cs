/*
 * Makes a button save its configured language through the localization manager when clicked, using
 * the Button on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

[RequireComponent(typeof(Button))]
public class GUIButtonLanguage : MonoBehaviour {

    public string language;

	// Use this for initialization
	void Start () {
        var btn = GetComponent<Button>();

        btn.onClick.AddListener(() => MANLocalizationManager.Instance.SaveNextAvailableLanguage(language));
    }
}
