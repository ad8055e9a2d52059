/*
 * Routes unit and order events from a game instance to registered listeners, chosen by listener
 * type. EventFeed keeps the listener list and hands out snapshots of it. GameEventFeed subscribes
 * to the game's unit and order events in its constructor and, while Enabled, calls the abstract
 * callback of each listener of the matching type. A listener belongs to at most one feed at a
 * time, because Add first detaches it through StopListening, which removes it from the feed its
 * Feed field points at.
 */
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.AI
{
    public class EventFeed
    {
        /// <summary>
        /// Registration order is kept, so listeners of one type are called in the order they were
        /// added.
        /// </summary>
        List<FeedListener> _listeners = new List<FeedListener>();

        /// <summary>
        /// Filters by runtime type, so a listener is reached only through the callback base class
        /// it derives from.
        /// </summary>
        protected IEnumerable<T> FeedListeners<T>() where T : FeedListener
        {
            return _listeners.OfType<T>().ToArray();       // create a copy since listeners could remove themselves in the meantime.
        }

        /// <summary>
        /// Adding a listener that is already in this feed removes it and appends it again, so it is
        /// never listed twice and moves to the end of the call order. Feed is set from this cast,
        /// so it stays null on a plain EventFeed, and StopListening then has no feed to remove the
        /// listener from.
        /// </summary>
        public void Add(FeedListener listener)
        {
            listener.StopListening(); // Make sure a listener can only register once.
            _listeners.Add(listener);
            listener.Feed = this as GameEventFeed;
        }

        public void Remove(FeedListener feedListener)
        {
            // Removing a listener that is not registered does nothing, and the listener's Feed
            // field is left as it was; StopListening is what clears it.
            _listeners.Remove(feedListener);
        }

        /// <summary>
        /// This should only be done to shutdown the whole event feed!
        /// 
        /// Known usages:
        /// 
        /// - Server is shutting down and must remove Event feeds 
        /// - Host/Server is in pause mode and performs no ai operations
        /// </summary>        
        public void Clear()
        {
            // Iterates a copy because each StopListening calls Remove on this list; the Clear that
            // follows also drops entries whose Feed was null and so were not removed.
            _listeners.ToList().ForEach(l => l.StopListening());
            _listeners.Clear();
        }

        public class FeedListener
        {
            /// <summary>
            /// Set only by Add; null means the listener is not attached to a feed.
            /// </summary>
            public GameEventFeed Feed;

            public void StopListening()
            {
                if (Feed != null) {
                    Feed.Remove(this);
                    Feed = null;
                }
            }
        }
    }

    /// <summary>
    /// Enabled starts as the constructor's argument. Events that arrive while it is false are
    /// dropped, not queued.
    /// </summary>
    public class GameEventFeed : EventFeed
    {
        public bool Enabled = false;

        public GameEventFeed(GameInstance context, bool enabled)
        {
            Enabled = enabled;
            // Subscribing in the constructor means the feed receives events as soon as it exists;
            // Enabled is the only switch that decides whether they are passed on.
            context.Units.OnUnitChangedTeam += new EventHandler<UnitChangedEventArgs>(Units_OnUnitChangedTeam);
            context.Units.OnUnitRemoved += new EventHandler<UnitEventArgs>(Units_OnUnitRemoved);
            context.Units.OnUnitLevelUp += new EventHandler<UnitEventArgs>(Units_OnUnitLevelUp);

            context.OrderDispatcher.OnOrderDispatched += new EventHandler<Core.Orders.OrderEventArgs>(OrderDispatcher_OnOrderDispatched);
        }

        void Units_OnUnitLevelUp(object sender, GalsaNia.BW.Game.Core.Units.UnitEventArgs.UnitEventArgs e)
        {
            if (!Enabled)
                return;

            foreach (var l in FeedListeners<UnitLevelUpFeedListener>())
                l.UnitLevelUp(e.Unit);
        }

        void OrderDispatcher_OnOrderDispatched(object sender, Core.Orders.OrderEventArgs e)
        {
            if (!Enabled)
                return;

            foreach (var l in FeedListeners<OrderDispatchedFeedListener>())
                l.OrderDispatched(e.Order, e.Success);
        }

        /// <summary>
        /// Removal reuses the UnitLost callback, so listeners cannot tell a removed unit from one
        /// that changed team.
        /// </summary>
        void Units_OnUnitRemoved(object sender, GalsaNia.BW.Game.Core.Units.UnitEventArgs.UnitEventArgs e)
        {
            if (!Enabled)
                return;

            foreach (var l in FeedListeners<UnitLostFeedListener>())
                l.UnitLost(e.Unit);
        }

        /// <summary>
        /// A team change is delivered as a loss followed by a gain of the same unit: every UnitLost
        /// listener runs before any UnitReceived listener, so squads that held the unit drop it
        /// before a new owner may enlist it.
        /// </summary>
        void Units_OnUnitChangedTeam(object sender, Core.Units.UnitEventArgs.UnitChangedEventArgs e)
        {
            if (!Enabled)
                return;

            foreach (var l in FeedListeners<UnitLostFeedListener>())
                l.UnitLost(e.Unit);
            
            foreach (var l in FeedListeners<UnitReceivedFeedListener>())
                l.UnitReceived(e.Unit);
        }

        /// <summary>
        /// Each abstract base selects one kind of event; FeedListeners&lt;T&gt; picks listeners by
        /// these types.
        /// </summary>
        public abstract class UnitLostFeedListener : FeedListener
        {
            public abstract void UnitLost(Unit unit);
        }

        public abstract class UnitReceivedFeedListener : FeedListener
        {
            public abstract void UnitReceived(Unit unit);
        }

        public abstract class UnitLevelUpFeedListener : FeedListener
        {
            public abstract void UnitLevelUp(Unit unit);
        }

        public abstract class OrderDispatchedFeedListener : FeedListener
        {
            public abstract void OrderDispatched(Order order, bool success);
        }
    }
}
