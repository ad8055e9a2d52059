/*
 * Converts a FieldDiscovered trigger event to and from a node holding its team and a "hexes" list
 * of x/y hex coordinates.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    class FieldDiscoveredEventLoader : ILoader<TriggerEvent>
    {
        public TriggerEvent Load(IGraphSerializer triggerNode)
        {
            // Any other type, including a node with no type attribute, yields null rather than an
            // event.
            if (triggerNode.GetAttribute("type", "") != "FieldDiscovered")
                return null;

            FieldDiscoveredTriggerEvent ev = new FieldDiscoveredTriggerEvent();
            // Missing team, x or y attributes default to 0.
            ev.Team = triggerNode.GetAttribute<int>("team", 0);
            IGraphSerializer n = triggerNode.GetChildNode("hexes");
            var list = new LinkedList<Hex>();
            // Without a hexes node the event gets an empty list, not null.
            if (n != null)
                foreach (IGraphSerializer fieldNode in n.GetChildNodes("hex"))
                    list.AddLast(new Hex(fieldNode.GetAttribute<int>("x",0), fieldNode.GetAttribute<int>("y",0)));

            ev.ValidHexes = list;

            return ev;
        }

        /// <summary>
        /// Returns false and writes nothing for events of another type; a hexes node is always
        /// written, even when it has no hex children.
        /// </summary>
        public bool Save(TriggerEvent triggerEvent, IGraphSerializer triggerNode)
        {
            FieldDiscoveredTriggerEvent ev = triggerEvent as FieldDiscoveredTriggerEvent;
            if (ev != null)
            {
                triggerNode.SetAttribute("type", "FieldDiscovered");
                triggerNode.SetAttribute("team", ev.Team);
                IGraphSerializer n = triggerNode.CreateChildNode("hexes");

                foreach (var hex in ev.ValidHexes) {
                    IGraphSerializer f = n.CreateChildNode("hex");
                    f.SetAttribute("x", hex.X);
                    f.SetAttribute("y", hex.Y);
                }

                return true;
            }
            return false;
        }

        public TriggerEvent CreateNew()
        {
            return new FieldDiscoveredTriggerEvent();
        }

        public string Name { get { return "Field Discovered"; } }
    }
}
