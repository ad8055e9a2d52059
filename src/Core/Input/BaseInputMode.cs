using System;

namespace GalsaNia.BW.Game.Core.Input
{
    public class BaseInputMode : InputMode
    {
        protected BaseInputMode()
        {
        }

        public BaseInputMode(Map map)
        {
            this.map = map;
        }

        public Units.Unit mouseOverUnit { get; set; }
        public Hex mouseOverHex { get; set; }
        public Map map { get; set; }

        public override void Start(Hex mouseOverHex) { throw new NotImplementedException(); }

        protected virtual void update() { throw new NotImplementedException(); }

        public override void mouseUp(InputManager.MouseFunction button) { throw new NotImplementedException(); }

        public override void Stop() { throw new NotImplementedException(); }
    }
}
