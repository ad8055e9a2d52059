using System;

namespace GalsaNia.BW.Game.Core.Input
{
    public abstract class InputMode
    {
        public InputManager Manager { get; set; }
        public Orders.OrderDispatcher OrderDispatcher { get; set; }

        public virtual void mouseUp(InputManager.MouseFunction button) { }

        public virtual void Start(Hex mouseOverHex) { }

        public virtual void Stop() { }

        public virtual void setMouseOverHex(Hex mouseOverHex) { }

        // Modes act on the release; a press alone does nothing.
        public void mouseDown(InputManager.MouseFunction flags) { }

        // The wheel moves the camera, which is the view's part.
        public void mouseWheel(int delta) { }

        public void MiddleMouseDown() { }

        // An order from the UI (a popup menu entry, a hotkey) goes to the dispatcher as it is.
        public void ExecuteOrder(Orders.Order order)
        {
            OrderDispatcher.Queue(order);
        }
    }
}
