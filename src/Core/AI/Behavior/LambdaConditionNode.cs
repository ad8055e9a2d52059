/*
 * Plan evaluates the condition once per pass and plans the child only when it holds. Priority
 * reports the child's priority while the last result held, else 0. Rating, Act and Simulate go
 * straight to the child whatever the condition.
 */
using System;
using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior
{
    /// <summary>
    /// Lets its child act only while the condition holds for the unit; checked when the node is
    /// planned.
    /// </summary>
    public class LambdaConditionNode : IBehaviorTreeNode
    {
        private readonly UnitPerspective _unit;
        private readonly Func<UnitPerspective, bool> _condition;
        private readonly IBehaviorTreeNode _child;
        /// <summary>
        /// Result of the last Plan; it is false until Plan runs, so a fresh node reports priority
        /// 0.
        /// </summary>
        private bool _fulfilled = false;

        public LambdaConditionNode(UnitPerspective unitPerspective, Func<UnitPerspective, bool> condition, IBehaviorTreeNode child)
        {
            _unit = unitPerspective;
            _condition = condition;
            _child = child;
        }

        public float Rating
        {
            get { return _child.Rating; }
        }

        public int Priority
        {
            get { return _fulfilled ? _child.Priority : 0; }
        }

        public Order Act()
        {
            return _child.Act();
        }

        public void Plan()
        {
            _fulfilled = _condition(_unit);
            if (_fulfilled)
                _child.Plan();
        }

        /// <summary>
        /// Forwarded whether or not the condition held on the last Plan.
        /// </summary>
        public void Simulate(Forecast forecast)
        {
            _child.Simulate(forecast);
        }
    }
}
