/*
 * Plain mutable record of three text properties and an active flag, with no validation or
 * defaults.
 */
using System;

namespace GalsaNia.BW.Game.Core.Units.Upgrades
{
    public class UpgradeScemeEntry
    {
        public String Name { get; set; }
        
        public String GridPosition { get; set; }
        
        public String Prerequisite { get; set; }

        public bool Active { get; set; }


    }
}
