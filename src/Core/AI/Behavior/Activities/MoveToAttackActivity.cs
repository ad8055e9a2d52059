/*
 * Plan scores every reachable hex with a FieldScore and keeps the highest scoring one whose attack
 * option passes the Accepts hook. Act then orders the move there, and Simulate adds the expected
 * attack to the squad's forecast. Priority and Rating stay 0 until Plan finds such a hex, so the
 * activity must be planned before they are read.
 */
using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    /// <summary>
    /// Moves to the best scored reachable hex from which a squad target can be attacked; the
    /// attack itself is left to an AttackActivity once the unit stands there.
    /// </summary>
    public class MoveToAttackActivity : UnitActivity
    {
        /// <summary>
        /// Protected so a subclass can change how hexes are scored, as MoveToSupportActivity does
        /// with UseForecast.
        /// </summary>
        protected readonly FieldScore _fieldScore;
        private readonly Priorities _priority;
        private Hex _target;
        private AttackOption _attackOption;
        private float _rating;

        public MoveToAttackActivity(UnitPerspective unitPerspective, FieldScore.Weights weights)
            : this(unitPerspective, Priorities.MoveToAttack, weights)
        {
        }

        public MoveToAttackActivity(UnitPerspective unitPerspective, Priorities priority, FieldScore.Weights weights) : base(unitPerspective)
        {
            _priority = priority;
            _fieldScore = new FieldScore(unitPerspective, weights);
        }

        public override void Plan()
        {
            _target = null;
            _attackOption = null;
            // Starting from the lowest value lets any accepted option win the first comparison.
            _rating = FieldScore.CRAZY_LOW_VALUE;

            foreach (var hex in Actor.MoveOptions)
            {
                AttackOption option;
                var score = _fieldScore.Evaluate(hex, out option);
                // Only a strictly higher score replaces the choice, so on a tie the first hex
                // found is kept.
                if (option != null && Accepts(option) && score > _rating)
                {
                    _rating = score;
                    _target = hex;
                    _attackOption = option;
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to reject options; the base accepts every one.
        /// </summary>
        protected virtual bool Accepts(AttackOption option)
        {
            return true;
        }

        public override Order Act()
        {
            return Actor.MoveTo(_target);
        }

        public override void Simulate(Forecast forecast)
        {
            if (_attackOption != null)
                forecast.Add(Actor.Unit, _attackOption);
        }

        public override int Priority
        {
            get { return _target != null ? (int)_priority : 0; }
        }

        public override float Rating
        {
            // This is the raw best score, not a gain over staying as in MoveActivity.
            get { return _target != null ? _rating : 0; }
        }
    }
}
