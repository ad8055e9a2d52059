namespace GalsaNia.BW.Game.Core.Input
{
    public class BaseInputMode : InputMode
    {
        public BaseInputMode(Map map) { }

        public virtual void Start(Hex mouseOverHex) { }

        protected virtual void update() { }

        public virtual void mouseUp(InputManager.MouseFunction button) { }

        public virtual void Stop() { }

        public Units.Unit mouseOverUnit { get; set; }
        public Hex mouseOverHex { get; set; }
        public Map map { get; set; }
        protected BaseInputMode() { }
    }
}
