/*
 * Keeps the game's units in one table keyed by integer id, and builds new units from templates
 * with a fixed set of modules. Every added unit's order, death and hidden events are re-raised as
 * events on this manager. Map hex clicks and hovers are turned into unit selection and highlight
 * events, filtered by visibility. Turn start and end are passed on to every unit. A death runs one
 * sequence: the dying event, ground damage, an optional wreck, the died event, and then removal
 * from the table, the registry and the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Highlights;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.MapObjects;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Properties;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using GalsaNia.BW.Game.Core.Units.Upgrades;
using GalsaNia.BW.Game.Core.Units.Weapons;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Units
{
    public class UnitManager
    {
        public event EventHandler<UnitEventArgs.UnitEventArgs> OnUnitChangedDisplayedStatus;

        public event EventHandler<UnitEventArgs.UnitEventArgs> OnUnitAdded;

        public event EventHandler<UnitEventArgs.UnitEventArgs> OnUnitLevelUp;

        public event EventHandler<UnitEventArgs.UnitEventArgs> OnUnitFought;

        public event EventHandler<UnitEventArgs.LoadedUnitEventArgs> OnUnitLoadedUnit;

        public event EventHandler<UnitChangedEventArgs> OnUnitChangedTeam;

        public event EventHandler<UnitChangingTeamEventArgs> UnitChangingTeam;

        public event EventHandler<UnitEventArgs.UnitEventArgs> OnUnitSelected;
        public event EventHandler<UnitEventArgs.UnitEventArgs> OnUnitHighlighted;

        public event EventHandler<UnitEventArgs.UnitEventArgs> UnitRemoving;

        public event EventHandler<UnitEventArgs.UnitEventArgs> OnUnitRemoved;

        public event EventHandler<UnitEventArgs.UnitEventArgs> UnitDying;

        public event EventHandler<DieEventArgs> OnUnitDied;

        public event EventHandler<UnitEventArgs.UnitEventArgs> OnUnitOrderVisualized;

        public event EventHandler<UnitEventArgs.UnitEventArgs> OnUnitOrderReceived;

        public event EventHandler<UnitEventArgs.UnitEventArgs> FocusOnUnit;

        public event EventHandler<HiddenEventArgs> OnUnitHiddenChanged;

        private UnitTemplates _unitTemplates;

        public UnitTemplates UnitTemplates { get { return _unitTemplates; } }

        private UnitUpgradeTemplates _unitUpgradeTemplates;

        public UnitUpgradeTemplates UnitUpgrades { get { return _unitUpgradeTemplates; } }

        private Map _map;

        private AuraFactory _auraFactory;
        public AuraFactory AuraFactory { get { return _auraFactory; } }

        private Unit _selectedUnit;

        public Unit SelectedUnit { get { return _selectedUnit; } }

        /// <summary>
        /// Holds every unit known to the game, whether placed or not. Add rejects a second unit
        /// with the same id, so each id maps to exactly one unit.
        /// </summary>
        private Dictionary<int, Unit> _allUnitsByID;

        private GameProcessor _processor;

        /// <summary>
        /// The largest id seen so far. GetFreeUnitId increments it before returning, so an empty
        /// manager hands out 1 first. Explicit-id Spawn and Create raise it, and OnGameStarted
        /// recomputes it from the table.
        /// </summary>
        private int _highestUnitId;

        private ObjectRegistry _objectRegistry;

        private readonly IRandomSource _randomSrc;

        private ModuleFactory _moduleFactory;

        private OrderDispatcher _dispatcher;
        public MapObjectManager _mapObjects { get; set; }

        public bool AnyUnitsBusy = false;

        /// <summary>
        /// Subscribes to the map's hex selection and hover events and to the processor's game-start
        /// and turn events, so selection and per-unit turn handling run without callers having to
        /// drive them.
        /// </summary>
        public UnitManager(UnitTemplates unitTemplates, UnitUpgradeTemplates upgradeTemplates,
            GameProcessor processor, Map map, ObjectRegistry registry, IRandomSource rndSrc,
            MapObjectManager mapObjects, OrderDispatcher dispatcher)
        {
            _map = map;
            _map.HexSelected += OnHexSelected;
            _map.HexHovered += OnHexHovered;

            _randomSrc = rndSrc;
            _allUnitsByID = new Dictionary<int, Unit>();

            _auraFactory = new AuraFactory();

            _unitTemplates = unitTemplates;

            _unitUpgradeTemplates = upgradeTemplates;

            _processor = processor;
            _processor.GameStarted += OnGameStarted;
            _processor.TurnStarted += OnTurnStarted;
            _processor.TurnEnded += OnTurnEnded;

            _mapObjects = mapObjects;

            _highestUnitId = 0;

            _objectRegistry = registry;
            _moduleFactory = new ModuleFactory(this, _map);

            _dispatcher = dispatcher;
        }

        public void UnitChangingDisplayedStatus(Unit unit)
        {
            if (OnUnitChangedDisplayedStatus != null)
                OnUnitChangedDisplayedStatus(this, new UnitEventArgs.UnitEventArgs(unit));
        }

        /// <summary>
        /// The handler is copied into a local so the null check and the call use the same delegate,
        /// even if a subscriber detaches in between.
        /// </summary>
        protected virtual void OnUnitDying(UnitEventArgs.UnitEventArgs e)
        {
            EventHandler<UnitEventArgs.UnitEventArgs> handler = UnitDying;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnUnitRemoving(UnitEventArgs.UnitEventArgs e)
        {
            EventHandler<UnitEventArgs.UnitEventArgs> handler = UnitRemoving;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnUnitChangingTeam(UnitChangingTeamEventArgs e)
        {
            EventHandler<UnitChangingTeamEventArgs> handler = UnitChangingTeam;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Selection is cleared before the units are told about the new turn, so no unit from the
        /// previous player stays selected. Each unit gets the player and whether the turn follows a
        /// load.
        /// </summary>
        void OnTurnStarted(object sender, GameProcessorEventArgs e)
        {
            SelectUnit(null);
            foreach (Unit unit in _allUnitsByID.Values)
                unit.TurnStarted(e.Player, e.IsAfterLoad);
        }

        void OnTurnEnded(object sender, PlayerEventArgs e)
        {
            SelectUnit(null);
            foreach (Unit unit in _allUnitsByID.Values)
                unit.TurnEnded(e.Player);
        }

        private int IterateAndGetID(Unit unit)
        {
            return unit.Id;
        }

        /// <summary>
        /// Rebuilds the id counter from the units already present, such as loaded ones, so
        /// GetFreeUnitId cannot return an id in use. For example, ids 3, 7 and 12 give 12, and the
        /// next free id is 13.
        /// </summary>
        private void OnGameStarted(object sender, GameProcessorEventArgs e)
        {
            if (_allUnitsByID.Count > 0)
            {
                _highestUnitId = _allUnitsByID.Keys.Max();
            }
            else _highestUnitId = 0;
        }

        /// <summary>
        /// If the factory returns null for the name, nothing is applied and null is returned.
        /// Otherwise the persistent flag is set before the aura is attached to the unit.
        /// </summary>
        public Aura ApplyAuraOnUnit(string auraName, Unit unit, bool persistent)
        {
            Aura aura = _auraFactory.CreateAuraByName(auraName);
            if (aura != null)
            {
                aura.persistent = persistent;
                unit.AddAura(aura);
            }

            return aura;
        }

        public Aura RemoveAuraFromUnit(string auraName, Unit unit)
        {
            return unit.RemoveAura(auraName);
        }

        public Unit PickUnit(Hex pos)
        {
            return _map.Units[pos];
        }

        void OnHexHovered(object sender, HexEventArgs e)
        {
            Unit unit = PickUnit(e.Hex);
            HighlightUnit(unit);
        }

        /// <summary>
        /// A unit outside the current visibility layer, or hidden from the last local human's team,
        /// is treated as an empty hex. Clicking it therefore deselects. The hidden check is skipped
        /// when there is no local human.
        /// </summary>
        void OnHexSelected(object sender, HexEventArgs e)
        {
            Unit unit = PickUnit(e.Hex);
            if (unit != null)
            {
                bool inSight = _map.Visibility.CurrentLayer.IsVisible(unit.Placement.Position);
                bool hidden = _processor.LastLocalHuman != null && unit.IsHiddenFor(_processor.LastLocalHuman.Team);
                if (!inSight || hidden)
                {
                    unit = null;
                }
            }
            SelectUnit(unit);
        }
        public void HighlightUnit(Unit u)
        {
            if (OnUnitHighlighted != null) OnUnitHighlighted(this, new UnitEventArgs.UnitEventArgs(u));
        }
        /// <summary>
        /// The field is stored before the event is raised, so handlers that read SelectedUnit see
        /// the new value. Passing null means deselection.
        /// </summary>
        public void SelectUnit(Unit u)
        {
            _selectedUnit = u;
            if (OnUnitSelected != null) OnUnitSelected(this, new UnitEventArgs.UnitEventArgs(u));
        }

        /// <summary>
        /// The name is checked first, so an unknown template gives a KeyNotFoundException naming
        /// it.
        /// </summary>
        public Unit Spawn(int id, string unitName, int team, Hex field, SegmentDirection dir)
        {
            if (!_unitTemplates.Contains(unitName)) throw new KeyNotFoundException("Unit template " + unitName + " not found");
            return Spawn(id, _unitTemplates.GetEntry(unitName), team, field, dir);
        }

        /// <summary>
        /// Keeps the old unit's id, team, position and facing. The old unit must be removed before
        /// spawning, because Add throws on a duplicate id. Returns null when no unit has the id.
        /// </summary>
        public Unit Replace(int id, string unitTemplateName)
        {
            Unit badUnit = GetUnitById(id);
            if (badUnit != null)
            {
                Hex position = badUnit.Placement.Position;
                SegmentDirection direction = badUnit.Placement.Direction;
                int team = badUnit.Team;
                Remove(badUnit);
                return Spawn(id, unitTemplateName, team, position, direction);
            }
            return null;
        }

        /// <summary>
        /// Modules are added before the unit is placed on the map, and placement comes before Add.
        /// OnUnitAdded subscribers therefore receive a unit that is fully built and already placed.
        /// </summary>
        public Unit Spawn(int id, UnitTemplate template, int team, Hex field, SegmentDirection dir)
        {
            if (_highestUnitId < id) _highestUnitId = id;
            Unit unit = new Unit(id, this, template, team);
            AddModules(template, unit);
            unit.AddToMap(_map, field, dir);
            Add(unit);
            return unit;
        }

        public Unit Create(string unitName, int team)
        {
            if (!_unitTemplates.Contains(unitName)) throw new KeyNotFoundException("Unit template " + unitName + " not found");
            return Create(_unitTemplates.GetEntry(unitName), team);
        }

        /// <summary>
        /// Like Spawn but without a map placement, so the unit is only registered.
        /// </summary>
        public Unit Create(int id, string unitName, int team)
        {

            UnityEngine.Debug.Log("Creating Unit");
            if (!_unitTemplates.Contains(unitName)) throw new KeyNotFoundException("Unit template " + unitName + " not found");
            return Create(id, _unitTemplates.GetEntry(unitName), team);
        }

        /// <summary>
        /// Takes the next free id, which also advances the counter.
        /// </summary>
        public Unit Create(UnitTemplate template, int team)
        {
            return Create(GetFreeUnitId(), template, team);
        }

        public Unit Create(int id, UnitTemplate template, int team)
        {
            if (_highestUnitId < id) _highestUnitId = id;
            Unit unit = new Unit(id, this, template, team);
            AddModules(template, unit);
            Add(unit);
            return unit;
        }

        /// <summary>
        /// Acts only when the current player is a local human and owns the selected unit. It queues
        /// a sleep order through the dispatcher rather than toggling directly, then moves the
        /// selection forward to the next unit.
        /// </summary>
        public void ToggleSelectedUnitSleeping()
        {
            if (_selectedUnit == null) return;

            Player player = _processor.CurrentPlayer;
            if (player == null || player.PlayerType != PlayerType.LocalHuman || _selectedUnit.Team != player.Team)
            {
                return;
            }

            _dispatcher.Queue(new SleepOrder(_selectedUnit));

            SelectNextUnit(_selectedUnit, 1);
        }

        /// <summary>
        /// Every unit gets a vision module and an interact module first. The interact module uses
        /// the template's tools and the shared random source. Template-specific modules follow, and
        /// Init runs only once all of them are present.
        /// </summary>
        private void AddModules(UnitTemplate template, Unit newUnit)
        {
            newUnit.Modules.Add(new VisionModule(newUnit.Properties));
            InteractModule interactModule = new InteractModule();
            interactModule.Tools = new ToolCollection(template.Tools);
            interactModule.RandomSource = _randomSrc;
            newUnit.Modules.Add(interactModule);
            _moduleFactory.AddModule(template, newUnit, template.ModuleConfig);
            newUnit.Modules.Init();
        }

        /// <summary>
        /// Rejects both the same instance and a different unit reusing an id. Because the unit is
        /// registered and its events are wired before OnUnitAdded fires, a death reported later by
        /// the unit goes through UnitDied.
        /// </summary>
        public void Add(Unit unit)
        {
            if (_allUnitsByID.Values.Contains(unit)) throw new Exception("Unit already added");
            if (_allUnitsByID.Keys.Contains(unit.Id))
            {
                throw new Exception("UnitManager: Cannot add unit " + unit + " with id " + unit.Id + ". Id " + _allUnitsByID[unit.Id].Id + " is already used by " + _allUnitsByID[unit.Id]);
            }
            _allUnitsByID.Add(unit.Id, unit);

            _objectRegistry.Register(unit);

            unit.OrderVisualized += unit_OrderVisualized;
            unit.OrderReceived += unit_OrderReceived;
            unit.Died += unit_Died;
            unit.HiddenChanged += unit_HiddenChanged;

            if (OnUnitAdded != null) OnUnitAdded(this, new UnitEventArgs.UnitEventArgs(unit));
        }

        private void unit_Died(object sender, DieEventArgs e)
        {
            UnitDied(e.Unit, e.Source);
        }

        private void unit_HiddenChanged(object sender, HiddenEventArgs e)
        {
            EventHandler<HiddenEventArgs> handler = OnUnitHiddenChanged;
            if (handler != null) handler(sender, e);
        }

        void unit_OrderVisualized(object sender, EventArgs e)
        {
            if (OnUnitOrderVisualized != null)
            {
                OnUnitOrderVisualized(sender, e as UnitEventArgs.UnitEventArgs);
            }
        }

        void unit_OrderReceived(object sender, EventArgs e)
        {
            if (OnUnitOrderReceived != null)
            {
                OnUnitOrderReceived(sender, e as UnitEventArgs.UnitEventArgs);
            }
        }

        /// <summary>
        /// The unit leaves the map first. UnitRemoving is raised while the unit is still in the
        /// table and registry, so handlers can still look it up. Only then is it dropped and
        /// deregistered, and OnUnitRemoved fires. Selection is cleared last if it pointed at this
        /// unit.
        /// </summary>
        public void Remove(Unit unit)
        {
            unit.RemoveFromMap();
            unit.OrderVisualized -= unit_OrderVisualized;
            unit.OrderReceived -= unit_OrderReceived;

            OnUnitRemoving(new UnitEventArgs.UnitEventArgs(unit));
            _allUnitsByID.Remove(unit.Id);

            _objectRegistry.DeregisterExecuter(unit);

            if (OnUnitRemoved != null) OnUnitRemoved(this, new UnitEventArgs.UnitEventArgs(unit));
            _map.Units.BroadcastChanges();
            if (_selectedUnit == unit) SelectUnit(null);
        }

        /// <summary>
        /// Does nothing when the team is unchanged. The changing event carries the new team, and
        /// the changed event carries the old team. The map's unit layer broadcasts afterwards so
        /// views refresh.
        /// </summary>
        public void ChangeTeam(Unit unit, int newTeam, bool triggered)
        {
            int oldTeam = unit.Team;
            if (oldTeam == newTeam) return;
            OnUnitChangingTeam(new UnitChangingTeamEventArgs(unit, newTeam));
            unit.ChangeTeam(newTeam, triggered);
            if (OnUnitChangedTeam != null) OnUnitChangedTeam(this, new UnitChangedEventArgs(unit, oldTeam));

            _map.Units.BroadcastChanges();
        }

        public Unit GetUnit(int id)
        {
            return GetUnitById(id);
        }

        /// <summary>
        /// Returns the live values of the table, not a copy. Adding or removing units while a
        /// caller enumerates it throws, which is why Clear copies first.
        /// </summary>
        public IEnumerable<Unit> GetUnits()
        {
            return _allUnitsByID.Values;
        }

        public IEnumerable<Unit> GetUnitsOnMap()
        {
            return _allUnitsByID.Values.Where(delegate(Unit unit) { return unit.Placement.IsOnMap; });
        }

        public IEnumerable<Unit> GetUnitsOfTeam(int teamId)
        {
            return _allUnitsByID.Values.Where(delegate(Unit unit) { return unit.Team == teamId; });
        }

        /// <summary>
        /// Team ids are compared as text, so teams 2 and 10 come out as "10", "2".
        /// </summary>
        public IEnumerable<string> GetTeams()
        {
            return _allUnitsByID.Values.Select(delegate(Unit each) { return each.Team.ToString(); }).Distinct().OrderBy(delegate(string i) { return i; });
        }

        public Unit GetUnitById(int id)
        {
            Unit value;
            return _allUnitsByID.TryGetValue(id, out value) ? value : null;
        }

        /// <summary>
        /// Collects every placed unit that is visible on the current layer, not hidden from the
        /// target's team, and has an interact module that reports it could attack the target at the
        /// given hex.
        /// </summary>
        public List<Unit> FindThreats(Unit target, Hex targetPosition)
        {
            List<Unit> threats = new List<Unit>();
            foreach (Unit unit in _allUnitsByID.Values)
            {
                if (!unit.Placement.IsOnMap) continue;
                if (unit.IsHiddenFor(target.Team)) continue;
                if (!_map.Visibility.CurrentLayer.IsVisible(unit.Placement.Position)) continue;

                InteractModule interactModule = unit.Modules.FindFirst<InteractModule>();
                if (interactModule == null) continue;

                if (interactModule.CanAttack(target, targetPosition, true))
                {
                    threats.Add(unit);
                }
            }
            return threats;
        }

        /// <summary>
        /// Only enemies that are on the map, not hidden, visible (or visibility is off) and have a
        /// health module are considered. The attacker's own health is passed to AttackResult, or 1
        /// if the attacker has no health module.
        /// </summary>
        internal List<AttackResult> FindPossibleTargets(Unit attacker, Hex attackerPosition)
        {
            VisibilityLayer visCurrent = _map.Visibility.CurrentLayer;
            List<AttackResult> targets = new List<AttackResult>();
            InteractModule interactModule = attacker.Modules.FindFirst<InteractModule>();
            if (interactModule != null)
            {
                foreach (Unit target in _allUnitsByID.Values)
                {
                    if (attacker.IsEnemy(target) &&
                        target.Placement.IsOnMap &&
                        !target.IsHiddenFor(attacker.Team) &&
                        (visCurrent == null || visCurrent.IsVisible(target.Placement.Position)) &&
                        target.Modules.FindFirst<HealthModule>() != null)
                    {
                        HealthModule health = attacker.Modules.FindFirst<HealthModule>();
                        AttackResult attack = new AttackResult(attacker, health == null ? 1 : health.Health, target);
                        attack.AttackPosition = attackerPosition;
                        attack.Possible = false;

                        //Limits the distance from the attacker to the target (prevents querying all targets from all positions)
                        if (attackerPosition.Distance(target.Placement.Position) > 10)
                        {
                            continue;
                        }
                        // Possible starts false, and only the module's evaluation can set it, so
                        // only attacks judged possible are returned.
                        interactModule.EvalAttackResult(attack);
                        if (attack.Possible) targets.Add(attack);
                    }
                }
            }
            return targets;
        }

        /// <summary>
        /// Cycles through the active, placed units of the team that owns the current visibility
        /// layer. With four units, the last selected and direction 1, index 4 wraps to 0. With
        /// direction -1 from index 0, it wraps to 3. A unit not in the list restarts at 0, and an
        /// empty list selects nothing. Focus is raised even when the chosen unit is unchanged.
        /// </summary>
        public void SelectNextUnit(Unit selectedUnit, int direction)
        {
            VisibilityLayer layer = _map.Visibility.CurrentLayer;
            if (layer == null) return;
            int id = layer.Team;
            List<Unit> unitsOnMap = GetUnitsOfTeam(id).Where(unit => unit.IsActive() && unit.Placement.IsOnMap).ToList();
            int next = unitsOnMap.IndexOf(selectedUnit);
            if (next < 0) next = 0;
            else next += direction;
            if (next >= unitsOnMap.Count) next = 0;
            else if (next < 0) next = unitsOnMap.Count - 1;
            if (next < unitsOnMap.Count)
            {
                Unit newUnit = unitsOnMap[next];
                if (newUnit != selectedUnit) SelectUnit(newUnit);
                if (FocusOnUnit != null)
                {
                    FocusOnUnit(this, new UnitEventArgs.UnitEventArgs(newUnit));
                }
            }
        }

        /// <summary>
        /// Copies the units to an array first, because Remove changes the table during the loop.
        /// </summary>
        public void Clear()
        {
            Unit[] units = _allUnitsByID.Values.ToArray();
            foreach (Unit unit in units)
                Remove(unit);
        }

        /// <summary>
        /// UnitDying fires before anything changes, so handlers see the unit still placed. The
        /// ground at the unit's hex is damaged before the terrain type is read for the wreck.
        /// </summary>
        internal void UnitDied(Unit unit, IDamageSource source)
        {
            OnUnitDying(new UnitEventArgs.UnitEventArgs(unit));

            _map.Grounds.DamageField(unit.Placement.Position);
            Hex position = unit.Placement.Position;

            int type = _map.Grounds.GetField(position.X, position.Y).Type;

            string wreckType = unit.Template.WreckType;
            // A template with no wreck type leaves no wreck. On water terrain "_water" is
            // appended, so a wreck type "x" becomes "x_water".
            if (!String.IsNullOrEmpty(wreckType))
            {
                if (HexField.WATER_TYPE_IDS.Contains(type))
                    wreckType = wreckType + "_water";

                _mapObjects.SpawnWreck(unit, unit.Placement.Position, unit.Placement.Direction, wreckType);
            }

            // OnUnitDied is raised while the unit is still in the table; destruction and removal
            // follow it.
            if (OnUnitDied != null) OnUnitDied(this, new UnitEventArgs.DieEventArgs(unit, source));
            unit.RemoveFromMap();
            unit.Destroy();
            Remove(unit);
        }

        /// <summary>
        /// Pre-increments, so the returned id is always above every id recorded so far.
        /// </summary>
        public int GetFreeUnitId()
        {
            _highestUnitId++;
            return _highestUnitId;
        }

        /// <summary>
        /// Sums the "might" property of the team's units that have one, then truncates toward zero.
        /// For example, 2.5 plus 3.7 gives 6.2, which returns 6.
        /// </summary>
        public int GetTeamMight(int teamId)
        {
            List<Unit> units = new List<Unit>(GetUnitsOfTeam(teamId));
            float value = 0;
            foreach (Unit unit in units)
            {
                if (unit.Properties.Has("might"))
                {
                    value += unit.Properties.Get("might");
                }
            }
            return (int)value;
        }

        /// <summary>
        /// Adds or removes a non-persistent "god" aura on each unit of the team, skipping units
        /// already in the requested state, then logs the change.
        /// </summary>
        public void SetGodMode(int teamId, bool active)
        {
            foreach (Unit unit in _allUnitsByID.Values)
            {
                if (unit.Team == teamId)
                {
                    if (active) { if (!unit.HasAura("god")) ApplyAuraOnUnit("god", unit, false); }
                    else { if (unit.HasAura("god")) RemoveAuraFromUnit("god", unit); }
                }
            }
            Logger.Log("GodMode " + (active ? "active" : "inactive") + " for team " + teamId, LogLevel.Log);
        }

        internal void UnitLevelUp(Unit unit)
        {
            if (OnUnitLevelUp != null) OnUnitLevelUp(this, new UnitEventArgs.UnitEventArgs(unit));
        }

        internal void UnitFought(Unit unit)
        {
            if (OnUnitFought != null) OnUnitFought(this, new UnitEventArgs.UnitEventArgs(unit));
        }

        public void UnitLoadedUnit(Unit container, Unit loadedUnit)
        {
            if (OnUnitLoadedUnit != null) OnUnitLoadedUnit(this, new UnitEventArgs.LoadedUnitEventArgs(container, loadedUnit));
        }

        /// <summary>
        /// Called when a unit leaves the map, so a unit that is off the map does not stay selected.
        /// </summary>
        internal void RemovedFromMap(Unit unit)
        {
            if (_selectedUnit == unit) SelectUnit(null);
        }

        internal bool AreAllies(int team1, int team2)
        {
            return _processor.AreAllies(team1, team2);
        }

        internal bool AreEnemies(int team1, int team2)
        {
            return _processor.AreEnemies(team1, team2);
        }

        /// <summary>
        /// When the dispatcher has nothing queued, the effect becomes a normal queued order.
        /// Otherwise it goes in through QueueSuborder, attached to the orders already queued.
        /// </summary>
        internal void QueueUnitEffect(Unit executer, string effect, Unit triggeringUnit)
        {
            UnitEffectOrder order = new UnitEffectOrder(executer, effect, triggeringUnit);
            if (_dispatcher.IsEmpty)
            {
                _dispatcher.Queue(order);
            }
            else
            {
                _dispatcher.QueueSuborder(order);
            }
        }

        internal Player GetPlayerByTeam(int team)
        {
            return _processor.GetPlayer(team);
        }
    }
}
