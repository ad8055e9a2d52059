using System;

namespace GalsaNia.BW.Game.Unity.Components
{
    public class TacticalRenderComponent : GameComponent
    {
        public bool IsActive { get; set; }
        public bool IsOpaque { get; set; }

        public void SetAlpha(float tacticalAlpha) { throw new NotImplementedException(); }
    }
}
