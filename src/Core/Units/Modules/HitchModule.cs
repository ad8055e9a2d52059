/*
 * Links units into trains: each unit's module stores the id of at most one partner in front and
 * one behind, resolved to a Unit through the unit manager on every read. The public CoupleTo
 * toggles a link and updates both partners. Every slot change re-aims the unit toward its partner
 * and raises CoupledUnitsChanged. Trains are found by walking these links to both ends, which
 * backs the occupation flag, the moved-on check and the loop test in CanCoupleTo. When the unit
 * moves, its trailing partner is moved along the same path to stop one hex short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;

namespace GalsaNia.BW.Game.Core.Units.Modules {
    public class HitchModule : Module, IGamestateListener, IFieldOccupationProvider, IMapListener, ITeamListener {
        /// <summary>
        /// Partner ids per slot: any value of zero or below means empty, and a cleared slot is set
        /// to -1 rather than 0.
        /// </summary>
        private int _frontCoupledUnitId;
        private int _backCoupledUnitId;

        public bool IsFrontCoupled { get { return _frontCoupledUnitId > 0; } }
        public bool IsBackCoupled { get { return _backCoupledUnitId > 0; } }
        public Unit FrontCoupledUnit { get { return getCoupledUnit(true); } }
        public Unit BackCoupledUnit { get { return getCoupledUnit(false); } }

        public event EventHandler CoupledUnitsChanged;
        /// <summary>
        /// Backing stores for Coupled and Decoupled, which only the public CoupleTo raises;
        /// unlinking from Deinit or a team change raises CoupledUnitsChanged alone.
        /// </summary>
        private event EventHandler DecoupledInvoker;
        private event EventHandler CoupledInvoker;

        /// <summary>
        /// Set from the constructor and consulted by the coupling checks for the matching side of
        /// this unit and of its partner.
        /// </summary>
        public bool CanFrontCouple { get; protected set; }
        public bool CanBackCouple { get; protected set; }

        public HitchModule(bool front, bool back) {
            CanFrontCouple = front;
            CanBackCouple = back;
        }

        /// <summary>
        /// Runs after each change to either slot on the unit that changed, so its facing is
        /// corrected before listeners are told.
        /// </summary>
        protected virtual void OnCoupledUnitsChanged() {
            UpdateUnitDirection();
            if (CoupledUnitsChanged != null)
                CoupledUnitsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// With only a front partner the unit turns to face it; with only a back partner it faces
        /// directly away from it; with both or neither its direction is left as is.
        /// </summary>
        private void UpdateUnitDirection() {
            if (FrontCoupledUnit != null && BackCoupledUnit == null) {
                UnitPlacement placement = Container.Unit.Placement;
                placement.SetPosition(placement.Position, 
                    placement.Position.GetDirection(FrontCoupledUnit.Placement.Position));
            } else if (BackCoupledUnit != null && FrontCoupledUnit == null) {
                UnitPlacement placement = Container.Unit.Placement;
                placement.SetPosition(placement.Position, 
                    HexSegment.Reverse(placement.Position.GetDirection(BackCoupledUnit.Placement.Position)));
            }
        }

        /// <summary>
        /// Requires a MovementModule in the same container, whose MoveUnit event drives the
        /// trailing car, and registers the handler that turns a CoupleUnitOrder into a coupling
        /// toggle.
        /// </summary>
        public override void Init(IModuleContainer moduleContainer) {
            base.Init(moduleContainer);
            var movementModule = moduleContainer.FindFirst<MovementModule>();
            movementModule.MoveUnit += OnMovementModuleMoveUnit;
            Container.RegisterCallback<CoupleUnitOrder>(ExecuteCoupleUnitOrder);
        }

        /// <summary>
        /// Unhooks from movement and asks each partner to clear its link to this unit; this
        /// module's own slots are not touched here.
        /// </summary>
        public override void Deinit() {
            var movementModule = Container.FindFirst<MovementModule>();
            movementModule.MoveUnit -= OnMovementModuleMoveUnit;
            if (IsFrontCoupled)
                FrontCoupledUnit.Modules.FindFirst<HitchModule>().decouple(Container.Unit);
            if (IsBackCoupled)
                BackCoupledUnit.Modules.FindFirst<HitchModule>().decouple(Container.Unit);
            base.Deinit();
        }

        bool ExecuteCoupleUnitOrder(CoupleUnitOrder order) {
            return CoupleTo(order.UnitToCoupleTo);
        }

        private Unit getCoupledUnit(bool front) {
            int unitId = front ? _frontCoupledUnitId : _backCoupledUnitId;
            return unitId <= 0 ? null : Container.Unit.Manager.GetUnitById(unitId);
        }

        /// <summary>
        /// Given one partner, returns the partner in the opposite slot; returns null for null or
        /// for a unit in neither slot, which is what ends the train walks.
        /// </summary>
        private Unit getOtherCoupledUnit(Unit unit) {
            if (unit == null)
                return null;
            if (FrontCoupledUnit == unit)
                return BackCoupledUnit;
            if (BackCoupledUnit == unit)
                return FrontCoupledUnit;
            return null;
        }

        public event EventHandler Decoupled {
            add { DecoupledInvoker += value; }
            remove { DecoupledInvoker -= value; }
        }

        protected virtual void OnDecoupled() {
            if (DecoupledInvoker != null)
                DecoupledInvoker(this, EventArgs.Empty);
        }

        public event EventHandler Coupled {
            add { CoupledInvoker += value; }
            remove { CoupledInvoker -= value; }
        }

        protected virtual void OnCoupled() {
            if (CoupledInvoker != null)
                CoupledInvoker(this, EventArgs.Empty);
        }

        /// <summary>
        /// Moving forward, the back partner follows; otherwise the front partner does. The follower
        /// stops one path index before this unit, e.g. StopIndex 3 puts it on path[2].
        /// </summary>
        void OnMovementModuleMoveUnit(object sender, MoveUnitEventArgs e) {
            var path = new List<Hex>(e.Path);
            int munit_stop_index = e.StopIndex - 1;
            Unit unit_to_move = Container.Unit.Manager.GetUnitById(e.Forward ? _backCoupledUnitId : _frontCoupledUnitId);
            if (unit_to_move != null) {
                MovementModule moveModule = unit_to_move.Modules.FindFirst<MovementModule>();

                Hex originPosition = unit_to_move.Placement.Position;
                // Whether the follower itself drives forward depends on whether the first path hex
                // lies ahead of it, given its current facing.
                bool forward = originPosition.IsForwardNeighbour(unit_to_move.Placement.Direction, path[0]);

                SegmentDirection arrival_direction;
                // Going forward, it faces along its last step, e.g. path[1] toward path[2]; with a
                // stop index of 0 that step starts at its origin hex.
                if (forward) {
                    if (munit_stop_index >= 1)
                        arrival_direction = path[munit_stop_index - 1].GetDirection(path[munit_stop_index]);
                    else
                        arrival_direction = originPosition.GetDirection(path[munit_stop_index]);
                }
                else {
                    // Reversing, it faces back the way the path came: from its stop hex toward the
                    // previous hex, or toward its origin when it stops on path[0].
                    if (path.Count > munit_stop_index && munit_stop_index > 0)
                        arrival_direction = path[munit_stop_index].GetDirection(path[munit_stop_index - 1]);
                    else
                        arrival_direction = path[munit_stop_index].GetDirection(originPosition);
                }
                // The position is set first, then the animation replays the same path up to the
                // follower's stop index under the same movement id.
                unit_to_move.MoveTo(path[munit_stop_index], arrival_direction);

                moveModule.AnimateMoveOnPath(originPosition, path, munit_stop_index, forward, e._movementId);
            }
        }

        /// <summary>
        /// One-sided: clears only this module's slot holding the unit and reports whether one
        /// matched; callers must clear the partner's slot themselves.
        /// </summary>
        private bool decouple(Unit unit) {
            if (unit == null)
                return false;
            if (_frontCoupledUnitId == unit.Id) {
                _frontCoupledUnitId = -1;
                OnCoupledUnitsChanged();
                return true;
            }
            if (_backCoupledUnitId == unit.Id) {
                _backCoupledUnitId = -1;
                OnCoupledUnitsChanged();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Toggles the link once CanCoupleTo passes. An existing partner is unlinked on both sides
        /// and Decoupled fires; otherwise both sides are linked and Coupled fires. Returns true
        /// either way.
        /// </summary>
        public bool CoupleTo(Unit unit) {
			if (!CanCoupleTo (unit))
				return false;

            if (decouple(unit)) {
                unit.Modules.FindFirst<HitchModule>().decouple(Container.Unit);
                OnDecoupled();
                return true;
            }

            // Each side picks its own slot from geometry: front if the partner is its forward
            // neighbour, else back. A unit behind a partner facing the same way thus uses its
            // front slot and the partner's back slot.
            bool front = Container.Unit.Placement.IsForwardNeighbour(unit.Placement.Position);
            CoupleTo(unit, front);
            front = unit.Placement.IsForwardNeighbour(Container.Unit.Placement.Position);
            unit.Modules.FindFirst<HitchModule>().CoupleTo(Container.Unit, front);
            OnCoupled();
            return true;
        }

        /// <summary>
        /// Overwrites the chosen slot; a different unit already there is first told to drop its
        /// link to this unit, so that unit keeps no one-sided link.
        /// </summary>
        private void CoupleTo(Unit unit, bool forward) {
            Unit other = forward ? FrontCoupledUnit : BackCoupledUnit;
            if (other != null && other != unit)
                other.Modules.FindFirst<HitchModule>().decouple(Container.Unit);
            if (forward) _frontCoupledUnitId = unit.Id;
            else _backCoupledUnitId = unit.Id;
            OnCoupledUnitsChanged();
        }

        /// <summary>
        /// Without a hitch node the current ids are kept; a missing attribute reads as -1, meaning
        /// empty.
        /// </summary>
        public void LoadGameState(IGraphSerializer unitNode) {
            IGraphSerializer hitchNode = unitNode.GetChildNode("hitch");
            if (hitchNode != null) {
                _backCoupledUnitId = hitchNode.GetAttribute("backcoupled", -1);
                _frontCoupledUnitId = hitchNode.GetAttribute("frontcoupled", -1);
            }
        }

        /// <summary>
        /// Always writes both attributes, turning any empty slot, including the initial 0, into -1.
        /// </summary>
        public void SaveGameState(IGraphSerializer unitNode) {
            IGraphSerializer hitchNode = unitNode.CreateChildNode("hitch");
            if (_backCoupledUnitId > 0)
                hitchNode.SetAttribute("backcoupled", _backCoupledUnitId);
            else
                hitchNode.SetAttribute("backcoupled", -1);
            if (_frontCoupledUnitId > 0)
                hitchNode.SetAttribute("frontcoupled", _frontCoupledUnitId);
            else
                hitchNode.SetAttribute("frontcoupled", -1);
        }

        private HitchModule getHitch(Unit unit) {
            return unit == null ? null : unit.Modules.FindFirst<HitchModule>();
        }

        /// <summary>
        /// Both ends are found and the one with the larger id is yielded first, so every car of a
        /// train lists the cars in the same order: ids 5-2-9 enumerate as 9, 2, 5. A lone unit
        /// yields only itself, and a module without a unit yields nothing.
        /// </summary>
        public IEnumerable<Unit> GetTrainEnumerator() {
            if (Container == null || Container.Unit == null)
                yield break;

            Unit train_front = GetTrainStartPoint(true);
            Unit train_back = GetTrainStartPoint(false);
            Unit other = train_front.Id > train_back.Id ? train_front : train_back;

            yield return other;

            HitchModule hitch = getHitch(other);
            Unit unit = hitch.FrontCoupledUnit ?? hitch.BackCoupledUnit;
            while (unit != null) {
                hitch = getHitch(unit);
                // Each step asks the current car for its partner other than the car just left,
                // advancing until there is none.
                var next = hitch.getOtherCoupledUnit(other);
                other = unit;
                unit = next;
                yield return other;
            }
        }

        /// <summary>
        /// Walks from this unit out through one slot until a car has no partner besides the one it
        /// was reached from. Returns this unit when that slot is empty, and relies on CanCoupleTo
        /// refusing loops to end.
        /// </summary>
        private Unit GetTrainStartPoint(bool toFront) {
            Unit start_unit = Container.Unit;
            Unit connected_unit = toFront ? FrontCoupledUnit : BackCoupledUnit;
            HitchModule hitch = null;
            while (connected_unit != null) {
                hitch = getHitch(connected_unit);
                Unit next_unit = hitch.getOtherCoupledUnit(start_unit);
                start_unit = connected_unit;
                connected_unit = next_unit;
            }
            return start_unit;
        }

        /// <summary>
        /// Requires the same team, a hitch on the partner, and the partner on a side each unit can
        /// couple at, checked from both units. Slot occupancy is not checked, so CoupleTo may
        /// displace an existing partner.
        /// </summary>
        internal bool CanCoupleTo(Unit otherUnit) {
            if (Container.Unit.IsMyTeam(otherUnit)) {
                HitchModule other = otherUnit.Modules.FindFirst<HitchModule>();
                if (other != null) {
                    // An existing partner skips the train test so that CoupleTo can use this check
                    // to unlink it; any other unit whose train already holds this unit is refused,
                    // which keeps trains free of loops.
                    if (FrontCoupledUnit != otherUnit && BackCoupledUnit != otherUnit) {
                        if (other.GetTrainEnumerator().Contains(Container.Unit))
                            return false;
                    }
                    if ((Container.Unit.Placement.IsForwardNeighbour(otherUnit.Placement.Position) && CanFrontCouple) ||
                        (Container.Unit.Placement.IsBackwardNeighbour(otherUnit.Placement.Position) && CanBackCouple)) {
                        if ((otherUnit.Placement.IsForwardNeighbour(Container.Unit.Placement.Position) && other.CanFrontCouple) ||
                            (otherUnit.Placement.IsBackwardNeighbour(Container.Unit.Placement.Position) && other.CanBackCouple)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Marks the queried unit as hitched when it is any car of this unit's train, this unit
        /// included.
        /// </summary>
        public void GetOccupationFlags(Unit unit, Hex field, ref NavLayer.FieldOccupationFlags occupation) {
            foreach (Unit u in GetTrainEnumerator()) {
                if (unit == u) {
                    occupation |= NavLayer.FieldOccupationFlags.HITCHED_UNIT;
                    break;
                }
            }
        }

        public MovementModule.PathPruning GetPathPruning(Unit unit) {
            return MovementModule.PathPruning.None;
        }

        public void AddToMap(Map map, Hex field, SegmentDirection dir) { }

        private bool isTrainCar(Unit otherUnit) {
            return GetTrainEnumerator().Contains(otherUnit);
        }

        /// <summary>
        /// Returns the moving unit when it belongs to this train, and null otherwise.
        /// </summary>
        public Unit OtherUnitMovedOnYou(Unit otherUnit) {
            if(isTrainCar(otherUnit))
                return otherUnit;
            return null;
        }

        public void RemoveFromMap() { }

        public void MoveTo(Hex field, SegmentDirection dir) { }

        /// <summary>
        /// Unlike CanCoupleTo, this requires the partner's facing slot to be free, but it checks
        /// neither this unit's own front slot nor the train loop.
        /// </summary>
        internal bool CanFrontCoupleTo(Unit otherUnit) {
            if (Container.Unit.IsMyTeam(otherUnit)) {
                HitchModule other = otherUnit.Modules.FindFirst<HitchModule>();
                if (other == null)
                    return false;
                if (!CanFrontCouple)
                    return false;
                if (!Container.Unit.Placement.IsForwardNeighbour(otherUnit.Placement.Position))
                    return false;
                if (other.CanFrontCouple && !other.IsFrontCoupled)
                    if (otherUnit.Placement.IsForwardNeighbour(Container.Unit.Placement.Position))
                        return true;
                if (other.CanBackCouple && !other.IsBackCoupled)
                    if (otherUnit.Placement.IsBackwardNeighbour(Container.Unit.Placement.Position))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of CanFrontCoupleTo for this unit's back side.
        /// </summary>
        internal bool CanBackCoupleTo(Unit otherUnit) {
            if (Container.Unit.IsMyTeam(otherUnit)) {
                HitchModule other = otherUnit.Modules.FindFirst<HitchModule>();
                if (other == null)
                    return false;
                if (!CanBackCouple)
                    return false;
                if (!Container.Unit.Placement.IsBackwardNeighbour(otherUnit.Placement.Position))
                    return false;
                if (other.CanFrontCouple && !other.IsFrontCoupled)
                    if (otherUnit.Placement.IsForwardNeighbour(Container.Unit.Placement.Position))
                        return true;
                if (other.CanBackCouple && !other.IsBackCoupled)
                    if (otherUnit.Placement.IsBackwardNeighbour(Container.Unit.Placement.Position))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Team changes flagged as triggered keep all links. Otherwise, a partner whose team
        /// differs from the new team is unlinked on both sides, without raising Decoupled.
        /// </summary>
        void ITeamListener.ChangeTeam(int oldTeam, int newTeam, bool triggered) {
            if (triggered)
                return;
            if (FrontCoupledUnit != null && FrontCoupledUnit.Team != newTeam) {
                FrontCoupledUnit.Modules.OfType<HitchModule>().First().decouple(Container.Unit);
                decouple(FrontCoupledUnit);
            }
            if (BackCoupledUnit != null && BackCoupledUnit.Team != newTeam) {
                BackCoupledUnit.Modules.OfType<HitchModule>().First().decouple(Container.Unit);
                decouple(BackCoupledUnit);
            }
        }
    }
}
