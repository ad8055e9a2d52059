/*
 * A plain data record for one ground type; GroundDefinitions keys it by MapID and keeps the
 * smallest positive JamFactor of the definitions added.
 */
using System;

namespace GalsaNia.BW.Game.Core.Grounds
{
    public class GroundDefinition
    {
        public int MovecostID { get; set; }
        public string Name { get; set; }
        public int MapID { get; set; }
        public string TexturePath { get; set; }
        public string Type { get; set; }
        public int JamFactor { get; set; }
        public uint MinimapColor { get; set; }
        public float DustStrength { get; set; }
        public int DamageSuccessor { get; set; }
        public bool BuilderPlaceable { get; set; }
    }
}
