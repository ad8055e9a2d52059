using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.Properties
{
    public class Aura
    {
        public Aura(string name) { }

        public bool persistent { get; set; }
        public int Duration { get; set; }
        public List<AuraPropertyMod> PropertyMods { get; set; }
        public string Name { get; set; }
    }
}
