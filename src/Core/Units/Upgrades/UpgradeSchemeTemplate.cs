using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.Upgrades
{
    /// <summary>
    /// The upgrades a unit may unlock, in the order the template lists them.
    /// </summary>
    public class UpgradeSchemeTemplate
    {
        private readonly List<UpgradeScemeEntry> _upgrades = new List<UpgradeScemeEntry>();

        public IEnumerable<UpgradeScemeEntry> Upgrades
        {
            get { return _upgrades; }
        }

        public void Add(UpgradeScemeEntry upgradeScemeEntry)
        {
            _upgrades.Add(upgradeScemeEntry);
        }

        public UpgradeScemeEntry Get(string name)
        {
            return _upgrades.Find(each => each.Name == name);
        }

        public string GetKey(UpgradeScemeEntry upgrade)
        {
            return upgrade.Name;
        }
    }
}
