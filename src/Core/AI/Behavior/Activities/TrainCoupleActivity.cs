/*
 * Plan asks the train squad's perspective for this unit's coupling targets and keeps the first.
 * Act hands that target to the train's Couple order. A unit outside a TrainSquad, or one without
 * targets, reports priority 0.
 */
using System.Linq;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    /// <summary>
    /// Couples the unit to an adjacent car of its train squad that may be coupled to it.
    /// </summary>
    public class TrainCoupleActivity : UnitActivity
    {
        private readonly Priorities _priority;
        private UnitAgent _target;

        public TrainCoupleActivity(UnitPerspective unitPerspective, Priorities priority) : base(unitPerspective)
        {
            _priority = priority;
        }

        private TrainPerspective Train
        {
            get
            {
                var squad = Actor.Squad as TrainSquad;
                return squad != null ? squad.TrainPerspective : null;
            }
        }

        public override void Plan()
        {
            // FirstOrDefault gives null when there is no target, which also sets Priority and
            // Rating to 0.
            _target = Train != null ? Train.GetValidCoupleTargets(Actor.Unit).FirstOrDefault() : null;
        }

        public override Order Act()
        {
            // Meant to run only after Plan found a target, which implies the unit is in a train
            // squad.
            return Train.Couple(Actor, _target);
        }

        public override int Priority
        {
            get { return _target != null ? (int)_priority : 0; }
        }

        public override float Rating
        {
            get { return _target != null ? 1 : 0; }
        }
    }
}
