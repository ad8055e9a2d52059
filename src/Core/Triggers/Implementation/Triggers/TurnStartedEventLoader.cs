using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers;
using GalsaNia.BW.Game.Core.Resources.Serialization;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Reads and writes TurnStarted trigger events; team and round default to -1 when absent.
    /// </summary>
    class TurnStartedEventLoader : ILoader<TriggerEvent>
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
            // Nodes of another type return null so that other loaders can try them.
            if (type != "TurnStarted") return null;

            TurnStartedTriggerEvent result = new TurnStartedTriggerEvent();

            result.Team = triggerNode.GetAttribute("team", -1);
            result.Round = triggerNode.GetAttribute("round", -1);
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
            TurnStartedTriggerEvent trigger = triggerEvent as TurnStartedTriggerEvent;
            if (trigger != null)
            {
                triggerNode.SetAttribute("type", "TurnStarted");
                
                // A value of -1 is not written, which round-trips with the -1 default used on
                // load.
                if (trigger.Team != -1)
                    triggerNode.SetAttribute("team", trigger.Team);
                if (trigger.Round != -1)
                    triggerNode.SetAttribute("round", trigger.Round);
                return true;
            }
            return false;
        }

        public TriggerEvent CreateNew()
        {
            return new TurnStartedTriggerEvent();
        }

        /// <summary>
        /// Name des Event-Types
        /// </summary>
        public string Name
        {
            get { return "Turn Started"; }
        }
    }
}
