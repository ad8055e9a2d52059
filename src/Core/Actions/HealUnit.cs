using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;

namespace GalsaNia.BW.Game.Core.Actions
{
    /// <summary>
    /// Heals the event's unit to full health if its tags match (e.g. a repair station's enter
    /// action).
    /// </summary>
    public class HealUnit : GalsaNia.BW.Game.Core.Triggers.Action
    {
        public TagCollection IncludeTags { get; set; }
        public TagCollection ExcludeTags { get; set; }

        public override void Execute(GalsaNia.BW.Game.Core.Triggers.IEventContext e)
        {
            Unit unit = e.GetValue<Unit>("unit");
            if (unit == null || !unit.Tags.AreMatching(IncludeTags, ExcludeTags))
                return;
            HealthModule health = unit.Modules.FindFirst<HealthModule>();
            if (health != null && health.Hitpoints < health.MaxHitpoints)
                health.ApplyHeal(health.MaxHitpoints - health.Hitpoints);
        }

        public override string ToString()
        {
            return "Heal unit";
        }
    }
}
