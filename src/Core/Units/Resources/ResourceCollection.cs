using System;

namespace GalsaNia.BW.Game.Core.Units.Resources
{
    public class ResourceCollection
    {
        public event EventHandler<ResourceEventArgs> ResourceChanged;

        public int ChangeAmount(string type, int amount) { throw new NotImplementedException(); }

        public int GetValue(string v) { throw new NotImplementedException(); }

        public bool Has(string type, int v) { throw new NotImplementedException(); }

        public bool Has(string v) { throw new NotImplementedException(); }

        public void InitResource(Resource resource) { throw new NotImplementedException(); }
    }
}
