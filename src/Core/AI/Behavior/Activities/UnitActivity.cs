using System;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    public abstract class UnitActivity : IBehaviorTreeNode
    {
        protected UnitActivity(UnitPerspective p) { throw new NotImplementedException(); }

        public enum Priorities {
            Takeover,
            RetreatToSafety,
            MoveToAttack,
            SupportAttack
        }

        public virtual void Plan() { }

        public virtual Orders.Order Act() { throw new NotImplementedException(); }

        public virtual int Priority { get; set; }
        public virtual float Rating { get; set; }
        public GalsaNia.BW.Game.Core.AI.UnitPerspective Actor { get; set; }
        protected UnitActivity() { }
        public virtual void Simulate(Intel.Forecast forecast) { }
    }
}
