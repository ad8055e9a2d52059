using System;

namespace GalsaNia.BW.Game.Core.Grounds
{
    public class GroundDefinitions
    {
        public static float minJamFactor { get; set; }

        public void AddDefinition(GroundDefinition groundDefinition) { throw new NotImplementedException(); }

        public GroundDefinition GetEntry(int groundcode) { throw new NotImplementedException(); }
    }
}
