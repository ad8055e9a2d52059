/*
 * Reads and writes ChangeUnitAction trigger actions as serializer attributes, tagging each with
 * type "ChangeUnitAction" and storing its From and To ActionType values by name.
 */
using System;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class ChangeUnitActionActionLoader : ILoader<Action>
    {
        public Action Load(IGraphSerializer serializer)
        {
            // Any other type value yields null, meaning this loader does not handle the node.
            if (serializer.GetAttribute("type", "") == "ChangeUnitAction")
            {
                // Enum.Parse throws when the stored from or to text is not an ActionType name.
                return new ChangeUnitAction
                {
                    From = (ActionType) Enum.Parse(typeof (ActionType), serializer.GetAttribute<string>("from", null)),
                    To = (ActionType) Enum.Parse(typeof (ActionType), serializer.GetAttribute<string>("to", null))
                };
            }

            return null;
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as ChangeUnitAction;
            // Items of any other Action type are left unwritten and reported with false.
            if (action != null)
            {
                serializer.SetAttribute("type", "ChangeUnitAction");
                serializer.SetAttribute("from", action.From);
                serializer.SetAttribute("to", action.To);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a ChangeUnitAction whose From and To keep their default values.
        /// </summary>
        public Action CreateNew()
        {
            return new ChangeUnitAction();
        }

        public string Name
        {
            get { return "ChangeUnitAction"; }
        }
    }
}
