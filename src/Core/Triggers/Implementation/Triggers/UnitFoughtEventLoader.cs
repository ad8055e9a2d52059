/*
 * Maps trigger events to and from serializer nodes. UnitFoughtEventLoader handles nodes whose type
 * is "UnitFought", with an optional unit filter in a "filter" child. OneTriggeredEventLoader
 * leaves node handling to the composite base and supplies only the type name, the display name and
 * a fresh OneTriggeredEvent.
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Units.Filter;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    internal class UnitFoughtEventLoader : ILoader<TriggerEvent>
    {
        public TriggerEvent Load(IGraphSerializer triggerNode)
        {
            // Any other type yields null, so this loader does not claim the node.
            if (triggerNode.GetAttribute<string>("type", "") != "UnitFought") return null;

            UnitFoughtTriggerEvent @event = new UnitFoughtTriggerEvent();

            IGraphSerializer filterNode = triggerNode.GetChildNode("filter");
            // Without a filter child, the event keeps whatever UnitFilter its constructor sets.
            if (filterNode != null) @event.UnitFilter = FilterFactory.CreateUnitFilter(filterNode);

            return @event;
        }

        public bool Save(TriggerEvent triggerEvent, IGraphSerializer triggerNode)
        {
            // Other event types are left untouched and reported with false.
            UnitFoughtTriggerEvent @event = triggerEvent as UnitFoughtTriggerEvent;
            if (@event != null)
            {
                triggerNode.SetAttribute("type", "UnitFought");

                // A filter child is written on every save, even when Load never set UnitFilter.
                IGraphSerializer filterNode = triggerNode.CreateChildNode("filter");
                FilterFactory.SaveIUnitFilter(filterNode, @event.UnitFilter);

                return true;
            }

            return false;
        }

        public TriggerEvent CreateNew()
        {
            return new UnitFoughtTriggerEvent();
        }

        public string Name
        {
            get { return "Unit Fought"; }
        }
    }

    internal class OneTriggeredEventLoader : CompositeTriggerEventLoader<OneTriggeredEvent>
    {
        /// <summary>
        /// One triggered events add no fields of their own, so both hooks are empty.
        /// </summary>
        protected override void LoadSubClass(OneTriggeredEvent @event, IGraphSerializer serializer)
        {
        }

        protected override void SaveSubClass(OneTriggeredEvent item, IGraphSerializer serializer)
        {
        }

        protected override string TypeName
        {
            get { return "one triggered"; }
        }

        protected override OneTriggeredEvent CreateNewCompositeEvent()
        {
            return new OneTriggeredEvent();
        }

        public override string Name
        {
            get { return "One triggered"; }
        }
    }
}
