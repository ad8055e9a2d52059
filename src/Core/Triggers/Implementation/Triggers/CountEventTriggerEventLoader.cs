/*
 * Supplies the count-specific parts of a count trigger event to the composite trigger loader
 * through its overrides. These are the target count and the current count attributes, the type
 * name and the creation of a new event.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    class CountEventTriggerEventLoader : CompositeTriggerEventLoader<CountEventTriggerEvent>
    {
        private const string KeyTargetCount = "targetCount";
        private const string KeyCount = "count";

        protected override void LoadSubClass(CountEventTriggerEvent @event, IGraphSerializer serializer)
        {
            // Missing attributes default to 0, and the generic GetAttribute converts the stored
            // text to int.
            @event.TargetCount = serializer.GetAttribute(KeyTargetCount, 0);
            @event.Count = serializer.GetAttribute(KeyCount, 0);
        }

        protected override void SaveSubClass(CountEventTriggerEvent item, IGraphSerializer serializer)
        {
            serializer.SetAttribute(KeyTargetCount, item.TargetCount);
            serializer.SetAttribute(KeyCount, item.Count);
        }

        protected override string TypeName
        {
            // The type name reuses the "count" key, so it is the same string as the attribute that
            // holds Count.
            get { return KeyCount; }
        }

        protected override CountEventTriggerEvent CreateNewCompositeEvent()
        {
            return new CountEventTriggerEvent();
        }

        public override string Name
        {
            get { return "count event"; }
        }
    }
}
