/*
 * Describes one unit upgrade: the constructor sets name, icon, actions and passive flag, while
 * title and text stay null until assigned; the name is the key UnitUpgradeTemplates stores it
 * under.
 */
using GalsaNia.BW.Game.Core.Actions;

namespace GalsaNia.BW.Game.Core.Units.Upgrades
{
    public class UnitUpgradeTemplate
    {
        public UnitUpgradeTemplate(string name, string icon, ActionCollection actions, bool passive)
        {
            Name = name;
            Icon = icon;
            Actions = actions;
            Passive = passive;
        }

        public string Name { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Icon { get; set; }
        public bool Passive { get; set; }
        public ActionCollection Actions { get; set; }
    }
}
