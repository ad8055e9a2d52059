using System;

namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class HealUnitEventArgs : InteractWithUnitEventArgs
    {
        public HealUnitEventArgs(Unit sourceUnit, Unit targetUnit, Weapons.Tool tool) : base(sourceUnit, targetUnit, tool) { }

        public float GetHealAmount() { throw new NotImplementedException(); }
    }
}
