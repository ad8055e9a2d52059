/*
 * Plan scores the engine's current hex with a FieldScore, then scores the move target of each
 * train state option, and keeps the strictly best one. Rating is the gain over staying, and Act
 * orders the unit to that hex.
 */
using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    /// <summary>
    /// Moves the train engine to the reachable placement whose engine hex scores best; it rates
    /// the gain over staying and does nothing when no placement beats staying.
    /// </summary>
    public class TrainMoveActivity : UnitActivity
    {
        private readonly FieldScore _fieldScore;
        private readonly Priorities _priority;
        private Hex _target;
        private float _rating;

        public TrainMoveActivity(UnitPerspective unitPerspective, Priorities priority, FieldScore.Weights weights) : base(unitPerspective)
        {
            _priority = priority;
            _fieldScore = new FieldScore(unitPerspective, weights);
        }

        public override void Plan()
        {
            _target = null;
            _rating = 0;

            var squad = Actor.Squad as TrainSquad;
            // Without a train squad, a move module, or a module that can move, the target stays
            // null and Rating stays 0, so the activity reports priority 0.
            if (squad == null || squad.TrainPerspective.MoveModule == null || !squad.TrainPerspective.MoveModule.CanMove())
                return;

            var stay = _fieldScore.Evaluate(Actor.Position);
            var best = stay;
            foreach (var state in squad.TrainPerspective.TrainStateOptions)
            {
                // Only each state's move target hex is scored, not the rest of the train.
                var score = _fieldScore.Evaluate(state.MoveTarget);
                if (score > best)
                {
                    best = score;
                    _target = state.MoveTarget;
                }
            }
            // Example: staying scores 4 and the best option scores 7, so Rating is 3; if no option
            // beats 4, the target stays null and Rating is 0.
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
