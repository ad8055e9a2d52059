/*
 * Carries the rectangle of an area that changed to the handlers of an area-change event.
 */
using System;
using Pixelpracht.Geometry2D;

namespace GalsaNia.BW.Game.Core
{
    public class AreaChangeEventArgs : EventArgs
    {
        public Rectangle2D DirtyRect;

        public AreaChangeEventArgs(Rectangle2D dirtyRect)
        {
            DirtyRect = dirtyRect;
        }
    }

}
