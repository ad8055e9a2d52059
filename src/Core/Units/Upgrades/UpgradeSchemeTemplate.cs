using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.Upgrades
{
    public class UpgradeSchemeTemplate
    {
        public IEnumerable<UpgradeScemeEntry> Upgrades { get; set; }

        public void Add(UpgradeScemeEntry upgradeScemeEntry) { throw new NotImplementedException(); }

        public UpgradeScemeEntry Get(string prerequisite) { throw new NotImplementedException(); }

        public string GetKey(UpgradeScemeEntry upgrade) { throw new NotImplementedException(); }
    }
}
