using System;

namespace GalsaNia.BW.Game.Core.Grounds
{
    public class StreetDefinitions
    {
        public void AddDefinition(StreetDefinition streetDefinition) { throw new NotImplementedException(); }
    }
}
