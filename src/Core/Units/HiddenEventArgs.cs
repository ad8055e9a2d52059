/*
 * Event data pairing a Unit with a flag saying whether it is hidden.
 */
using System;


namespace GalsaNia.BW.Game.Core.Units
{
    public class HiddenEventArgs : EventArgs
    {
        public Unit Unit;
        public bool IsHidden;
        public HiddenEventArgs(Unit unit, bool isHidden)
        {
            this.Unit = unit;
            IsHidden = isHidden;
        }
    }
}
