/*
 * Base for trigger actions: subclasses implement Execute on an event context, may hook into a
 * game, and share a dispose pattern whose flag limits cleanup to one run.
 */
using System;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Triggers
{
    public abstract class Action : IDisposable
    {
        [NonSerialized] bool _disposed;
        public abstract void Execute(IEventContext e);

        // Virtual methods to conform with mapping API if required
        public virtual void RegisterWithGame(GameInstance game)
        {

        }

        public void Dispose()
        {
            Dispose(true);
            // Skips the finalizer, since cleanup already ran.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed)
                return;
            if (explicitCall)
            {
                /* Clean references to other disposable objects here */
            }

            _disposed = true;
        }

        ~Action()
        {
            // False keeps the finalizer from touching managed references.
            Dispose(false);
        }

        public virtual void UnregisterFromGame()
        {

        }
    }
}
