/*
 * Lets a unit carry other units: it keeps a list of loaded unit ids with lock flags, limited by a
 * capacity. A unit is loaded when it moves onto the container and CanLoad allows it; LoadUnit then
 * also takes over any units that unit was already carrying. Unload, repair and produce orders
 * reach this module through callbacks registered in Init, and successful loads, unloads and
 * repairs raise LoadedUnitsChanged. Producing or repairing locks an entry so it cannot leave until
 * TurnEnded clears every lock. The list is saved to and restored from a "container" child node,
 * and GetOccupationFlags lets own-team cargo path onto the container's fields.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Filter;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;
using GalsaNia.BW.Game.Core.Utils;

#endregion

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class ContainerModule : Module, IGamestateListener, IFieldOccupationProvider, ITeamListener, IGameProcessorListener, IMapListener
    {
        /// <summary>
        /// Refers to a carried unit by Id only; while Locked is true, RemoveUnit refuses the entry,
        /// so the unit cannot be unloaded.
        /// </summary>
        public class LoadedUnit
        {
            public int Id;
            public bool Locked;

            public LoadedUnit()
            {
                Locked = false;
            }
        }

        #region events

        private event EventHandler LoadedUnitsChangedInvoker;
        /// <summary>
        /// Raised after LoadUnit, a successful unload and a successful repair; RemoveUnit,
        /// TurnEnded and LoadGameState change the list or locks without raising it.
        /// </summary>
        public event EventHandler LoadedUnitsChanged
        {
            add { LoadedUnitsChangedInvoker += value; }
            remove { LoadedUnitsChangedInvoker -= value; }
        } 

        #endregion

        /// <summary>
        /// LoadUnit does not check capacity itself; CanLoad and ExecuteProduceOrder do the capacity
        /// checks before loading.
        /// </summary>
        private readonly List<LoadedUnit> _loadedUnits;
        private int _capacity;
        /// <summary>
        /// The two self tag sets are matched against the container's own tags in CanUnload; the
        /// include and exclude sets below are matched against cargo tags in CanLoad and against
        /// template tags in ExecuteProduceOrder.
        /// </summary>
        private TagCollection _selfIncludeTags;
        private TagCollection _selfExcludeTags;
        private TagCollection _excludeTags;
        private TagCollection _includeTags;
        /// <summary>
        /// Offsets local to the container's placement; duplicates collapse because this is a set.
        /// </summary>
        private HashSet<Hex> _unloadHexes;

        private bool _noUnload = false;
        public bool NoUnload { get { return _noUnload; } set { _noUnload = value; } }

        private bool _noRepair = false;
        public bool NoRepair { get { return _noRepair; } set { _noRepair = value; } }

        private bool _unloadToContainerAllowed = false;
        public bool UnloadToContainerAllowed { get { return _unloadToContainerAllowed; } set { _unloadToContainerAllowed = value; } }

        public int Capacity { get { return _capacity; } }

        /// <summary>
        /// Converted lazily through the current placement on every enumeration, so the result
        /// follows the container's current position and direction.
        /// </summary>
        public IEnumerable<Hex> UnloadHexes
        {
            get
            {
                if (_unloadHexes != null)
                    foreach (var each in _unloadHexes)
                        yield return Container.Unit.Placement.LocalToGlobalHex(each);
            }
        }

        public ContainerModule(int capacity, TagCollection selfIncludeTags, TagCollection selfExcludeTags, TagCollection includeTags, TagCollection excludeTags)
        {
            _capacity = capacity;
            _loadedUnits = new List<LoadedUnit>(capacity);
            _selfIncludeTags = selfIncludeTags;
            _selfExcludeTags = selfExcludeTags;
            _includeTags = includeTags;
            _excludeTags = excludeTags;
            _unloadHexes = new HashSet<Hex>();
        }

        public void AddUnloadHex(Hex localHex)
        {
            _unloadHexes.Add(localHex);
        }

        #region command

        public override void Init(IModuleContainer moduleContainer)
        {
            base.Init(moduleContainer);
            Container.RegisterCallback<UnloadUnitOrder>(ExecuteUnloadOrder);
            Container.RegisterCallback<RepairUnitOrder>(ExecuteRepairOrder);
            Container.RegisterCallback<ProduceUnitOrder>(ExecuteProduceOrder);
        }

        /// <summary>
        /// Builds a unit of the ordered type inside the container for its build cost in material.
        /// The new unit is locked, so it leaves the container from the next turn on.
        /// </summary>
        private bool ExecuteProduceOrder(ProduceUnitOrder order)
        {
            UnitManager manager = Container.Unit.Manager;
            // Capacity is compared with the entry count only, which is enough because a newly
            // built unit carries nothing.
            if (!manager.UnitTemplates.Contains(order.UnitType) || _loadedUnits.Count >= _capacity) return false;
            UnitTemplate template = manager.UnitTemplates.GetEntry(order.UnitType);
            if (!new TagCollection(template.Tags).AreMatching(_includeTags, _excludeTags)) return false;

            Units.Resources.ResourceCostCollection cost = new Units.Resources.ResourceCostCollection();
            // The whole build cost is charged as "material"; for example, a template cost of 300
            // needs 300 material from the container unit.
            cost.AddCost("material", template.BuildInfo.Cost);
            // Pay returns false when the container cannot cover the cost, and no unit is then
            // created.
            if (!cost.Pay(Container.Unit.Resources)) return false;

            // Passing true locks the new unit, so it stays inside until TurnEnded unlocks it.
            LoadUnit(manager.Create(template, Container.Unit.Team), true);
            return true;
        }

        private bool ExecuteUnloadOrder(UnloadUnitOrder order)
        {
            // The order counts as pending only while this runs; the finally block clears the flag
            // even if unloading throws.
            order.Pending = true;

            try
            {
                // CanUnload is checked first; UnloadUnit then fails when the unit is null, not
                // loaded or locked.
                if (CanUnload() && UnloadUnit(order.UnitToUnload, order.TargetField))
                {
                    FireLoadedUnitsChanged();
                    GameApplication.Instance.Input.StopInputMode();
                    return true;
                }
                else
                    return false;
            }
            finally
            {
                order.Pending = false;
            }
        }

        private void FireLoadedUnitsChanged()
        {
            if(LoadedUnitsChangedInvoker != null)
                LoadedUnitsChangedInvoker(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises LoadedUnitsChanged only when RepairUnit actually spent material and healed the
        /// unit.
        /// </summary>
        private bool ExecuteRepairOrder(RepairUnitOrder order)
        {
            if (RepairUnit(order.TargetUnit))
            {
                FireLoadedUnitsChanged();
                return true;
            }
            else
                return false;
        }

        #endregion

        #region IGamestateListener Members

        public void LoadGameState(IGraphSerializer unitNode)
        {
            // The list is rebuilt from scratch; with no "container" node the container ends up
            // empty.
            _loadedUnits.Clear();
            IGraphSerializer containerNode = unitNode.GetChildNode("container");
            if (containerNode != null)
            {
                foreach (var loadedNode in containerNode.GetChildNodes("loaded"))
                {
                    int id = loadedNode.GetAttribute("unitid", -1);
                    // Entries with a missing or negative unitid are skipped, and "locked" defaults
                    // to false.
                    if (id >= 0)
                    {
                        LoadedUnit each = new LoadedUnit();
                        each.Id = id;
                        each.Locked = loadedNode.GetAttribute("locked", false);
                        _loadedUnits.Add(each);
                    }
                }
            }
        }

        public void SaveGameState(IGraphSerializer unitNode)
        {
            // The "container" node is written even when empty, and "locked" is written only when
            // true, matching the false default used when loading.
            IGraphSerializer containerNode = unitNode.CreateChildNode("container");
            foreach (LoadedUnit each in _loadedUnits)
            {
                IGraphSerializer unitRef = containerNode.CreateChildNode("loaded");
                unitRef.SetAttribute("unitid", each.Id);
                if (each.Locked) unitRef.SetAttribute("locked", each.Locked);
            }
        }

        #endregion

        #region IFieldOccupationProvider Members

        public MovementModule.PathPruning GetPathPruning(Unit unit)
        {
            // The container never asks for path pruning, whatever the unit.
            return MovementModule.PathPruning.None;
        }

        public void GetOccupationFlags(Unit unit, Hex field, ref NavLayer.FieldOccupationFlags occupation)
        {
            // Only units of the container's team that are already aboard or could be loaded change
            // the flags; any other unit leaves the occupation untouched.
            if (Container.Unit.IsMyTeam(unit))
            {
                if (HasLoaded(unit) || CanLoad(unit).Possible)
                {
                    // On a blocked field of the container the field becomes a container target and
                    // stops being plainly passable; on its other fields it is simply passable.
                    if (Container.Unit.Placement.IsBlocked(field))
                    {
                        occupation |= NavLayer.FieldOccupationFlags.CONTAINER_UNIT;
                        occupation &= ~NavLayer.FieldOccupationFlags.PASSABLE_UNIT;
                    }
                    else
                        occupation |= NavLayer.FieldOccupationFlags.PASSABLE_UNIT;
                    occupation &= ~NavLayer.FieldOccupationFlags.NOT_PASSABLE;  // a passable unit always overrules the non-passable on a field
                }
            }
        }

        #endregion

        #region ITeamListener Members

        public void ChangeTeam(int oldTeam, int newTeam, bool triggered)
        {
            // Each carried unit is moved to the new team through the unit manager; oldTeam is not
            // used.
            foreach (var loadedUnit in _loadedUnits)
                Container.Unit.Manager.ChangeTeam(Container.Unit.Manager.GetUnitById(loadedUnit.Id), newTeam, triggered);
        }

        #endregion

        public bool CanUnload()
        {
            // Unloading is refused when NoUnload is set or the container's own tags fail the self
            // include and exclude sets.
            return !_noUnload && Container.Unit.Tags.AreMatching(_selfIncludeTags, _selfExcludeTags);
        }

        public bool HasLoaded(Unit unit)
        {
            return _loadedUnits.Where(lu => lu.Id == unit.Id).Any();
        }

        public CanLoadResult CanLoad(Unit unit)
        {
            // The checks run in order: the container itself, a local AI owner (refused with no
            // reason given), tag matching, then capacity.
            if (unit == Container.Unit) return new CanLoadResult(false);

            if (GameApplication.Instance.Game.Processor.GetPlayer(Container.Unit.Team).PlayerType == Game.PlayerType.LocalAI)
            {
                return new CanLoadResult(false);
            }
            else if (!unit.Tags.AreMatching(_includeTags, _excludeTags))
            {
                return new CanLoadResult(false, CannotLoadReason.UnitNotMatching);
            }
            else
            {
                // The incoming unit counts as one plus its own cargo; for example, capacity 6 with
                // 2 loaded leaves 4, so a unit carrying 3 (needing 4) fits but one carrying 4
                // (needing 5) gives ContainerFull.
                int unitCapacityNeeded = 1;
                ContainerModule preLoadContainerModule = unit.Modules.FindFirst<ContainerModule>();
                if (preLoadContainerModule != null)
                    unitCapacityNeeded += preLoadContainerModule._loadedUnits.Count;

                if (unitCapacityNeeded > _capacity - _loadedUnits.Count)
                {
                    return new CanLoadResult(false, CannotLoadReason.ContainerFull);
                }
                else return new CanLoadResult(true);
            }
        }

        public IEnumerable<LoadedUnit> GetLoadedUnits()
        {
            // Returns the live list itself, so callers see later changes.
            return _loadedUnits;
        }

        public LoadedUnit GetLoadedUnit(int unitid)
        {
            return _loadedUnits.FirstOrDefault(each => each.Id == unitid);
        }

        /// <summary>
        /// Spends material to heal a loaded unit in proportion to its build cost; it fails with
        /// NoRepair, an unloaded unit, no health module, no build info, or no "material" resource.
        /// </summary>
        private bool RepairUnit(Unit unit)
        {
            if (_noRepair) return false;
            LoadedUnit loadedUnit = GetLoadedUnit(unit.Id);
            if (loadedUnit == null)
            {
                return false;
            }

            HealthModule health = unit.Modules.FindFirst<HealthModule>();
            if (health == null || unit.Template.BuildInfo == null)
            {
                return false;
            }

            int unitCost = unit.Template.BuildInfo.Cost;
            float healthMissing = 1 - health.Health;
            // Health is treated as a fraction of full; for example, cost 200 at Health 0.25 gives
            // a missing cost of ceil(0.75 × 200) = 150.
            int missingCost = (int) Math.Ceiling(healthMissing * unitCost);

            Units.Resources.ResourceCollection resources = Container.Unit.Resources;
            if (resources == null || !resources.Has("material")) {
                return false;
            }

            int materialAvailable = resources.GetValue("material");
            // The repair is capped by the material on hand; with 100 available only 100 of the 150
            // is spent.
            missingCost = Math.Min(materialAvailable, missingCost);

            healthMissing = (float) missingCost / (float) unitCost;
            // The spent material is turned back into a fraction and then into hitpoints: 100 / 200
            // = 0.5, and with MaxHitpoints 40 that heals ceil(20) = 20.
            int healAmount = (int) Math.Ceiling(healthMissing * health.MaxHitpoints);

            resources.ChangeAmount("material", -1 * missingCost);
            // A repaired unit is locked, so it cannot be unloaded again before TurnEnded.
            loadedUnit.Locked = true;
            health.ApplyHeal(healAmount);

            return true;
        }

        /// <summary>
        /// Uses the same cost arithmetic as RepairUnit but spends nothing, returning min(material /
        /// cost, 1 − Health); for example, cost 200, material 100 and Health 0.25 give 0.5.
        /// </summary>
        public float GetMaxHealPercentage(Unit unit) {
            LoadedUnit loadedUnit = GetLoadedUnit(unit.Id);
            if (loadedUnit == null)
            {
                return 0;
            }

            HealthModule health = unit.Modules.FindFirst<HealthModule>();
            if (health == null || unit.Template.BuildInfo == null)
            {
                return 0;
            }

            int unitCost = unit.Template.BuildInfo.Cost;
            float healthMissing = 1 - health.Health;
            int missingCost = (int)Math.Ceiling(healthMissing * unitCost);

            Units.Resources.ResourceCollection resources = Container.Unit.Resources;
            if (resources == null)
            {
                return 0;
            }

            int materialAvailable = resources.GetValue("material");

            float healMaterialPercentage = (float)materialAvailable / (float)unitCost;
            if (healMaterialPercentage > healthMissing)
                healMaterialPercentage = healthMissing;
            return healMaterialPercentage;
        }

        /// <summary>
        /// Takes the unit off the map, records it, notifies the unit manager, and then takes over
        /// the unit's own cargo; it returns true in every case.
        /// </summary>
        public bool LoadUnit(Unit unit, bool locked = false)
        {
            unit.RemoveFromMap();

            LoadedUnit loaded = new LoadedUnit();
            loaded.Id = unit.Id;
            loaded.Locked = locked;
            _loadedUnits.Add(loaded);

            Container.Unit.Manager.UnitLoadedUnit(Container.Unit, unit);

            // Nested cargo is moved across with its lock flags and the inner list is cleared, so
            // this container carries those units directly, which matches the count used by
            // CanLoad.
            ContainerModule preLoadContainerModule = unit.Modules.FindFirst<ContainerModule>();
            if (preLoadContainerModule != null)
            {
                foreach (var each in preLoadContainerModule._loadedUnits)
                {
                    _loadedUnits.Add(each);
                }
                preLoadContainerModule._loadedUnits.Clear();
            }

            FireLoadedUnitsChanged();
            return true;
        }

        private bool UnloadUnit(Unit unit, Hex targetHex)
        {
            // RemoveUnit runs first, so a locked or unknown unit is left untouched and nothing is
            // placed on the map.
            if (!RemoveUnit(unit)) return false;

            SegmentDirection dir = Container.Unit.Placement.Direction;
            Map map = Container.Unit.Placement.Map;

            MovementModule movement = unit.Modules.FindFirst<MovementModule>();
            // The path runs from the container's position to the target and is computed before the
            // unit is placed on the target field.
            IEnumerable<Hex> path = movement.FindPath(Container.Unit.Placement.Position, targetHex);

            // The unloaded unit takes over the container's facing direction.
            unit.AddToMap(map, targetHex, dir);
            if (path.Count() > 0)
            {
                movement.AnimateMoveOnPath(Container.Unit.Placement.Position, path, path.Count() - 1, true, Guid.NewGuid());
            }

            ActionModule actions = unit.Modules.FindFirst<ActionModule>();
            if(actions != null)
            {
                // Using up all remaining actions means an unloaded unit cannot act again this
                // turn.
                actions.UseAllActions();
            }

            return true;
        }

        public bool RemoveUnit(Unit unit)
        {
            if (unit == null) return false;
            LoadedUnit loaded = _loadedUnits.FirstOrDefault(each => each.Id == unit.Id);
            // A missing or locked entry makes removal fail, and only the first entry with a
            // matching id is removed.
            if (loaded == null || loaded.Locked) return false;
            _loadedUnits.Remove(loaded);
            return true;
        }

        #region IGameProcessorListener Members

        public void TurnStarted(Game.Player player, bool isRestart)
        {

        }

        public void TurnEnded(Game.Player player)
        {
            // Every lock is cleared whichever player ends the turn, because the player argument is
            // not checked.
            foreach (var each in _loadedUnits)
                each.Locked = false;
        }

        #endregion

        #region IMapListener Members

        public void AddToMap(Map map, Hex field, SegmentDirection dir)
        {
        }

        public void MoveTo(Hex field, SegmentDirection dir)
        {
        }

        public void RemoveFromMap()
        {
        }

        /// <summary>
        /// Called when another unit moves onto our field.
        /// </summary>
        /// <param name="otherUnit">The unit moving onto us.</param>
        /// <returns>The unit, if we kept him, null otherwise.</returns>
        public Unit OtherUnitMovedOnYou(Unit otherUnit)
        {
            // The container's unit is returned to signal that the mover was taken aboard; null
            // means it stays where it is.
            if (CanLoad(otherUnit).Possible)
            {
                LoadUnit(otherUnit);
                return Container.Unit;
            }
            else
            {
                return null;
            }
        }

        #endregion

        public override string ToString()
        {
            // Lists the loaded ids, each followed by a comma.
            string result = "Container Module ";
            if(_loadedUnits != null)
            {
                foreach (var loaded in _loadedUnits)
                    result += loaded.Id + ",";
            }
            return result;
        }
    }
}
