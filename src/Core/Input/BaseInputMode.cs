using System;

namespace GalsaNia.BW.Game.Core.Input
{
    /// <summary>
    /// Tracks the hex under the pointer and the unit on it; a release selects that hex.
    /// </summary>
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

        public override void Start(Hex mouseOverHex)
        {
            setMouseOverHex(mouseOverHex);
        }

        public override void setMouseOverHex(Hex mouseOverHex)
        {
            this.mouseOverHex = mouseOverHex;
            mouseOverUnit = mouseOverHex != null && map.IsOnMap(mouseOverHex) ? map.Units[mouseOverHex] : null;
            update();
        }

        // Modes that mark a path or a target to the hovered hex do it here.
        protected virtual void update()
        {
        }

        public override void mouseUp(InputManager.MouseFunction button)
        {
            if (mouseOverHex != null && (button & InputManager.MouseFunction.SELECT) != 0)
                map.SelectHex(mouseOverHex);
        }

        public override void Stop()
        {
        }
    }
}
