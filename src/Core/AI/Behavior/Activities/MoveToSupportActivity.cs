using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    /// <summary>
    /// Moves to the best scored reachable hex from which the unit can join an attack that the
    /// squad's forecast shows is under way but can't kill its target.
    /// </summary>
    public class MoveToSupportActivity : UnitActivity
    {
        private readonly FieldScore _fieldScore;
        private Hex _target;
        private AttackOption _attackOption;
        private float _rating;

        public MoveToSupportActivity(UnitPerspective unitPerspective, FieldScore.Weights weights) : base(unitPerspective)
        {
            _fieldScore = new FieldScore(unitPerspective, weights);
            _fieldScore.UseForecast = true;
        }

        public override void Plan()
        {
            _target = null;
            _attackOption = null;
            _rating = FieldScore.CRAZY_LOW_VALUE;

            foreach (var hex in Actor.MoveOptions)
            {
                AttackOption option;
                var score = _fieldScore.Evaluate(hex, out option);
                if (option != null && Actor.Squad.Targets.IsSupportRequired(option.Target) && score > _rating)
                {
                    _rating = score;
                    _target = hex;
                    _attackOption = option;
                }
            }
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
            get { return _target != null ? (int)Priorities.SupportAttack : 0; }
        }

        public override float Rating
        {
            get { return _target != null ? _rating : 0; }
        }
    }
}
