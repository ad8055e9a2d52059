using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    /// <summary>
    /// Uses the unit on itself, e.g. to switch its mode, whenever that is possible.
    /// </summary>
    public class SelfInteractActivity : UnitActivity
    {
        private bool _possible = false;

        public SelfInteractActivity(UnitPerspective unitPerspective) : base(unitPerspective)
        {
        }

        public override void Plan()
        {
            _possible = Actor.CanSelfInteract();
        }

        public override Order Act()
        {
            return Actor.SelfInteract();
        }

        public override int Priority
        {
            get { return _possible ? 1 : 0; }
        }

        public override float Rating
        {
            get { return 0; }
        }
    }
}
