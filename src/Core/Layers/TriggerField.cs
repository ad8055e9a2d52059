using System;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class TriggerField
    {
        public event EventHandler<UnitFieldEventArgs> UnitEntered;
        public event EventHandler<UnitFieldEventArgs> UnitLeft;
    }
}
