using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Layers
{
    /// <summary>
    /// The unit standing on each hex; a unit covering several hexes is in each of them.
    /// </summary>
    public class UnitLayer : HexMap<Units.Unit>
    {
        private TriggerLayer _trigger;

        public UnitLayer(TriggerLayer trigger)
        {
            _trigger = trigger;
        }

        /// <summary>
        /// Hexes off the map are skipped; each hex entered fires its trigger field.
        /// </summary>
        public void AddMultiple(Units.Unit unit, IEnumerable<Hex> blockedHexes)
        {
            foreach (Hex hex in blockedHexes)
            {
                if (hex.X < 0 || hex.Y < 0 || hex.X >= Width || hex.Y >= Height)
                    continue;
                this[hex] = unit;
                _trigger.FireUnitEntered(unit, hex);
            }
        }

        /// <summary>
        /// Only hexes that hold this unit are cleared, so a unit that took its place stays.
        /// </summary>
        public void RemoveMultiple(Units.Unit unit, IEnumerable<Hex> blockedHexes)
        {
            foreach (Hex hex in blockedHexes)
            {
                if (this[hex] != unit)
                    continue;
                this[hex] = null;
                _trigger.FireUnitLeft(unit, hex);
            }
        }
    }
}
