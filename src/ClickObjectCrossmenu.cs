/*
 * Sends a click on this object to LogicCrossMenu as a clicked event, unless the pointer dragged
 * too long first. Drag time builds up through ClickHandlerDrag and goes back to zero only on
 * pointer exit. In Awake, _object defaults to this GameObject.
 */
using UnityEngine;

public class ClickObjectCrossmenu : MonoBehaviour
{
    public GameObject _object;
    private float TimeLocalDrag;
    public float TimeDeltaDrag = 0.1f;
    LogicCrossMenu.EventTouchAction typeClick = LogicCrossMenu.EventTouchAction.clicked;


    public void Awake()
    {
        if (_object == null)
        {
            _object = gameObject;
        }
    }
    public void ClickHandlerTouchObject()
    {
        // Drag time is a sum of frame deltas, so with the default 0.1 s a drag lasting several
        // frames blocks the click.
        if (TimeLocalDrag > TimeDeltaDrag)
        {
            return;
        }

        LogicCrossMenu.Instance.LogicCrossMenu_EventTouch(LogicCrossMenu.EventTouchAction.clicked, _object);


    }

    public void ClickHandlerDrag()
    {
        TimeLocalDrag += Time.deltaTime;
    }

    public void ClickHandlerPointExit()
    {
        TimeLocalDrag = 0;
    }
}
