namespace GalsaNia.BW.Game.Core.AI.Behavior
{
    /// <summary>
    /// Lets its child act only while the squad has the given mission; checked when the node is
    /// planned.
    /// </summary>
    public class SquadMissionRequirement : LambdaConditionNode
    {
        public SquadMissionRequirement(Squad squad, Squad.SquadMission mission, IBehaviorTreeNode child)
            : base(null, unit => squad.Mission == mission, child)
        {
        }
    }
}
