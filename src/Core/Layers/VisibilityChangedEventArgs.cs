/*
 * Event data for a visibility change: either a set of changed nodes, or, with the parameterless
 * constructor, allChanged set and no node set given.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class VisibilityChangedEventArgs : EventArgs
    {
        public HashSet<VisibilityLayer.VisNode> changedNodes;
        public bool allChanged = false;

        public VisibilityChangedEventArgs()
        {
            allChanged = true;
            changedNodes = null;
        }

        public VisibilityChangedEventArgs(HashSet<VisibilityLayer.VisNode> changedNodes)
        {
            this.changedNodes = changedNodes;
        }
    }
}
