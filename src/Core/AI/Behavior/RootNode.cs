/*
 * Sits in front of one behavior tree node and forwards Act, Plan, Simulate, Priority and Rating to
 * it, so the active child can be swapped with Set. Priority and Rating give 0 while no child is
 * set, but the other members use the child directly, so Set must come before them.
 */
using System;
using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.AI.Behavior
{
    public class RootNode : IBehaviorTreeNode
    {
        private IBehaviorTreeNode _childNode = null;

        public RootNode()
        {
        }

        public int Priority
        {
            get
            {
                if (_childNode == null)
                    return 0;
                return _childNode.Priority;
            }
        }

        public float Rating
        {
            get
            {
                if (_childNode == null)
                    return 0;
                return _childNode.Rating;
            }
        }

        /// <summary>
        /// Passing null returns to the unset state.
        /// </summary>
        public void Set(IBehaviorTreeNode child)
        {
            _childNode = child;
        }

        public Order Act()
        {
            return _childNode.Act();
        }

        public void Plan()
        {
            _childNode.Plan();
        }

        public void Simulate(Forecast forecast)
        {
            _childNode.Simulate(forecast);
        }

        public String childNodeName
        {
            get { return _childNode.ToString(); }
        }
    }
}
