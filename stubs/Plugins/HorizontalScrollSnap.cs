// Stands in for the project's copy of Unity UI Extensions' HorizontalScrollSnap (global namespace): the
// icons stand side by side along x under ScreenContainer, one screen each; a drag ends on the nearest
// screen and the container eases to the current screen.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Implements none of the EventSystems drag handler interfaces, so the event system never calls
/// OnBeginDrag, OnDrag or OnEndDrag here, unlike a snap scroller driven by pointer events. With no
/// ScrollRect, the container moves only through Update's easing, Init and SetPositionImmediate.
/// </summary>
public class HorizontalScrollSnap : MonoBehaviour
{
    public Transform ScreenContainer;
    public float spacing = 10f;
    public float snapSpeed = 10f;
    public bool blockChange;
    public Transform[] Icos = new Transform[0];
    public Action<int> OnChange;
    public Action<int> OnChangeImmediate;

    private int current;
    private bool dragging;

    private void Awake()
    {
        if (ScreenContainer == null)
            ScreenContainer = transform;
    }

    public GameObject AddIco(GameObject ico, float scale)
    {
        Transform t = ico.transform;
        t.SetParent(ScreenContainer, false);
        t.localPosition = new Vector3(Icos.Length * spacing, 0f, 0f);
        t.localScale *= scale;
        Array.Resize(ref Icos, Icos.Length + 1);
        Icos[Icos.Length - 1] = t;
        return ico;
    }

    public void Init()
    {
        current = Mathf.Clamp(current, 0, Mathf.Max(0, Icos.Length - 1));
        ScreenContainer.localPosition = ScreenPosition(current);
    }

    public int CurrentScreen()
    {
        return current;
    }

    public void SetPositionImmediate(int screen)
    {
        current = Mathf.Clamp(screen, 0, Mathf.Max(0, Icos.Length - 1));
        ScreenContainer.localPosition = ScreenPosition(current);
        if (OnChangeImmediate != null)
            OnChangeImmediate(current);
        if (OnChange != null)
            OnChange(current);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        dragging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        if (blockChange || Icos.Length == 0)
            return;
        int screen = Mathf.Clamp(Mathf.RoundToInt(-ScreenContainer.localPosition.x / spacing), 0, Icos.Length - 1);
        if (screen != current)
        {
            current = screen;
            if (OnChange != null)
                OnChange(current);
        }
    }

    private void Update()
    {
        if (!dragging)
            ScreenContainer.localPosition = Vector3.Lerp(ScreenContainer.localPosition, ScreenPosition(current),
                Time.unscaledDeltaTime * snapSpeed);
    }

    private Vector3 ScreenPosition(int screen)
    {
        Vector3 position = ScreenContainer.localPosition;
        position.x = -screen * spacing;
        return position;
    }
}
