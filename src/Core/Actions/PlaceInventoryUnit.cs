/*
 * Trigger action that asks the game's inventory manager to place inventory units, passing MaxMight
 * as the might ceiling, with ToString giving a readable summary.
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class PlaceInventoryUnit : Action
    {
        public int MaxMight { get; set; }

        public override void Execute(IEventContext e)
        {
            GameApplication.Instance.InventoryManager.PlaceInventoryUnits(MaxMight);
        }

        public override string ToString()
        {
            return string.Format("Place units with a maximum might of {0}", MaxMight);
        }
    }
}
