using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class ModuleFactory
    {
        public ModuleFactory(UnitManager unitManager, Map map) { throw new NotImplementedException(); }

        public void AddModule(UnitTemplate template, Unit newUnit, IGraphSerializer moduleConfig) { throw new NotImplementedException(); }
    }
}
