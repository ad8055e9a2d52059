namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    public class MoveToAttackActivity : UnitActivity
    {
        public MoveToAttackActivity(UnitPerspective unitPerspective, Intel.FieldScore.Weights avoidlethal) { }

        public MoveToAttackActivity(UnitPerspective unitPerspective, Priorities retreatToSafety, Intel.FieldScore.Weights supportAttack) { }
    }
}
