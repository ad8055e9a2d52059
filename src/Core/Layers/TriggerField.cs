/*
 * Holds the enter and leave events of one trigger field; the internal Fire methods raise an event
 * only when a handler is attached, and pass the given sender and arguments through unchanged.
 */
using System;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class TriggerField
    {
        public event EventHandler<UnitFieldEventArgs> UnitEntered;
        public event EventHandler<UnitFieldEventArgs> UnitLeft;

        internal void FireUnitEntered(object sender, UnitFieldEventArgs e)
        {
            if (UnitEntered != null)
                UnitEntered(sender, e);
        }

        internal void FireUnitLeft(object sender, UnitFieldEventArgs e)
        {
            if (UnitLeft != null)
                UnitLeft(sender, e);
        }
    }
}
