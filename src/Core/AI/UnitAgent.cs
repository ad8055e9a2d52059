/*
 * Drives one AI-controlled unit through its perspective and a behavior tree root. The unit, its
 * position and its squad are all read from the perspective, so the agent keeps no copy of them.
 * Prepare clears the perspective's cache, Plan runs the tree's planning, and Act and Simulate pass
 * through to the root only when its priority is positive.
 */
using GalsaNia.BW.Game.Core.AI.Behavior;
using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using Action = GalsaNia.BW.Game.Core.Units.Action;

namespace GalsaNia.BW.Game.Core.AI
{
    public class UnitAgent
    {
        private readonly UnitPerspective _perspective;
        private RootNode _behaviorRoot;

        public UnitAgent(UnitPerspective perspective)
        {
            _perspective = perspective;
            _behaviorRoot = new RootNode();
        }

        public UnitPerspective Perspective
        {
            get { return _perspective; }
        }

        public Unit Unit
        {
            get { return _perspective.Unit; }
        }

        public Hex Position
        {
            get { return _perspective.Position; }
        }

        /// <summary>
        /// Counts Move and Joker actions alike, one each. For example, Move, Joker and Attack give
        /// 2. ToList takes the available actions once, so the perspective's sequence is read only a
        /// single time.
        /// </summary>
        public int CountAvailableMoveActions()
        {
            List<Action> cachedActions = _perspective.AvailableActions.ToList();
            int moveActions = 0;
            foreach (Action action in cachedActions)
            {
                if (action.Type == ActionType.Move)
                    moveActions++;
                if (action.Type == ActionType.Joker)
                    moveActions++;
            }
            return moveActions;
        }

        public void Plan()
        {
            _behaviorRoot.Plan();        
        }

        /// <summary>
        /// A root priority of zero or less means no behavior wants to act, so no order is produced
        /// and callers must handle null.
        /// </summary>
        public Order Act()
        {
            if (_behaviorRoot.Priority > 0)
                return _behaviorRoot.Act();
            return null;
        }

        /// <summary>
        /// Uses the same priority gate as Act; with a non-positive priority the forecast is left
        /// unchanged.
        /// </summary>
        public void Simulate(Forecast forecast)
        {
            if (_behaviorRoot.Priority > 0)
                _behaviorRoot.Simulate(forecast);
        }

        public RootNode Behavior
        {
            get { return _behaviorRoot; }
        }

        public Squad Squad 
        {
            get { return _perspective.Squad; }
            // The setter writes through to the perspective, so the new squad is seen by anything
            // else that reads that perspective.
            set { _perspective.Squad = value; }
        }

        public void Prepare()
        {
            _perspective.ClearCache();
        }

        /// <summary>
        /// Yields null when the perspective reports that no upgrade is possible; otherwise it
        /// returns the perspective's chosen upgrade.
        /// </summary>
        public UpgradeOrder TryUpgrade()
        {
            if (_perspective.CanUpgrade())
                return _perspective.ChoseUpgrade();
            return null;
        }
    }
}
