using System;

namespace GalsaNia.BW.Game.Core.Units.Upgrades
{
    public class UnitUpgradeTemplates
    {
        public void AddTemplate(UnitUpgradeTemplate template) { throw new NotImplementedException(); }
    }
}
