namespace GalsaNia.BW.Game.Core.AI.Behavior
{
    /// <summary>
    /// Lets its child act only while the unit has all the given actions left (a joker stands in for
    /// any); checked when the node is planned.
    /// </summary>
    public class UnitActionRequirement : LambdaConditionNode
    {
        public UnitActionRequirement(UnitPerspective unitPerspective, Units.ActionType[] actionTypes, IBehaviorTreeNode child)
            : base(unitPerspective, unit => unit.VerifyActionsAvailable(actionTypes), child)
        {
        }
    }
}
