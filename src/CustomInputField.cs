/*
 * Extends InputField so a caller can ask for activation with a chosen caret position:
 * SelectAndMoveCaret stores the position and a flag, and Update activates the field on its next
 * run. When the field is selected, OnSelect starts a coroutine that makes the selection highlight
 * transparent until the end of the frame, then restores the colour and puts the caret at the
 * stored position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class CustomInputField : InputField
{
    private int _needPosition;
    private bool _needToActive;
    private bool _hideMobileToThisSelect;
    
    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);

        StartCoroutine(Selection());
    }

    /// <summary>
    /// Активировать поле ввода на следующем кадре и запомнить позицию [position]
    /// </summary>
    public void SelectAndMoveCaret(int position) 
    {
        _needToActive = true;
        _needPosition = position;
    }

    public void SetThisSelectMobileHide()
    {
        _hideMobileToThisSelect = true;
    }

    void Update() 
    {
        if (_needToActive) 
        {
            if (_hideMobileToThisSelect && !shouldHideMobileInput)
            {
                shouldHideMobileInput = _hideMobileToThisSelect;
            }

            ActivateInputField();
            
            _needToActive = false;
        }
    }

    IEnumerator Selection()
    {
        var color = base.selectionColor;
        base.selectionColor = new Color(base.selectionColor.r, base.selectionColor.g, base.selectionColor.b, 0f);
        yield return new WaitForEndOfFrame();
        base.selectionColor = color;
        base.MoveTextStart(false);
        base.caretPosition = _needPosition;
        _needPosition = 0;

        // Clears the mobile-hide request so that it applies to one selection only.
        shouldHideMobileInput =  _hideMobileToThisSelect =  false;
    }
}
