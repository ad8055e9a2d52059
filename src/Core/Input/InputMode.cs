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

        public void mouseDown(InputManager.MouseFunction flags) { throw new NotImplementedException(); }

        public void mouseWheel(int delta) { throw new NotImplementedException(); }

        public void MiddleMouseDown() { throw new NotImplementedException(); }

        public void ExecuteOrder(Orders.Order order) { throw new NotImplementedException(); }
    }
}
