using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    /// <summary>
    /// Moves to the reachable hex that scores best, combat left aside; it rates the gain over
    /// staying where the unit is and does nothing when no hex beats staying.
    /// </summary>
    public class MoveActivity : UnitActivity
    {
        private readonly FieldScore _fieldScore;
        private readonly Priorities _priority;
        private Hex _target;
        private float _rating;

        public MoveActivity(UnitPerspective unitPerspective, Priorities priority, FieldScore.Weights weights) : base(unitPerspective)
        {
            _priority = priority;
            _fieldScore = new FieldScore(unitPerspective, weights);
            _fieldScore.IgnoreCombat = true;
        }

        public override void Plan()
        {
            _target = null;
            _rating = 0;

            var stay = _fieldScore.Evaluate(Actor.Position);
            var best = stay;
            foreach (var hex in Actor.MoveOptions)
            {
                var score = _fieldScore.Evaluate(hex);
                if (score > best)
                {
                    best = score;
                    _target = hex;
                }
            }
            _rating = best - stay;
        }

        public override Order Act()
        {
            return Actor.MoveTo(_target);
        }

        public override int Priority
        {
            get { return _target != null ? (int)_priority : 0; }
        }

        public override float Rating
        {
            get { return _rating; }
        }
    }
}
