/*
 * A button of a ModalWindow: its label and the action run when it is pressed.
 */
using System;

namespace Lorvizo.DebugModule
{
    public class ButtonInfo
    {
        public string name;
        public Action action;

        public ButtonInfo(string name, Action action)
        {
            this.name = name;
            this.action = action;
        }

        public void Invoke()
        {
            if (action != null) action();
        }
    }
}
