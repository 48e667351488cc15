/*
 * A Button that also counts as pressed when the pointer enters it while the left mouse button is
 * held. Entering raises onDown once, and Update then raises onPress every frame until the pointer
 * leaves or the button is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUIButtonSelect : Button
{

    public delegate void OnPress();
    public event OnPress onPress;

    public event OnPress onDown;

    bool press;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        if (Input.GetMouseButton(0))
        {
            Clicked(eventData);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        press = false;
    }

    void Clicked(PointerEventData eventData)
    {
        press = true;
        if (onDown != null)
            onDown();
    }

    void Update()
    {
        if (press && !Input.GetMouseButton(0))
            press = false;
        if (press)
            if (onPress != null)
                onPress();
    }


}
