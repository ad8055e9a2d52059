using System;

namespace GalsaNia.BW.Game.Core.Triggers
{
    /// <summary>
    /// Event argument for when an event gets raised, triggering trigger functions listening to them.
    /// </summary>
    public class NamedEventEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the name of the event.
        /// </summary>
        public string Event;

        /// <summary>
        /// Initializes a new instance of the NamedEventEventArgs class.
        /// </summary>
        /// <param name="eventName">The name of the event.</param>
        public NamedEventEventArgs(string eventName)
        {
            // Stores the name exactly as given. Null or empty names are not checked here.
            Event = eventName;
        }
    }
}
