using System;

namespace GalsaNia.BW.Game.Core.Units.Properties
{
    public class PropertySet
    {
        public float Get(string propertyName) { throw new NotImplementedException(); }

        public bool Has(string propKey) { throw new NotImplementedException(); }

        public void Set(string v1, float v2) { throw new NotImplementedException(); }
    }
}
