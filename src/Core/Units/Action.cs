/*
 * Holds one unit action's type and cooldown counters, and lets listeners subscribe to a highlight
 * notification that Highlight raises.
 */
using System;

namespace GalsaNia.BW.Game.Core.Units
{
    public class Action
    {
        public ActionType Type;
        public int Cooldown;
        public int CooldownLeft;

        private EventHandler<EventArgs> HighlightedInvoker;
        public event EventHandler<EventArgs> Highlighted
        {
            add { HighlightedInvoker += value; }
            remove { HighlightedInvoker -= value; }
        }

        public bool IsReady()
        {
            // The action is ready only when CooldownLeft is exactly zero, so a negative value also
            // counts as not ready.
            return CooldownLeft == 0;
        }

        public void Highlight()
        {
            if (HighlightedInvoker != null)
            {
                // Passes this action as sender with empty event data.
                HighlightedInvoker(this, new EventArgs());
            }
        }
    }
}
