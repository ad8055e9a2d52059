using System;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class ExperienceModule : Module
    {
        public int OpenUpgradesCounter { get; set; }
        public GalsaNia.BW.Game.Core.Units.Upgrades.UpgradeSchemeTemplate UpgradeScheme { get; set; }
        public event EventHandler LevelUp;
    }
}
