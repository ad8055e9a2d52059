using GalsaNia.BW.Game.Core.AI.Intel;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    /// <summary>
    /// Moves to the best scored reachable hex from which the unit can join an attack that the
    /// squad's forecast shows is under way but can't kill its target.
    /// </summary>
    public class MoveToSupportActivity : MoveToAttackActivity
    {
        public MoveToSupportActivity(UnitPerspective unitPerspective, FieldScore.Weights weights)
            : base(unitPerspective, Priorities.SupportAttack, weights)
        {
            _fieldScore.UseForecast = true;
        }

        protected override bool Accepts(AttackOption option)
        {
            return Actor.Squad.Targets.IsSupportRequired(option.Target);
        }
    }
}
