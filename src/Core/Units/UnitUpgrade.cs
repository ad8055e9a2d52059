/*
 * Wraps an upgrade template as a unit skill. Title, text, icon, passivity and actions are read
 * live from the template, while the active flag and prerequisite belong to each instance.
 */
using GalsaNia.BW.Game.Core.Actions;
using GalsaNia.BW.Game.Core.Units.Upgrades;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.Units
{
    public class UnitUpgrade : IUnitSkill
    {
        UnitUpgradeTemplate template;

        public string Title { get { return this.template.Title; } }
        public string Text { get { return this.template.Text; } }
        public string Icon { get { return this.template.Icon; } }
        public bool Passive { get { return this.template.Passive; } }
        /// <summary>
        /// Kept per instance rather than on the shared template; the constructor starts it false.
        /// </summary>
        public bool Active { get; set; }
        public ActionCollection Actions { get { return this.template.Actions; } }
        /// <summary>
        /// Set only through the constructor.
        /// </summary>
        public string Prerequisite { get; private set; }

        public UnitUpgrade(UnitUpgradeTemplate template, string prerequisite)
        {
            this.template = template;
            this.Active = false;
            this.Prerequisite = prerequisite;
        }

        public Order Execute()
        {
            return null;
        }
    }
}
