/*
 * Two loaders that turn trigger event nodes into event objects and back, one for variable-changed
 * events and one for unit-left events. Load returns null when the node's type attribute names
 * another event. Save returns false for any other event class. This lets each loader turn down
 * events it does not handle. Each loader also makes a blank event and gives a display name.
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Units.Filter;
using GalsaNia.BW.Game.Core;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    class VariableChangedEventLoader : ILoader<TriggerEvent>
    {
        public TriggerEvent Load(IGraphSerializer triggerNode)
        {
            // A missing type attribute reads as empty text, so that node is turned down too.
            if (triggerNode.GetAttribute("type", "") != "VariableChanged")
                return null;

            // A missing value attribute loads as -1, the same value Save leaves out, so an event
            // without a value reloads unchanged.
            return new VariableChangedTriggerEvent()
            {
                Variable = triggerNode.GetAttribute("variable", ""),
                Value = triggerNode.GetAttribute<int>("value", -1),
            };
        }

        public bool Save(TriggerEvent triggerEvent, IGraphSerializer triggerNode)
        {
            var te = triggerEvent as VariableChangedTriggerEvent;
            if (te != null)
            {
                triggerNode.SetAttribute("type", "VariableChanged");
                
                // A value of -1 is not written, and on load its absence gives -1 back.
                if (te.Value != -1)
                    triggerNode.SetAttribute("value", te.Value);
                triggerNode.SetAttribute("variable", te.Variable);

                return true;
            }

            return false;
        }

        public TriggerEvent CreateNew()
        {
            return new VariableChangedTriggerEvent();
        }

        public string Name
        {
            get { return "Variable Changed"; }
        }
    }

    class UnitLeftEventLoader : ILoader<TriggerEvent>
    {
        public TriggerEvent Load(IGraphSerializer triggerNode)
        {
            if (triggerNode.GetAttribute("type", "") != "UnitLeft")
                return null;

            var evt = new UnitLeftTriggerEvent();
            // A missing distance loads as 0. Save writes distance only when it is above 0, so a
            // distance of -3 is saved without the attribute and loads back as 0.
            evt.Distance = triggerNode.GetAttribute<int>("distance", 0);
            var filterNode = triggerNode.GetChildNode("filter");
            // Without a filter node, UnitFilter keeps whatever value a new UnitLeftTriggerEvent
            // starts with.
            if (filterNode != null)
                evt.UnitFilter = FilterFactory.CreateUnitFilter(filterNode);

            var validHexesNode = triggerNode.GetChildNode("hexes");
            // ValidHexes is always assigned; with no hexes node it is an empty list.
            var hexes = new System.Collections.Generic.LinkedList<Hex>();
            if (validHexesNode != null)
            {
                foreach (var hexNode in validHexesNode.GetChildNodes("hex"))
                {
                    // Missing coordinates default to 0, so a bare hex node loads as hex (0, 0).
                    hexes.AddLast(new Hex(hexNode.GetAttribute<int>("x", 0), hexNode.GetAttribute<int>("y", 0)));
                }
            }
            evt.ValidHexes = hexes;

            return evt;
        }

        public bool Save(TriggerEvent triggerEvent, IGraphSerializer triggerNode)
        {
            var unitLeftEvent = triggerEvent as UnitLeftTriggerEvent;
            if (unitLeftEvent != null)
            {
                triggerNode.SetAttribute("type", "UnitLeft");
                if (unitLeftEvent.Distance > 0)
                    triggerNode.SetAttribute("distance", unitLeftEvent.Distance);

                // The filter node is created on every save; what it holds for a null filter is up
                // to FilterFactory.SaveIUnitFilter.
                IGraphSerializer unitFilterNode = triggerNode.CreateChildNode("filter");
                FilterFactory.SaveIUnitFilter(unitFilterNode, unitLeftEvent.UnitFilter);

                IGraphSerializer validHexesNode = triggerNode.CreateChildNode("hexes");
                // Each hex becomes its own hex child node with x and y, in list order, which is
                // the shape Load reads back.
                foreach (var hex in unitLeftEvent.ValidHexes)
                {
                    var hexNode = validHexesNode.CreateChildNode("hex");
                    hexNode.SetAttribute("x", hex.X);
                    hexNode.SetAttribute("y", hex.Y);
                }

                return true;
            }

            return false;
        }

        public TriggerEvent CreateNew()
        {
            return new UnitLeftTriggerEvent();
        }

        public string Name
        {
            get { return "Unit Left"; }
        }
    }
}
