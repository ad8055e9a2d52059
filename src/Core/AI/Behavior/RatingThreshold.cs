using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior
{
    /// <summary>
    /// Lets its child act only when the child's rating reaches the threshold; below it the node's
    /// priority is 0.
    /// </summary>
    public class RatingThreshold : IBehaviorTreeNode
    {
        private readonly float _threshold;
        private readonly IBehaviorTreeNode _child;

        public RatingThreshold(float threshold, IBehaviorTreeNode child)
        {
            _threshold = threshold;
            _child = child;
        }

        public float Rating
        {
            get { return _child.Rating; }
        }

        public int Priority
        {
            get { return _child.Rating >= _threshold ? _child.Priority : 0; }
        }

        public Order Act()
        {
            return _child.Act();
        }

        public void Plan()
        {
            _child.Plan();
        }

        public void Simulate(Forecast forecast)
        {
            _child.Simulate(forecast);
        }
    }
}
