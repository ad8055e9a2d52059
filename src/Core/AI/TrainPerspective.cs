/*
 * Gives the AI a view of one train squad: which member is the engine, which states the train can
 * reach, routes to a target, and coupling options. Engine and MoveModule look up the first member
 * carrying a TrainMovementModule, and most other members go through MoveModule, so they expect the
 * squad to contain such a member. Reachable train states are computed lazily from forward and
 * reverse moves and are cached until ClearCache empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Actions;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Layers;

namespace GalsaNia.BW.Game.Core.AI
{
    public class TrainPerspective : AiPerspective
    {
        private TrainSquad _squad = null;

        /// <summary>
        /// Returns the first squad member whose unit has a TrainMovementModule, or null if none
        /// does.
        /// </summary>
        public UnitAgent Engine => _squad.Members.FirstOrDefault(unit => unit.Unit.Modules.FindFirst<TrainMovementModule>() != null);
        public TrainMovementModule MoveModule
        {
            get
            {
                foreach (var unit in _squad.Members)
                {
                    var mover = unit.Unit.Modules.FindFirst<TrainMovementModule>();
                    if (mover != null)
                    {
                        return mover;
                    }
                }

                return null;
            }
        }

        public TrainPerspective(GameInstance context, TrainSquad squad) : base(context)
        {
            _squad = squad;
        }

        // cached values

        private List<TrainState> _cachedTrainStates = null;

        public IEnumerable<TrainState> TrainStateOptions
        {
            get
            {
                // An empty list counts as stale, so after ClearCache, or when the last computation
                // produced nothing, the next read recomputes the states.
                if(_cachedTrainStates == null || _cachedTrainStates.Count == 0) 
                    _cachedTrainStates = ComputeTrainStateOptions().ToList();
                    
                return _cachedTrainStates;
            }
        }
        public TrainState CurrentState {
            get {
                // Takes a snapshot of the present placement, keyed by unit id, with each car's own
                // position and direction.
                var state = new TrainState(Engine.Position);
                foreach(var unit in MoveModule.GetTrainEnumerator())
                {
                    state.Add(unit.Id, new HexSegment(unit.Placement.Position, unit.Placement.Direction));
                }
                return state;
            }
        }

        public void ClearCache()
        {
            if(_cachedTrainStates != null) _cachedTrainStates.Clear();
        }

        private IEnumerable<TrainState> ComputeTrainStateOptions()
        {
            var train = MoveModule.GetTrainEnumerator().ToList();
            foreach (var node in MoveModule.FindOnewayReachableFields())
            {
                yield return CreateTrainState(train, node);
            }

            // The second pass orders the cars from the far end of the train, uses fields reachable
            // in the other direction, and marks these states as reversed.
            train = MoveModule.GetTrainEnumerator().Reverse().ToList();
            foreach (var node in MoveModule.FindOnewayReachableFields(false))
            {
                yield return CreateTrainState(train, node, true);
            }
        }

        /// <param name="node">Train engine placement</param>
        private TrainState CreateTrainState(List<Unit> train, Layers.NavLayer.DirectedNavNode node, bool reverse = false)
        {
            var current = node;
            var state = new TrainState(node.Field);
            int i = 0;
            foreach (var unit in train)
            {
                i++;
                // Cars are laid back along the path: the first car goes on the node and each
                // following car on that node's Previous. Each car faces the reversed path
                // direction unless reverse is set.
                state.Add(unit.Id, new HexSegment(current.Field, reverse ? current.Dir : HexSegment.Reverse(current.Dir)));
                // When the path runs out before the train does, i already counts the car that was
                // just placed.
                current = current.Previous as Layers.NavLayer.DirectedNavNode;
                if (current == null)
                {
                    break;
                }
            }

            int ctr = 1;
            for (; i < train.Count; i++, ctr++)
            {
                var placement = train[ctr].Placement;
                state.Add(train[i].Id, new HexSegment(placement.Position, reverse ? placement.Direction : HexSegment.Reverse(placement.Direction)));
            }

            return state;
        }

        public Unit GetUnitById(int id)
        {
            return _squad.Members.Select(ua => ua.Unit).FirstOrDefault(unit => unit.Id == id);
        }

        private UnitAgent GetAgentByUnit(Unit unit)
        {
            return _squad.Members.FirstOrDefault(tc => tc.Unit == unit);
        }

        public IEnumerable<FieldValue> ComputeRoute(Hex target)
        {
            var provider = new NormalizedMoveCostProvider(MoveModule, Game.Map.Streets);
            var reachables = MoveModule.FindReachableFields(Engine.Unit.Placement.Position, provider).ToList();
            // Several nav nodes can share the target field, so the cheapest one is kept; null
            // means the target is unreachable.
            Layers.NavLayer.INavNode lastField = reachables.Where(n => n.Field == target).OrderBy(n => n.CombinedCost).FirstOrDefault();

            if (lastField != null)
            {
                // Values run from 0 at the target and rise toward the start: with a target cost of
                // 5, a node of cost 3 gets 2. Fields are yielded from the target back to the
                // starting field.
                float baseValue = lastField.CombinedCost;
                while (lastField != null)
                {
                    yield return new FieldValue
                    {
                        Field = lastField.Field,
                        Value = baseValue - lastField.CombinedCost
                    };
                    lastField = lastField.Previous;
                }
            }
        }

        public IEnumerable<UnitAgent> GetAdjacentTrainCars(Hex position)
        {
            // Only units that belong to this squad are returned.
            foreach (var unit in Game.Map.Units.GetAdjacentData(position))
            {
                var unitAgent = GetAgentByUnit(unit);
                if (unitAgent == null) continue;
                yield return unitAgent;
            }
        }

        public IEnumerable<UnitAgent> GetValidCoupleTargets(Unit unit)
        {
            return GetAdjacentTrainCars(unit.Placement.Position).Where(neighbour => CanCouple(unit, neighbour.Unit));
        }

        private bool CanCouple(Unit actor, Unit target)
        {
            if (MoveModule == null) return false;
            // Only the last car may couple, and never to a car that is already in this train.
            if (MoveModule.GetLastTrainCar() != actor) return false;
            if (MoveModule.GetTrainEnumerator().Contains(target)) return false;

            var hitch = actor.Modules.FindFirst<HitchModule>();
            if (hitch == null) return false;
            // Either free end of the hitch is enough, and the front end is tried first.
            if (!hitch.IsFrontCoupled && hitch.CanFrontCoupleTo(target)) return true;
            if (!hitch.IsBackCoupled && hitch.CanBackCoupleTo(target)) return true;
            // no free end available to couple to, so no coupling possible
            return false;
        }

        public Order Couple(UnitPerspective actor, UnitAgent target)
        {
            return new CoupleUnitOrder(actor.Unit, target.Unit);
        }
    }
}
