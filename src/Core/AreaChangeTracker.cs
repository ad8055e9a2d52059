/*
 * Collects one bounding rectangle of changed area from protected FlagDirty calls in derived
 * classes. BroadcastChanges hands it to OnAreaChanged subscribers, and ForgetChanges drops it;
 * both clear it, so each broadcast covers only changes since the last reset.
 */
using System;


using Pixelpracht.Geometry2D;

namespace GalsaNia.BW.Game.Core
{
    public class AreaChangeTracker : IAreaChangeTracker
    {
        protected Rectangle2D? _dirtyRect;

        private event EventHandler<AreaChangeEventArgs> OnAreaChangedInvoker;
        public event EventHandler<AreaChangeEventArgs> OnAreaChanged
        {
            add { OnAreaChangedInvoker += value; }
            remove { OnAreaChangedInvoker -= value; }
        }

        /// <summary>
        /// The first flag starts a zero-size rectangle; later ones call Add on a local copy and
        /// store it back, since Value on a nullable struct returns a copy.
        /// </summary>
        protected void FlagDirty(int x, int y)
        {
            if (!_dirtyRect.HasValue)
                _dirtyRect = new Rectangle2D(x, y, 0, 0);
            else
            {
                Rectangle2D rect = _dirtyRect.Value;
                rect.Add(x, y);
                _dirtyRect = rect;
            }
        }

        protected void FlagDirty(int x, int y, int w, int h)
        {
            if (!_dirtyRect.HasValue)
                _dirtyRect = new Rectangle2D(x, y, w, h);
            else
            {
                Rectangle2D rect = _dirtyRect.Value;
                rect.Add(new Rectangle2D(x, y, w, h));
                _dirtyRect = rect;
            }
        }

        public void ForgetChanges()
        {
            _dirtyRect = null;
        }

        public void BroadcastChanges()
        {
            // The rectangle is cleared even when no event is raised, so changes flagged with no
            // subscribers are lost.
            if (OnAreaChangedInvoker != null && _dirtyRect.HasValue)
                OnAreaChangedInvoker(this, new AreaChangeEventArgs(_dirtyRect.Value));
            _dirtyRect = null;
        }
    }
}
