using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers;
using GalsaNia.BW.Game.Core.Resources.Serialization;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Reads and writes NamedEvent trigger events, which carry only an event name.
    /// </summary>
    class NamedEventEventLoader : ILoader<TriggerEvent>
    {
        /// <summary>
        /// Objekt aus Knoten erstellen
        /// am besten auch Recorder registrieren
        /// </summary>
        /// <param name="triggerNode">Der Datenknoten</param>
        /// <returns>Das erstellte Objekt</returns>
        public TriggerEvent Load(IGraphSerializer triggerNode)
        {
            string type = triggerNode.GetAttribute("type", "");
            if (type != "NamedEvent") return null;

            NamedEventTriggerEvent result = new NamedEventTriggerEvent();

            // A missing event attribute loads as null.
            result.Event = triggerNode.GetAttribute("event", (string)null);
            return result;
        }

        /// <summary>
        /// Objekt im Knoten speichern
        /// am besten auch Recorder deregistrieren
        /// </summary>
        /// <param name="triggerEvent">Das Objekt</param>
        /// <param name="triggerNode">Der Datenknoten</param>
        /// <returns>true: funktioniert, false: gehört nicht in diesen Typ</returns>

        public bool Save(TriggerEvent triggerEvent, IGraphSerializer triggerNode)
        {
            NamedEventTriggerEvent trigger = triggerEvent as NamedEventTriggerEvent;
            if (trigger != null)
            {
                triggerNode.SetAttribute("type", "NamedEvent");
                
                // Null and empty names are both left out, so both load back as null.
                if (!string.IsNullOrEmpty(trigger.Event))
                    triggerNode.SetAttribute("event", trigger.Event);
                return true;
            }
            return false;
        }

        public TriggerEvent CreateNew()
        {
            return new NamedEventTriggerEvent();
        }

        /// <summary>
        /// Name des Event-Types
        /// </summary>
        public string Name
        {
            get { return "Named Event"; }
        }
    }
}
