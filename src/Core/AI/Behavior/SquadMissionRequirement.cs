using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior
{
    /// <summary>
    /// Lets its child act only while the squad has the given mission; checked when the node is
    /// planned.
    /// </summary>
    public class SquadMissionRequirement : IBehaviorTreeNode
    {
        private readonly Squad _squad;
        private readonly Squad.SquadMission _mission;
        private readonly IBehaviorTreeNode _child;
        private bool _fulfilled = false;

        public SquadMissionRequirement(Squad squad, Squad.SquadMission mission, IBehaviorTreeNode child)
        {
            _squad = squad;
            _mission = mission;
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
            _fulfilled = _squad.Mission == _mission;
            if (_fulfilled)
                _child.Plan();
        }

        public void Simulate(Forecast forecast)
        {
            _child.Simulate(forecast);
        }
    }
}
