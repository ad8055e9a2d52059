using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.AI
{
    /// <summary>
    /// A group of AI units that act together: they share targets, an operation area (the moves
    /// needed to reach the squad's primary target) and a distribution (the moves needed to reach
    /// the squad's position). Act gives one order per call.
    /// </summary>
    public class Squad
    {
        public enum SquadMission {
            DefendSquadPosition,
            AvoidCombat,
            PatrolPath,
            SearchAndDestroy
        }
        public enum SquadState {
            Active,
            WakeOnAttack
        }

        /// <summary>
        /// Points of interest closer than this to the squad count as visited.
        /// </summary>
        private const int POINT_OF_INTEREST_REACHED = 2;

        private readonly List<UnitAgent> _members = new List<UnitAgent>();
        private Hex _operationAreaTarget;

        public Squad(PlayerPerspective persp)
        {
            Perspective = persp;
            Targets = new TargetAcquisition(persp);
            OperationArea = new FieldValueLayer();
            Distribution = new FieldValueLayer();
            Properties = new Dictionary<string, float>();
            Mission = SquadMission.DefendSquadPosition;
            State = SquadState.Active;
            CombatRadius = 10;
        }

        public virtual string Type
        {
            get { return "Squad"; }
        }

        public Hex OperationAreaRefPoint { get; set; }
        public SquadMission Mission { get; set; }
        public SquadState State { get; set; }
        public string Name { get; set; }
        public TargetAcquisition Targets { get; private set; }
        public PlayerPerspective Perspective { get; private set; }
        public FieldValueLayer OperationArea { get; private set; }
        public FieldValueLayer Distribution { get; private set; }
        public IDictionary<string, float> Properties { get; private set; }
        public int CombatRadius { get; set; }

        public IEnumerable<UnitAgent> Members
        {
            get { return _members; }
        }

        /// <summary>
        /// Members on the map by the priority, then the rating, of their planned behaviour.
        /// </summary>
        public IEnumerable<UnitAgent> PriorityOrderedMembers
        {
            get { return _members.Where(m => m.Unit.Placement.IsOnMap).OrderByDescending(m => m.Behavior.Priority).ThenByDescending(m => m.Behavior.Rating).ToList(); }
        }

        /// <summary>
        /// The centre of the members on the map; without any, the operation area's reference
        /// point, else the origin.
        /// </summary>
        public Hex SquadPosition
        {
            get
            {
                var positions = _members.Where(m => m.Unit.Placement.IsOnMap).Select(m => m.Position).ToList();
                if (positions.Count == 0)
                    return OperationAreaRefPoint ?? Hex.ORIGIN;

                return new Hex(positions.Sum(p => p.X) / positions.Count, positions.Sum(p => p.Y) / positions.Count);
            }
        }

        /// <summary>
        /// Called once a turn, when the squad becomes the acting one: forgets last turn's
        /// forecast and lays the distribution around where the squad now stands.
        /// </summary>
        public virtual void BeginAct()
        {
            Targets.AdjustBy(null);
            Distribution.Clear();
            if (_members.Count == 0)
                return;

            var center = SquadPosition;
            Distribution.Add(center, 0);
            foreach (var fv in Perspective.ComputeDistanceField(center, new SquadMoveCostProvider(this, Perspective.Game.Map)))
                Distribution.Add(fv.Field, fv.Value);
        }

        /// <summary>
        /// Queues an upgrade, else the order of the first member in rank order that has one, and
        /// returns false; returns true when the squad is done for this turn (not active, or no
        /// member has an order left).
        /// </summary>
        public virtual bool Act()
        {
            if (State != SquadState.Active)
                return true;

            Logger.Log("Squad " + Name + " is acting... Member Count: " + _members.Count, LogLevel.Log);

            UpdateTargets();
            UpdateOperationArea();

            UpgradeOrder upgrade = UpgradeUnits();
            if (upgrade != null)
            {
                QueueOrder(upgrade);
                return false;
            }

            // A squad acts only with its members on the map.
            var members = _members.Where(m => m.Unit.Placement.IsOnMap).ToList();
            foreach (var member in members) member.Prepare();
            foreach (var member in members) member.Plan();

            // the intents of all members, so the next plan knows which targets need support
            var forecast = new Forecast();
            foreach (var member in members) member.Simulate(forecast);

            Order order = null;
            foreach (var member in PriorityOrderedMembers)
            {
                order = member.Act();
                if (order != null)
                    break;
            }
            Targets.AdjustBy(forecast);

            if (order == null)
                return true;

            QueueOrder(order);
            return false;
        }

        /// <summary>
        /// Forces the operation area to be laid anew.
        /// </summary>
        public virtual void Invalidate()
        {
            OperationArea.Clear();
        }

        /// <summary>
        /// The attackable enemies within the combat radius of the squad and of its reference
        /// point, and the boons within it of the squad; points of interest the squad reached are
        /// dropped.
        /// </summary>
        public void UpdateTargets()
        {
            var position = SquadPosition;
            Targets.ClearTargets();
            Targets.FindAttackableTargets(position, CombatRadius);
            if (OperationAreaRefPoint != null)
                Targets.FindAttackableTargets(OperationAreaRefPoint, CombatRadius);

            Targets.ClearBoons();
            Targets.FindBoons(position, CombatRadius);

            Targets.RemoveClosePointsOfInterest(position, POINT_OF_INTEREST_REACHED);
        }

        public void Disband()
        {
            foreach (var member in _members.ToList())
                Remove(member);
        }

        public void Add(UnitAgent unitAi)
        {
            _members.Add(unitAi);
            unitAi.Squad = this;
        }

        public void Remove(UnitAgent unitAgent)
        {
            if (_members.Remove(unitAgent))
                unitAgent.Squad = null;
        }

        /// <summary>
        /// The upgrade of the first member that has one open, or null.
        /// </summary>
        protected UpgradeOrder UpgradeUnits()
        {
            foreach (var member in _members)
            {
                var order = member.TryUpgrade();
                if (order != null)
                    return order;
            }
            return null;
        }

        protected void QueueOrder(Order order)
        {
            Perspective.QueueOrder(order);
        }

        /// <summary>
        /// Lays the operation area anew when the primary target changed or the area was
        /// invalidated: along the route when there is one, else as the moves needed to reach the
        /// target. Without a target the area stays empty.
        /// </summary>
        protected void RebuildOperationArea(Hex primTar, IEnumerable<FieldValue> route)
        {
            if (primTar == _operationAreaTarget && !OperationArea.Empty)
                return;

            _operationAreaTarget = primTar;
            OperationArea.Clear();
            if (primTar == null)
                return;

            if (route == null)
            {
                OperationArea.Add(primTar, 0);
                route = Perspective.ComputeDistanceField(primTar, new SquadMoveCostProvider(this, Perspective.Game.Map));
            }
            foreach (var fv in route)
                OperationArea.Add(fv.Field, fv.Value);
        }

        /// <summary>
        /// The primary target by mission: the enemies' centre when searching and destroying, the
        /// closest point of interest when patrolling, else the reference point.
        /// </summary>
        private void UpdateOperationArea()
        {
            Hex primTar = OperationAreaRefPoint;
            if (Mission == SquadMission.SearchAndDestroy)
                primTar = Targets.GetTargetGroupPosition(Targets.GetClosestPointOfInterest(primTar ?? SquadPosition));
            else if (Mission == SquadMission.PatrolPath)
                primTar = Targets.GetClosestPointOfInterest(primTar);

            RebuildOperationArea(primTar, null);
        }
    }
}
