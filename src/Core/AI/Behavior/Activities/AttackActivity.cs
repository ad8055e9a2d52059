using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    /// <summary>
    /// Attacks the best scored squad target in reach of the unit's current hex, with a weapon
    /// whose action the unit can still pay.
    /// </summary>
    public class AttackActivity : UnitActivity
    {
        private readonly FieldScore _fieldScore;
        private AttackOption _attackOption;
        private float _rating;

        public AttackActivity(UnitPerspective unitPerspective, FieldScore.Weights weights) : base(unitPerspective)
        {
            _fieldScore = new FieldScore(unitPerspective, weights);
            _fieldScore.VerifyAttackActionPayable = true;
        }

        public override void Plan()
        {
            _rating = _fieldScore.Evaluate(Actor.Position, out _attackOption);
        }

        public override Order Act()
        {
            return Actor.InteractWith(_attackOption.Target);
        }

        public override void Simulate(Forecast forecast)
        {
            if (_attackOption != null)
                forecast.Add(Actor.Unit, _attackOption);
        }

        public override int Priority
        {
            // the same as conquering and collecting boons, above the plain moves
            get { return _attackOption != null ? 2 : 0; }
        }

        public override float Rating
        {
            get { return _attackOption != null ? _rating : 0; }
        }
    }
}
