/*
 * Moves a train, a chain of hitched cars that includes this unit, over a directed navigation
 * graph. Movement points drop by one for each coupled car that has no train movement module of its
 * own. Reachable fields and paths come from two floods, one from the front car and one from the
 * back car. A node counts only if it and the nodes before it on its path give every car a valid
 * end field. A move shifts whichever end car borders the path's first hex, and EngineMoveDirection
 * records where this unit headed.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Units.Filter;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;
using static GalsaNia.BW.Game.Core.Layers.NavLayer;
using GalsaNia.BW.Game.Core.Resources;


namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class TrainMovementModule : MovementModule
    {
        public override int MovementPoints
        {
            get { return getMovementPoints(base.MovementPoints); }
        }

        /// <summary>
        /// Example: base 6 with two coupled wagons lacking TrainMovementModule gives 4. Base 2 with
        /// three such wagons gives max(1, -1) = 1, so a movable train keeps at least one point,
        /// while base 0 stays 0.
        /// </summary>
        private int getMovementPoints(int movementPoints)
        {
            if(movementPoints == 0)
                return 0;

            int coupledUnits = 0;
            foreach(Unit coupledUnit in GetTrainEnumerator())
            {
                // Cars carrying their own TrainMovementModule, this unit included, add no penalty.
                if(coupledUnit.Modules.FindFirst<TrainMovementModule>() == null)
                    ++coupledUnits;
            }

            return System.Math.Max(1, movementPoints - coupledUnits);
        }

        public TrainMovementModule(IMoveCostProvider movementCost, Map map) : base(movementCost, map) { CanMoveBackward = true; }

        /// <summary>
        /// Expects a non-empty path whose first hex borders one end of the train. Only that end car
        /// is moved and animated, directly to the path's last hex.
        /// </summary>
        protected override void internalMoveOnPath(List<Hex> path, System.Guid movementId)
        {
            Unit firstUnit = GetFirstTrainCar();
            Unit lastUnit = GetLastTrainCar();
            
            // The last car is chosen when it borders path[0]; otherwise the first car is taken to
            // border it.
            Unit movingUnit = lastUnit.Placement.Position.IsNeighbour(path[0]) ? lastUnit : firstUnit;
            Hex position = movingUnit.Placement.Position;
            SegmentDirection targetDirection;
            // A backward move keeps the car's facing, so the target direction runs from the last
            // hex toward the one before it. A forward move runs from the one before toward the
            // last hex. With a one-hex path the car's current position stands in for the previous
            // hex.
            bool moveBackward = position.IsBackwardNeighbour(movingUnit.Placement.Direction, path[0]);
            if(moveBackward)
            {
                if(path.Count >= 2)
                    targetDirection = path[path.Count - 1].GetDirection(path[path.Count - 2]);
                else
                    targetDirection = path[path.Count - 1].GetDirection(position);
            }
            else
            {
                if(path.Count >= 2)
                    targetDirection = path[path.Count - 2].GetDirection(path[path.Count - 1]);
                else
                    targetDirection = position.GetDirection(path[path.Count - 1]);
            }

            // Reset on every move, so the property is null whenever a car other than this unit
            // moved last.
            EngineMoveDirection = null;
            if(movingUnit == Container.Unit)
            {
                EngineMoveDirection = path[0];
            }
            movingUnit.MoveTo(path[path.Count - 1], targetDirection);
            // The animation starts at the old position and covers path.Count - 1 steps; the flag
            // tells it whether the car drives forward.
            movingUnit.Modules.FindFirst<MovementModule>().AnimateMoveOnPath(position, path, path.Count - 1, !moveBackward, movementId);
        }

        public Hex EngineMoveDirection { get; private set; }

        private IEnumerable<DirectedNavNode> flood(INavNodeCostProvider costProvider)
        {
            // The same field can appear in both halves, once per direction, so callers may see
            // duplicate fields.
            return floodForward(costProvider).Concat(floodBackward(costProvider));
        }

        private IEnumerable<DirectedNavNode> floodForward(INavNodeCostProvider costProvider)
        {
            SegmentDirection startDirection = GetFirstTrainCar().Placement.Direction;
            HitchModule hitch = (GetFirstTrainCar().Modules.OfType<HitchModule>()).FirstOrDefault();
            // The first car's facing starts the flood as is, unless its hitch has a front-coupled
            // unit; in that case the reversed facing is used.
            startDirection = hitch == null || hitch.FrontCoupledUnit == null ? startDirection : HexSegment.Reverse(startDirection);
            // The link provider receives all fields the train occupies. The start node is removed
            // from the result, so the train's current end is not offered as a destination.
            var linkProvider = new MultiHexUnitDirectedLinkProvider(_map.Navigation, true, GetTrainFields());
            DirectedNavNode start = linkProvider.getDirectedNavNode(GetTrainFields().First(), startDirection, true);
            _map.Navigation.InternalFlood(start, costProvider, linkProvider);
            return linkProvider.NavNodes.Except(new[] { start });
        }

        private IEnumerable<DirectedNavNode> floodBackward(INavNodeCostProvider costProvider)
        {
            SegmentDirection startDirection = GetLastTrainCar().Placement.Direction;
            HitchModule hitch = GetLastTrainCar().Modules.FindFirst<HitchModule>();
            // Mirror of the forward case: the last car's facing is reversed unless a unit is
            // coupled behind it.
            startDirection = hitch == null || hitch.BackCoupledUnit == null ? HexSegment.Reverse(startDirection) : startDirection;
            var linkProvider = new MultiHexUnitDirectedLinkProvider(_map.Navigation, true, GetTrainFields());
            DirectedNavNode start = linkProvider.getDirectedNavNode(GetTrainFields().Last(), startDirection, true);
            _map.Navigation.InternalFlood(start, costProvider, linkProvider);
            return linkProvider.NavNodes.Except(new[] { start });
        }

        public IEnumerable<DirectedNavNode> FindReachableFields(Hex startPosition, INavNodeCostProvider costProvider)
        {
            IEnumerable<DirectedNavNode> nodes = flood(costProvider);
            FieldOccupationFlags occupationFilter = FieldOccupationFlags.CONTAINER_UNIT | FieldOccupationFlags.HIDDEN_UNIT;
            // The train length is counted once here and then applied to every flooded node.
            int trainCount = GetTrainEnumerator().Count();
            foreach(DirectedNavNode navNode in nodes)
            {
                if(HasEnoughEndPoints(trainCount, navNode, occupationFilter))
                    yield return navNode;
            }
        }

        public override HashSet<Hex> FindReachableFields(Hex startPosition)
        {
            // Directed nodes collapse to their fields, and the set drops duplicates from the two
            // flood directions.
            return new HashSet<Hex>(FindReachableFields(startPosition, NavCostProvider).Select(node => node.Field));
        }

        /// <summary>
        /// Same filtering as FindReachableFields, but over a single flood: from the front car when
        /// forward is true, from the back car otherwise.
        /// </summary>
        public IEnumerable<DirectedNavNode> FindOnewayReachableFields(bool forward = true)
        {
            IEnumerable<DirectedNavNode> nodes;
            if(!forward)
            {
                nodes = floodBackward(NavCostProvider);
            }
            else
            {
                nodes = floodForward(NavCostProvider);
            }


            foreach(DirectedNavNode navNode in nodes)
            {
                if(navNode != null && (HasEnoughEndPoints(GetTrainEnumerator().Count(), navNode, FieldOccupationFlags.CONTAINER_UNIT | FieldOccupationFlags.HIDDEN_UNIT)))
                    yield return navNode;
            }
        }



        public IEnumerable<Unit> GetTrainEnumerator()
        {
            // Without a hitch the train is just this unit, so its first and last car are the same.
            HitchModule hitch = Container.FindFirst<HitchModule>();
            if(hitch != null)
                return hitch.GetTrainEnumerator();
            return new List<Unit> { Container.Unit };
        }

        public Unit GetFirstTrainCar()
        {
            return GetTrainEnumerator().First();
        }

        public Unit GetLastTrainCar()
        {
            return GetTrainEnumerator().Last();
        }

        public IEnumerable<Hex> GetTrainFields()
        {
            return GetTrainEnumerator().Select(each => each.Placement.Position);
        }

        /// <summary>
        /// Walks back from node through Previous, checking remain nodes in all. Example: a
        /// three-car train checks node, node.Previous and node.Previous.Previous, and returns true
        /// once the third passes. After Previous runs out, null nodes pass without checks, so a
        /// path shorter than the train does not fail here.
        /// </summary>
        private bool HasEnoughEndPoints(int remain, INavNode node, FieldOccupationFlags filter)
        {
            if(node != null && node.Previous == null && node.CombinedCost > 0)
                return false; // Der Knoten ist nicht erreichbar
            if(node != null)
            {
                FieldOccupationFlags occupation = node.GetOccupation(Container.Unit);
                // Fields held by a hitched unit are tested with PASSABLE_UNIT and HITCHED_UNIT
                // added to the filter.
                if((occupation & FieldOccupationFlags.HITCHED_UNIT) == FieldOccupationFlags.HITCHED_UNIT)
                {
                    if(!_unitMovement.IsValidEndPoint(node, filter | FieldOccupationFlags.PASSABLE_UNIT | FieldOccupationFlags.HITCHED_UNIT).Possible)
                        return false;
                }
                else
                {
                    if(!_unitMovement.IsValidEndPoint(node, filter).Possible)
                        return false;
                }
            }
            if(remain == 1)
                return true;
            return HasEnoughEndPoints(remain - 1, node == null ? null : node.Previous, filter);

        }

        public override IEnumerable<Hex> FindPath(Hex startPos, Hex newPos, out ValidHexResult result, INavNodeCostProvider costProvider)
        {
            // Both floods are searched, so the path may run forward or backward. An empty sequence
            // means no node at newPos qualified, and result then holds the reason.
            INavNode target = FindBestNavNode(flood(costProvider), newPos, out result);

            if(target != null)
                return _map.Navigation.Backtrack(target);
            else
                return Enumerable.Empty<Hex>();
        }

        private INavNode FindBestNavNode(IEnumerable<DirectedNavNode> floodResult, Hex newPos, out ValidHexResult result)
        {
            FieldOccupationFlags occupationFilter = FieldOccupationFlags.CONTAINER_UNIT | FieldOccupationFlags.HIDDEN_UNIT;
            result = new ValidHexResult(false, InvalidHexReason.NotReachable);
            INavNode bestNavNode = null;
            int bestCost = int.MaxValue;
            int trainCount = GetTrainEnumerator().Count();
            // Start nodes, which lack a Previous, are skipped. Among the rest the lowest
            // CombinedCost wins. On equal cost the node found first stays, and forward-flood nodes
            // come first.
            foreach(var node in floodResult.Where(node => node.Field == newPos))
            {
                if(node == null) continue;
                if(node.Previous == null) continue;
                // The result keeps the reason from the last failed candidate until a node is
                // chosen, so a failure reason is reported even when no node is chosen.
                ValidHexResult candidate = _unitMovement.IsValidEndPoint(node, occupationFilter);
                if(candidate.Possible && HasEnoughEndPoints(trainCount, node, occupationFilter))
                {
                    if(node.CombinedCost < bestCost)
                    {
                        bestNavNode = node;
                        bestCost = node.CombinedCost;
                        result = candidate;
                    }
                }
                else if(bestNavNode == null)
                {
                    // A field that is a valid end point for this car, but where the whole train
                    // does not fit, is reported as NotReachable rather than as valid.
                    result = candidate.Possible ? new ValidHexResult(false, InvalidHexReason.NotReachable) : candidate;
                }
            }
            return bestNavNode;
        }
    }
}
