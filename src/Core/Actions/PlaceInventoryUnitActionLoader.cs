/*
 * Maps PlaceInventoryUnit actions to and from serializer attributes under type
 * "PlaceInventoryUnits", with the maxmight attribute holding MaxMight.
 */
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Triggers;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class PlaceInventoryUnitActionLoader : ILoader<Action>
    {
        public Action Load(IGraphSerializer serializer)
        {
            // Any other type value returns null, and a missing maxmight loads as 0.
            if (serializer.GetAttribute("type", "") == "PlaceInventoryUnits")
            {
                return new PlaceInventoryUnit
                {
                    MaxMight = serializer.GetAttribute("maxmight", 0)
                };
            }

            return null;
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as PlaceInventoryUnit;
            // Items that are not PlaceInventoryUnit write nothing and return false.
            if (action != null)
            {
                serializer.SetAttribute("type", "PlaceInventoryUnits");
                serializer.SetAttribute("maxmight", action.MaxMight);
                return true;
            }
            return false;
        }

        public Action CreateNew()
        {
            return new PlaceInventoryUnit();
        }

        /// <summary>
        /// This display name differs from the "PlaceInventoryUnits" type string that Load and Save
        /// match on.
        /// </summary>
        public string Name
        {
            get { return "Place Inventory Units"; }
        }
    }
}
