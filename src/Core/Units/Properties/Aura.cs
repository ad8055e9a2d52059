/*
 * A named set of property changes, applied in list order. A Duration above zero counts down at the
 * end of each of its owner's turns.
 */
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.Properties
{
    public class Aura
    {
        public Aura(string name)
        {
            Name = name;
            PropertyMods = new List<AuraPropertyMod>();
        }

        public bool persistent { get; set; }
        public int Duration { get; set; }
        public List<AuraPropertyMod> PropertyMods { get; set; }
        public string Name { get; set; }
    }
}
