/*
 * Defines a trigger action that activates a named tool on the unit stored under the "unit" key of
 * the event context. It also defines the loader that reads and writes this action as a node with
 * type "ActivateUnitTool" and a "tool" attribute holding the name.
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions {
    /// <summary>
    /// Activates an interact-tool
    /// </summary>
    public class ActivateUnitTool : Action {

        /// <summary>
        /// Name of the Tool to activate
        /// </summary>
        public string ToolName { get; set; }

        public ActivateUnitTool() {
        }

        
        public override void Execute(IEventContext context) {
            Unit unit = context.GetValue<Unit>("unit");
            // Only the first InteractModule is used; a unit without one is left unchanged.
            InteractModule intMod = unit.Modules.FindFirst<InteractModule>();
            if (intMod != null) {
                intMod.ActivateTool(ToolName);
            }
        }

        public override string ToString() {
            return string.Format("Activate Unittool {0}", ToolName);
        }

    }

    public class ActivateUnitToolActionLoader : ILoader<Action> {

        public Action Load(IGraphSerializer serializer) {
            // Nodes of any other type give null. A missing tool attribute gives an empty tool
            // name.
            if (serializer.GetAttribute("type", "") == "ActivateUnitTool") {
                ActivateUnitTool action = new ActivateUnitTool();
                action.ToolName = serializer.GetAttribute("tool", "");
                return action;
            }
            return null;
        }


        public bool Save(Action item, IGraphSerializer serializer) {
            // Any other action type returns false and leaves the node unwritten.
            ActivateUnitTool action = item as ActivateUnitTool;
            if (action != null) {
                serializer.SetAttribute("type", "ActivateUnitTool");
                serializer.SetAttribute("tool", action.ToolName);

                return true;
            }
            else
                return false;
        }


        public Action CreateNew() {
            return new ActivateUnitTool();
        }

        public string Name {
            get { return "Activate a Units Tool"; }
        }
    }
}
