/*
 * Converts UnitResource trigger actions to and from serializer attributes under the "type" tag
 * "UnitResource". Load and Save use the same four attribute keys, so a saved action reloads with
 * its amount, resource type and removal flag.
 */
using System;

using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class UnitResourceActionLoader : ILoader<GalsaNia.BW.Game.Core.Triggers.Action>
    {
        public GalsaNia.BW.Game.Core.Triggers.Action Load(IGraphSerializer serializer)
        {
            if (serializer.GetAttribute("type", "") == "UnitResource")
            {
                // Missing attributes fall back to an amount of 0, a null resource type and no
                // removal.
                return new UnitResource{ Amount = serializer.GetAttribute<int>("amount", 0),
                                         ResourceType = serializer.GetAttribute<string>("resourcetype", null),
                                         RemoveOnExecute = serializer.GetAttribute<bool>("removeonexecute", false)};
            }

            return null;
        }

        public bool Save(GalsaNia.BW.Game.Core.Triggers.Action item, IGraphSerializer serializer)
        {
            UnitResource changeNumber = item as UnitResource;
            // Any other action type is left unwritten and reported by returning false.
            if (changeNumber != null)
            {
                serializer.SetAttribute("type", "UnitResource");
                serializer.SetAttribute("amount", changeNumber.Amount);
                serializer.SetAttribute("resourcetype", changeNumber.ResourceType);
                serializer.SetAttribute("removeonexecute", changeNumber.RemoveOnExecute);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches the type tag written by Save and checked by Load.
        /// </summary>
        public string Name
        {
            get { return "UnitResource"; }
        }

        public Triggers.Action CreateNew()
        {
            return new UnitResource();
        }
    }
}
