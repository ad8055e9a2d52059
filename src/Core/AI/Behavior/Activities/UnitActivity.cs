using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    /// <summary>
    /// A leaf of a unit's behaviour tree: Plan works out what the unit would do, Priority above 0
    /// says it can, Rating how good it is, and Act gives the order for it.
    /// </summary>
    public abstract class UnitActivity : IBehaviorTreeNode
    {
        /// <summary>
        /// The priority an activity reports while it can act; inside an InSequence selector only
        /// "above 0" counts, inside InParallel the higher one wins.
        /// </summary>
        public enum Priorities {
            Takeover = 3,
            RetreatToSafety = 1,
            MoveToAttack = 2,
            SupportAttack = 2
        }

        protected UnitActivity(UnitPerspective p)
        {
            Actor = p;
        }

        public UnitPerspective Actor { get; private set; }

        public virtual void Plan() { }

        public abstract Order Act();

        public abstract int Priority { get; }

        public abstract float Rating { get; }

        public virtual void Simulate(Intel.Forecast forecast) { }
    }
}
