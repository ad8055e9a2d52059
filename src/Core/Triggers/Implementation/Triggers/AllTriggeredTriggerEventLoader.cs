/*
 * Loads and saves the all-triggered composite trigger event. Its sub-class hooks write the
 * AllTriggered flag and one "triggerFlag" node per entry of TriggeredList, in list order, and read
 * them back the same way into a cleared list.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    class AllTriggeredTriggerEventLoader : CompositeTriggerEventLoader<AllTriggeredTriggerEvent>
    {
        private const string KeyAllTriggered = "allTriggered";
        private const string KeyTriggerFlags = "triggerFlags";
        private const string KeyTriggerFlag = "triggerFlag";
        private const string KeyTriggered = "triggered";

        protected override void LoadSubClass(AllTriggeredTriggerEvent @event, IGraphSerializer serializer)
        {
            // Cleared first so that loading into an event that already has flags does not append
            // to them.
            @event.TriggeredList.Clear();
            @event.AllTriggered = serializer.GetAttribute(KeyAllTriggered, false);
            var triggerFlagsNode = serializer.GetChildNode(KeyTriggerFlags);
            // Flags come back in node order, so each flag keeps the list index it had when saved;
            // a missing attribute reads as false.
            foreach (var triggerFlagNode in triggerFlagsNode.GetChildNodes(KeyTriggerFlag))
                @event.TriggeredList.Add(triggerFlagNode.GetAttribute(KeyTriggered, false));
        }

        protected override void SaveSubClass(AllTriggeredTriggerEvent item, IGraphSerializer serializer)
        {
            serializer.SetAttribute(KeyAllTriggered, item.AllTriggered);
            var triggerFlagsNode = serializer.CreateChildNode(KeyTriggerFlags);
            foreach (var triggerFlag in item.TriggeredList)
            {
                var triggerFlagNode = triggerFlagsNode.CreateChildNode(KeyTriggerFlag);
                triggerFlagNode.SetAttribute(KeyTriggered, triggerFlag);
            }
        }

        /// <summary>
        /// Reuses the allTriggered key string as the type name.
        /// </summary>
        protected override string TypeName
        {
            get { return KeyAllTriggered; }
        }

        protected override AllTriggeredTriggerEvent CreateNewCompositeEvent()
        {
            return new AllTriggeredTriggerEvent();
        }

        public override string Name
        {
            get { return "All triggered"; }
        }
    }
}
