using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior
{
    /// <summary>
    /// Lets its child act only while the unit has all the given actions left (a joker stands in for
    /// any); checked when the node is planned.
    /// </summary>
    public class UnitActionRequirement : IBehaviorTreeNode
    {
        private readonly UnitPerspective _unit;
        private readonly Units.ActionType[] _actionTypes;
        private readonly IBehaviorTreeNode _child;
        private bool _fulfilled = false;

        public UnitActionRequirement(UnitPerspective unitPerspective, Units.ActionType[] actionTypes, IBehaviorTreeNode child)
        {
            _unit = unitPerspective;
            _actionTypes = actionTypes;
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
            _fulfilled = _unit.VerifyActionsAvailable(_actionTypes);
            if (_fulfilled)
                _child.Plan();
        }

        public void Simulate(Forecast forecast)
        {
            _child.Simulate(forecast);
        }
    }
}
