/*
 * Turns pointer presses on a turbo or brake button into one event, NewUp, carrying "Turbo" or
 * "Brake" with true on press and false on release. Nothing is raised when no handler is attached
 * or the object has another name.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonEvents : MonoBehaviour
{

    public delegate void ButtonDownAndUpTwo(string message, bool value);
    public event ButtonDownAndUpTwo NewUp;

    void Awake()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The object's name picks the message, so renaming "btn_turbo" or "btn_brake" in the scene
        // stops the event for that button.
        switch (this.gameObject.name)
        {
            case "btn_turbo":
                if (NewUp != null)
                {
                    NewUp("Turbo", true);
                }
                break;

            case "btn_brake":
                if (NewUp != null)
                {
                    NewUp("Brake", true);
                }
                break;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        switch (this.gameObject.name)
        {
            case "btn_turbo":
                if (NewUp != null)
                {
                    NewUp("Turbo", false);
                }
                break;

            case "btn_brake":
                if (NewUp != null)
                {
                    NewUp("Brake", false);
                }
                break;
        }
    }
}
