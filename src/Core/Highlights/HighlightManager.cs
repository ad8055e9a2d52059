/*
 * Keeps an ordered list of highlight sets and tells subscribers whenever a set is added or
 * removed. Removal also passes along a behavior style, which the listeners receive. Clear removes
 * every set using the Instant style. The class also maps a team number to a color by asking the
 * game processor for that team's player.
 */
#region

using System.Collections;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Game;
using Pixelpracht.Drawing;

#endregion

namespace GalsaNia.BW.Game.Core.Highlights
{
    public class HighlightManager : IEnumerable<HighlightSet>
    {
        public delegate void HighlightsSetAddedEventHandler(HighlightSet set);

        public delegate void HighlightsSetRemovedEventHandler(HighlightSet set, HighlightSet.Behavior style);

        private readonly List<HighlightSet> _highlights = new List<HighlightSet>();

        private GameProcessor _gameProcessor;

        /// <summary>
        /// These are the backing delegates for the explicit event accessors. They stay null until
        /// something subscribes, so each raise checks for null first.
        /// </summary>
        private HighlightsSetAddedEventHandler OnSetAddedInvoker;
        private HighlightsSetRemovedEventHandler OnSetRemovedInvoker;


        public HighlightManager(GameProcessor gameProcessor)
        {
            _gameProcessor = gameProcessor;
        }

        public IEnumerable<HighlightSet> Highlights
        {
            get
            {
                return _highlights;
            }
        }

        public event HighlightsSetAddedEventHandler OnSetAdded
        {
            add
            {
                OnSetAddedInvoker += value;
            }
            remove
            {
                OnSetAddedInvoker -= value;
            }
        }

        public event HighlightsSetRemovedEventHandler OnSetRemoved
        {
            add
            {
                OnSetRemovedInvoker += value;
            }
            remove
            {
                OnSetRemovedInvoker -= value;
            }
        }

        /// <summary>
        /// Team 0 gives opaque white (all components 1). A team with no player found also gives
        /// opaque white. Otherwise the player's own color is returned.
        /// </summary>
        public Color GetUnitColor(int team)
        {
            if (team == 0)
                return new Color(1, 1, 1, 1);
            var player = _gameProcessor.GetPlayer(team);
            if (player == null)
                return new Color(1, 1, 1, 1);
            return player.Color;
        }

        public void Clear()
        {
            // The loop walks a copy of the list because DestroyHighlight removes from _highlights
            // during the loop. Each set raises OnSetRemoved with Instant.
            foreach (var set in new List<HighlightSet>(_highlights))
                DestroyHighlight(set, HighlightSet.Behavior.Instant);
            _highlights.Clear();
        }

        public void AddHighlight(HighlightSet set)
        {
            // Nothing checks for duplicates, so the same set can be stored and announced twice.
            _highlights.Add(set);
            if (OnSetAddedInvoker != null)
            {
                OnSetAddedInvoker(set);
            }
        }

        public void DestroyHighlight(HighlightSet set, HighlightSet.Behavior style)
        {
            // The result of Remove is ignored, so listeners are notified even for a set that was
            // not in the list.
            _highlights.Remove(set);
            if (OnSetRemovedInvoker != null)
            {
                OnSetRemovedInvoker(set, style);
            }
        }

        public IEnumerator<HighlightSet> GetEnumerator()
        {
            // This enumerates the live list, so adding or destroying a set while iterating makes
            // List throw.
            return Highlights.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
