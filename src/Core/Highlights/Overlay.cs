using System;
using System.Collections.Generic;
using Pixelpracht.Drawing;

namespace GalsaNia.BW.Game.Core.Highlights
{
    ///<summary>A Overlay describes which hexes should have a certain highlight<br/>It manages the necessary HighlightSets with a HighlightManager</summary>
    public class Overlay
    {
        HighlightManager _manager = null;

        /// <summary>
        /// Every set added here is tracked, so Clear and Remove only destroy this overlay's
        /// highlights, not the rest of the shared manager's.
        /// </summary>
        readonly List<HighlightSet> _sets = new List<HighlightSet>();
        protected HighlightManager Manager { get { return _manager; } }

        /// <summary>Create a Overlay used for a HighlightManager</summary>
        public Overlay(HighlightManager manager)
        {
            _manager = manager;
        }

        /// <summary>Add a highlight of type HighlightType on the hex <see cref="hex"/></summary>
        public HighlightSet Add(Hex hex, HighlightType type)
        {
            // The default color is opaque white (1, 1, 1, 1).
            return Add(hex, type, new Color(1.0, 1.0, 1.0, 1.0));
        }

        /// <summary>Add a highlight of type HighlightType on the hex <see cref="hex"/></summary>
        public HighlightSet Add(Hex hex, HighlightType type, Color color)
        {
            // Each Add creates its own set. Adding the same hex twice gives two sets, and Clear
            // removes both.
            HighlightSet hs = new HighlightSet(hex, type);
            hs.color = color;
            _sets.Add(hs);
            // The set is returned so the caller can pass it to Remove later.
            _manager.AddHighlight(hs);
            return hs;
        }

        /// <summary>Add a highlight of type <see cref="type"/> on every hex in <see cref="hexCollection"/><br/>Make sure you passed a hex collection, otherwise every hex on the map would get a highlight!</summary>
        public HighlightSet Add(IEnumerable<Hex> hexCollection, HighlightType type, Hex origin)
        {
            return Add(hexCollection, type, origin, new Color(1.0, 1.0, 1.0, 1.0));
        }

        /// <summary>Add a highlight of type <see cref="type"/> on every hex in <see cref="hexCollection"/><br/>Make sure you passed a hex collection, otherwise every hex on the map would get a highlight!</summary>
        public HighlightSet Add(IEnumerable<Hex> hexCollection, HighlightType type, Hex origin, Color color)
        {
            HighlightSet hs = new HighlightSet(origin, hexCollection, type);
            hs.color = color;
            _sets.Add(hs);
            _manager.AddHighlight(hs);
            return hs;
        }

        /// <summary>Add a index of highlights of the passed HighlightTypes.<br/><param Name="origin">The origin is used to calculate the distance for the highlight colors</param></summary>
        public HighlightSet Add(IEnumerable<HighlightSet.Entry> highlights, HighlightType mainType, Hex origin)
        {
            return Add(highlights, mainType, origin, new Color(1.0, 1.0, 1.0, 1.0));
        }

        /// <summary>Add a index of highlights of the passed HighlightTypes.<br/><param Name="origin">The origin is used to calculate the distance for the highlight colors</param></summary>
        public HighlightSet Add(IEnumerable<HighlightSet.Entry> highlights, HighlightType mainType, Hex origin, Color color)
        {
            HighlightSet hs = new HighlightSet(origin, highlights, mainType);
            hs.color = color;
            _sets.Add(hs);
            _manager.AddHighlight(hs);
            return hs;
        }

        /// <summary>Remove a HighlightSet that was added using Add() with the passed fade-out behavior</summary>
        public void Remove(HighlightSet set, HighlightSet.Behavior style = HighlightSet.Behavior.Instant)
        {
            // Throws for a set this overlay did not add, or one already removed, and leaves the
            // manager untouched.
            if (!_sets.Contains(set))
                throw new Exception("The passed HighlightSet does not belong to this Overlay!");
            // The set leaves the list before it is destroyed, so a repeated Remove hits the
            // ownership check.
            _sets.Remove(set);
            _manager.DestroyHighlight(set, style);
        }

        /// <summary>Remove all the HighlightSets that were added using Add() with the passed fade-out behavior</summary>
        public virtual void Clear(HighlightSet.Behavior style = HighlightSet.Behavior.Instant)
        {
            // Each set is destroyed with the given style, then the list is emptied. Clearing an
            // empty overlay does nothing.
            foreach (HighlightSet set in _sets)
                _manager.DestroyHighlight(set, style);
            _sets.Clear();
        }
    }
}
