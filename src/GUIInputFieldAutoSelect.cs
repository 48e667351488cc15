/*
 * Each time this object is enabled, selects its input field and moves the caret through
 * SelectAndMoveCaret(2).
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIInputFieldAutoSelect : MonoBehaviour
{

    [SerializeField]
    private CustomInputField content;

    void OnEnable()
    {
        content.SelectAndMoveCaret(2);
    }

}
