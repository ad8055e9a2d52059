/*
 * Event data that passes a unit to the UnitEventArgs base and adds the aura involved in the event.
 */
using GalsaNia.BW.Game.Core.Units.Properties;

namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class AuraEventArgs : UnitEventArgs
    {
        public Aura Aura;

        public AuraEventArgs(Unit unit, Aura aura)
            : base(unit)
        {
            this.Aura = aura;
        }
    }
}
