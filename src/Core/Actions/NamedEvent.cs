/*
 * Defines a trigger action that broadcasts a named event through the game's trigger manager, plus
 * the loader that reads and writes it as a type and event attribute pair.
 */
using System;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class NamedEvent : Triggers.Action
    {
        /// <summary>
        /// Only RegisterWithGame sets this, so Execute needs that call to have happened on this
        /// action first.
        /// </summary>
        private TriggerManager _triggers;
        
        public string Event { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _triggers = game.Triggers; 
        }

        /// <summary>
        /// The context is not consulted; the same Event string is sent whatever fired the action.
        /// </summary>
        public override void Execute(IEventContext e)
        {
            _triggers.SendEvent(Event);
        }
    }

    public class NamedEventActionLoader : Core.Resources.Serialization.ILoader<Triggers.Action>
    {

        public Triggers.Action Load(IGraphSerializer serializer)
        {
            // A missing event attribute loads as an empty string, and any other type value returns
            // null.
            if (serializer.GetAttribute("type", "") == "NamedEvent")
            {
                return new NamedEvent()
                {
                    Event = serializer.GetAttribute("event", "")
                };
            }
            else
                return null;

        }

        public bool Save(Triggers.Action item, IGraphSerializer serializer)
        {
            var action = item as NamedEvent;
            if (action != null)
            {
                serializer.SetAttribute("type", "NamedEvent");
                serializer.SetAttribute("event", action.Event);
                return true;
            }
            // Items that are not NamedEvent are not written and give false.
            return false;            
        }

        public Triggers.Action CreateNew()
        {
            return new NamedEvent();
        }

        public string Name
        {
            get { return "NamedEvent"; }
        }

        public override string ToString()
        {
            return string.Format("Invoke event \"{0}\"", Name ?? string.Empty);
        }
    }
}
