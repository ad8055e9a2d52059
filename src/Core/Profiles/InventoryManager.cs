using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Profiles
{
    public class InventoryManager
    {
        public void Load(IGraphSerializer inventoryNode) { throw new NotImplementedException(); }

        public void PlaceInventoryUnits(int maxMight) { throw new NotImplementedException(); }

        public void Save(IGraphSerializer inventoryNode) { throw new NotImplementedException(); }
    }
}
