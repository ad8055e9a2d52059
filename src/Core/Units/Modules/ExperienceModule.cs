/*
 * Counts a unit's fights and grants one upgrade point every COMBATS_PER_LEVEL fights. Points are
 * spent on UpgradeOrder commands, either on a full heal or on activating an entry of the unit's
 * own copy of the upgrade scheme, which applies the aura of that name. Init has to run before any
 * order arrives, because it registers the order callback with the container. Saved state holds the
 * fight count, unspent points and active entry names, and loading reapplies the aura of each
 * active entry.
 */
using System;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;
using GalsaNia.BW.Game.Core.Units.Upgrades;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    /// <summary>
    /// Combat experience: every COMBATS_PER_LEVEL fights the unit levels up and may choose one
    /// more upgrade of its scheme (or a full heal, "heal").
    /// </summary>
    public class ExperienceModule : Module, IGamestateListener
    {
        /// <summary>
        /// With 2, the second, fourth, sixth fight and so on each add one point.
        /// </summary>
        public const int COMBATS_PER_LEVEL = 2;

        /// <summary>
        /// The running fight total is never reset, so level-ups follow its multiples.
        /// </summary>
        private int _combats;

        public ExperienceModule(UpgradeSchemeTemplate schemeTemplate)
        {
            // The unit's own copy, so what it unlocks stays its own.
            UpgradeScheme = new UpgradeSchemeTemplate();
            // Only the name, grid position and prerequisite are copied; Active is not carried over
            // from the template.
            foreach (UpgradeScemeEntry entry in schemeTemplate.Upgrades)
                UpgradeScheme.Add(new UpgradeScemeEntry() { Name = entry.Name, GridPosition = entry.GridPosition, Prerequisite = entry.Prerequisite });
        }

        /// <summary>
        /// Unspent upgrade points. Each level-up adds one and each successful order removes one.
        /// </summary>
        public int OpenUpgradesCounter { get; set; }
        public GalsaNia.BW.Game.Core.Units.Upgrades.UpgradeSchemeTemplate UpgradeScheme { get; set; }
        /// <summary>
        /// Raised on each level-up, before the unit manager is notified.
        /// </summary>
        public event EventHandler LevelUp;

        public override void Init(IModuleContainer moduleContainer)
        {
            base.Init(moduleContainer);
            // The container routes UpgradeOrder commands to ExecuteUpgradeOrder.
            Container.RegisterCallback<UpgradeOrder>(ExecuteUpgradeOrder);
        }

        internal void AddCombat(bool attacker)
        {
            _combats++;
            // Example: _combats goes 1 (no level), 2 (level up), 3 (none), 4 (level up).
            if (_combats % COMBATS_PER_LEVEL != 0) return;
            OpenUpgradesCounter++;
            if (LevelUp != null) LevelUp(this, EventArgs.Empty);
            Container.Unit.Manager.UnitLevelUp(Container.Unit);
        }

        /// <summary>
        /// An upgrade is applied as the aura of its name, once, and only after its prerequisite.
        /// </summary>
        private bool ExecuteUpgradeOrder(UpgradeOrder order)
        {
            // Every refusal returns false before the decrement, so no point is spent.
            if (OpenUpgradesCounter <= 0) return false;
            if (order.Upgrade == "heal")
            {
                HealthModule health = Container.FindFirst<HealthModule>();
                if (health == null) return false;
                // This heals by the full hit-point maximum and spends a point even if the unit is
                // already unhurt.
                health.ApplyHeal(health.MaxHitpoints);
            }
            else
            {
                UpgradeScemeEntry entry = UpgradeScheme.Get(order.Upgrade);
                // Unknown names and entries that are already active are refused.
                if (entry == null || entry.Active) return false;
                if (!string.IsNullOrEmpty(entry.Prerequisite))
                {
                    UpgradeScemeEntry prerequisite = UpgradeScheme.Get(entry.Prerequisite);
                    // Example: if B requires A, orders for B are refused until an order for A has
                    // succeeded.
                    if (prerequisite == null || !prerequisite.Active) return false;
                }
                entry.Active = true;
                Container.Unit.Manager.ApplyAuraOnUnit(entry.Name, Container.Unit, true);
            }
            OpenUpgradesCounter--;
            return true;
        }

        public void LoadGameState(IGraphSerializer unitNode)
        {
            IGraphSerializer experience = unitNode.GetChildNode("experience");
            // Without an "experience" node, the counters and entries stay as they were.
            if (experience == null) return;
            _combats = experience.GetAttribute<int>("combats", 0);
            OpenUpgradesCounter = experience.GetAttribute<int>("open", 0);
            foreach (IGraphSerializer upgrade in experience.GetChildNodes("upgrade"))
            {
                // Unknown names are skipped, and so are entries already active, whose aura is then
                // not applied a second time.
                UpgradeScemeEntry entry = UpgradeScheme.Get(upgrade.GetAttribute("name", ""));
                if (entry == null || entry.Active) continue;
                entry.Active = true;
                Container.Unit.Manager.ApplyAuraOnUnit(entry.Name, Container.Unit, true);
            }
        }

        public void SaveGameState(IGraphSerializer unitNode)
        {
            // Each call creates a new "experience" child, so saving twice into the same unit node
            // writes two.
            IGraphSerializer experience = unitNode.CreateChildNode("experience");
            experience.SetAttribute("combats", _combats);
            experience.SetAttribute("open", OpenUpgradesCounter);
            // Only active entries are written, by name, which is what LoadGameState reads back.
            foreach (UpgradeScemeEntry entry in UpgradeScheme.Upgrades)
                if (entry.Active) experience.CreateChildNode("upgrade").SetAttribute("name", entry.Name);
        }
    }
}
