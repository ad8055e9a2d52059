using System;

namespace GalsaNia.BW.Game.Core.AI.Behavior
{
    public class UnitActionRequirement : IBehaviorTreeNode
    {
        public UnitActionRequirement(UnitPerspective unitPerspective, Units.ActionType[] actionTypes, IBehaviorTreeNode child) { throw new NotImplementedException(); }

        public float Rating { get { throw new NotImplementedException(); } }

        public int Priority { get { throw new NotImplementedException(); } }

        public Orders.Order Act() { throw new NotImplementedException(); }

        public void Plan() { throw new NotImplementedException(); }

        public void Simulate(Intel.Forecast forecast) { throw new NotImplementedException(); }
    }
}
