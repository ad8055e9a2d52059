/*
 * Represents one unit in play: its team, tags, resources, auras and computed properties, plus a
 * module container to which it hands orders, map changes, team changes and turn events. Properties
 * are rebuilt from the template whenever an aura is added or removed, so aura effects never pile
 * up across recalculations. Map placement, moves and removals go through the placement and then
 * through each module that listens for map events. Orders get a chance first as resource transfers
 * and otherwise go to the modules by type. Questions of team, alliance and enmity are answered by
 * the unit manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;

namespace GalsaNia.BW.Game.Core.Units
{
    public class Unit : GalsaNia.BW.Game.Core.Layers.NavLayer.IBlocker, GalsaNia.BW.Game.Core.Orders.IOrderExecuter, IDamageSource
    {
        private readonly List<Properties.Aura> _auras = new List<Properties.Aura>();
        /// <summary>
        /// Starts true; the manager is told only when the value actually changes.
        /// </summary>
        private bool _displayed = true;

        public Unit(int id, UnitManager unitManager, UnitTemplate template, int team)
        {
            Id = id;
            UniqueID = "unit_" + id;
            Manager = unitManager;
            Template = template;
            Team = team;
            Name = template.Name;
            ArmorClass = template.ArmorClass;
            // The template's tags are copied into a new list, so changing this unit's tags leaves
            // the template untouched.
            Tags = new TagCollection(template.Tags != null ? new List<string>(template.Tags) : new List<string>());
            // Each unit gets its own clone of the template's stocks; a template without resources
            // gives an empty collection.
            Resources = template.Resources != null ? template.Resources.Clone() : new GalsaNia.BW.Game.Core.Units.Resources.ResourceCollection();
            Properties = new GalsaNia.BW.Game.Core.Units.Properties.PropertySet();
            // No aura exists yet, so the properties start as exactly the template's values.
            RecalculateProperties();
            Placement = new UnitPlacement(this, template.BlockedHexes);
            // Modules register for orders only in their Init, so ExecuteOrder finds no callbacks
            // until the container's Init has run.
            Modules = new ModuleContainer(this);
            OwnerPlayer = unitManager.GetPlayerByTeam(team);
        }

        public TagCollection Tags { get; set; }
        public GalsaNia.BW.Game.Core.Units.Resources.ResourceCollection Resources { get; set; }
        public string ArmorClass { get; set; }
        public GalsaNia.BW.Game.Core.Units.Modules.IModuleContainer Modules { get; set; }
        public UnitPlacement Placement { get; set; }
        public GalsaNia.BW.Game.Core.Units.Properties.PropertySet Properties { get; set; }
        public GalsaNia.BW.Game.Core.Game.Player OwnerPlayer { get; set; }
        public string SquadName { get; set; }
        public int Team { get; set; }
        public int Id { get; set; }
        public event EventHandler OrderVisualized;
        public event EventHandler OrderReceived;
        public event EventHandler<UnitEventArgs.DieEventArgs> Died;
        /// <summary>
        /// This is a settable delegate rather than an event, so assigning it replaces any handler
        /// already set.
        /// </summary>
        public EventHandler<HiddenEventArgs> HiddenChanged { get; set; }
        public UnitTemplate Template { get; set; }
        public string Name { get; set; }
        public bool Displayed
        {
            get { return _displayed; }
            set
            {
                if (_displayed == value) return;
                _displayed = value;
                Manager.UnitChangingDisplayedStatus(this);
            }
        }
        public UnitManager Manager { get; set; }
        public string UniqueID { get; set; }
        public bool IsHidden { get; set; }
        public bool IsOnTurn { get; set; }

        public event EventHandler UnHighlightAllActions;
        public event EventHandler ActionPossible;
        public event EventHandler NoActionPossible;
        public event EventHandler<UnitEventArgs.AuraEventArgs> AuraAdded;
        public event EventHandler<UnitEventArgs.AuraEventArgs> AuraRemoved;

        public void AddAura(Properties.Aura aura)
        {
            _auras.Add(aura);
            RecalculateProperties();
            if (AuraAdded != null) AuraAdded(this, new UnitEventArgs.AuraEventArgs(this, aura));
        }

        public Properties.Aura RemoveAura(string auraName)
        {
            // Only the first aura with that name is removed; null is returned when none matches.
            return RemoveAura(_auras.FirstOrDefault(each => each.Name == auraName));
        }

        public Properties.Aura RemoveAura(Properties.Aura aura)
        {
            // A null aura, or one the unit does not hold, returns null with no recalculation and
            // no event.
            if (aura == null || !_auras.Remove(aura)) return null;
            RecalculateProperties();
            if (AuraRemoved != null) AuraRemoved(this, new UnitEventArgs.AuraEventArgs(this, aura));
            return aura;
        }

        public bool HasAura(string auraName)
        {
            return _auras.Any(each => each.Name == auraName);
        }

        /// <summary>
        /// The template's values with every aura applied in the order the auras came.
        /// </summary>
        private void RecalculateProperties()
        {
            // Starting from an empty set means values that only auras created disappear once those
            // auras are gone.
            Properties.Clear();
            if (Template.Properties != null)
                foreach (var each in Template.Properties)
                    Properties.Set(each.Key, each.Value);
            // Order matters. With speed 4 and auras A (ADD 2) then B (MULTIPLY 1.5), the result is
            // (4+2)*1.5 = 9; with B before A it is 4*1.5+2 = 8.
            foreach (var aura in _auras)
                foreach (var mod in aura.PropertyMods)
                {
                    // Scaling a value the unit does not have leaves it without one.
                    if (mod.Operation == GalsaNia.BW.Game.Core.Units.Properties.PropertyModifierOperation.MULTIPLY && !Properties.Has(mod.ValueName))
                        continue;
                    Properties.Set(mod.ValueName, Apply(mod, Properties.Get(mod.ValueName)));
                }
        }

        /// <summary>
        /// Any operation other than SET and ADD multiplies; for example, 4 with a Value of 1.5
        /// gives 6.
        /// </summary>
        private static float Apply(Properties.PropertyMod mod, float value)
        {
            switch (mod.Operation)
            {
                case GalsaNia.BW.Game.Core.Units.Properties.PropertyModifierOperation.SET: return mod.Value;
                case GalsaNia.BW.Game.Core.Units.Properties.PropertyModifierOperation.ADD: return value + mod.Value;
                default: return value * mod.Value;
            }
        }

        /// <summary>
        /// Applies the auras' modifiers of the property, and those keyed by the tool type, to a
        /// value the unit does not hold itself (a tool's range or damage, a move cost).
        /// </summary>
        public float ModifyProperty(string type, string propertyName, float value)
        {
            // A mod matching both the name and the type is still applied only once, and a null
            // type matches by name alone. For example, range 3 with ADD 1 then a type-keyed
            // MULTIPLY 2 gives (3+1)*2 = 8.
            foreach (var aura in _auras)
                foreach (var mod in aura.PropertyMods)
                    if (mod.ValueName == propertyName || (type != null && mod.ValueName == type))
                        value = Apply(mod, value);
            return value;
        }

        public void AddToMap(Map map, Hex validHex, SegmentDirection direction)
        {
            // The placement is set first, so listeners that read Placement see the unit already on
            // the map.
            Placement.PlaceOnMap(map, validHex, direction);
            foreach (IMapListener listener in Modules.Find<IMapListener>())
                listener.AddToMap(map, validHex, direction);
        }

        public void MoveTo(Hex hex, SegmentDirection arrival_direction)
        {
            // Looks up the unit already standing on the target hex before moving there.
            Unit other = Placement.Map.Units[hex];
            if (other != null && other != this)
            {
                foreach (IMapListener listener in other.Modules.Find<IMapListener>())
                {
                    // A unit that takes the mover in (a carrier) ends the move here.
                    Unit kept = listener.OtherUnitMovedOnYou(this);
                    // A listener that returns null or this unit lets the move go on to the next
                    // listener and then to the hex; any other unit stops the move with the
                    // position unchanged.
                    if (kept != null && kept != this) return;
                }
            }

            // The position changes before the listeners hear of it, so those that read Placement,
            // such as the vision module, see the new hex.
            Placement.SetPosition(hex, arrival_direction);
            foreach (IMapListener listener in Modules.Find<IMapListener>())
                listener.MoveTo(hex, arrival_direction);
        }

        public void RemoveFromMap()
        {
            // A unit already off the map returns at once, so a second call notifies neither the
            // listeners nor the manager.
            if (!Placement.IsOnMap) return;
            // Listeners run before the placement removes the unit, and the manager is told last.
            foreach (IMapListener listener in Modules.Find<IMapListener>())
                listener.RemoveFromMap();
            Placement.RemoveFromMap();
            Manager.RemovedFromMap(this);
        }

        public void ChangeTeam(int newTeam, bool triggered)
        {
            int oldTeam = Team;
            // Team and owner change before the listeners run, so they see the new team; the vision
            // module needs this to find its new layer.
            Team = newTeam;
            OwnerPlayer = Manager.GetPlayerByTeam(newTeam);
            foreach (ITeamListener listener in Modules.Find<ITeamListener>())
                listener.ChangeTeam(oldTeam, newTeam, triggered);
        }

        public void Destroy()
        {
            // Teardown is handed to the modules; the vision module, for one, leaves its visibility
            // layer in its Deinit.
            Modules.Deinit();
        }

        /// <summary>
        /// Tells the manager that the unit has no hit points left; it leaves its wreck and is
        /// removed.
        /// </summary>
        internal void Die(IDamageSource source)
        {
            // Raises Died with this unit and the damage source, which may be null.
            if (Died != null) Died(this, new UnitEventArgs.DieEventArgs(this, source));
        }

        public Weapons.Tool.FactionRelation GetFactionRelation(Unit targetUnit)
        {
            if (targetUnit == null) return Weapons.Tool.FactionRelation.NONE;
            // Own team and allies count as friends before enmity is checked, so a team that is
            // both allied and hostile is a friend. Targets that are neither are neutral.
            if (IsMyTeam(targetUnit) || IsAlly(targetUnit.Team)) return Weapons.Tool.FactionRelation.FRIEND;
            if (IsEnemy(targetUnit)) return Weapons.Tool.FactionRelation.ENEMY;
            return Weapons.Tool.FactionRelation.NEUTRAL;
        }

        public Modules.MovementModule.PathPruning GetPathPruning(object unit)
        {
            // The first module, in module order, that gives a pruning other than None wins. An
            // argument that is not a Unit reaches the providers as null.
            foreach (IFieldOccupationProvider provider in Modules.Find<IFieldOccupationProvider>())
            {
                var pruning = provider.GetPathPruning(unit as Unit);
                if (pruning != MovementModule.PathPruning.None) return pruning;
            }
            return MovementModule.PathPruning.None;
        }

        public int GetTeam()
        {
            return Team;
        }

        public bool HasActiveAbilities()
        {
            ActionModule actions = Modules.FindFirst<ActionModule>();
            // False for a unit with no action module or with an empty action list.
            return actions != null && actions.Actions.Length > 0;
        }

        public void Hide()
        {
            SetHidden(true);
        }

        public void UnHide()
        {
            SetHidden(false);
        }

        private void SetHidden(bool hidden)
        {
            // Only a real change reaches the visualisation module and HiddenChanged.
            if (IsHidden == hidden) return;
            IsHidden = hidden;
            VisualisationModule visualisation = Modules.FindFirst<VisualisationModule>();
            if (visualisation != null) visualisation.OnVisualizeHideStatus(hidden);
            if (HiddenChanged != null) HiddenChanged(this, new HiddenEventArgs(this, hidden));
        }

        /// <summary>
        /// A unit senses the fields within its "sensorrange" property, at least its neighbours.
        /// </summary>
        public bool InSensorRange(object position)
        {
            Hex hex = position as Hex;
            if (hex == null || !Placement.IsOnMap) return false;
            // The cast truncates, so 2.9 becomes 2. With no sensorrange property the value reads 0
            // and the floor of 1 still covers the neighbours; sensorrange 3 covers distances up to
            // 3.
            return Placement.GetDistance(hex) <= Math.Max(1, (int)Properties.Get("sensorrange"));
        }

        public bool IsActive()
        {
            ActionModule actions = Modules.FindFirst<ActionModule>();
            return actions != null && actions.IsActive();
        }

        public bool IsAlly(int team)
        {
            return Manager.AreAllies(Team, team);
        }

        public bool IsEnemy(Unit target)
        {
            return target != null && IsEnemy(target.Team);
        }

        public bool IsEnemy(int team)
        {
            return Manager.AreEnemies(Team, team);
        }

        public bool IsFacility()
        {
            return Template.Category == "Buildings";
        }

        public bool IsHiddenFor(int team)
        {
            // A hidden unit stays visible to its own team and to allies.
            return IsHidden && !IsMyTeam(team) && !IsAlly(team);
        }

        public bool IsMyTeam(Unit unit)
        {
            return unit != null && unit.Team == Team;
        }

        public bool IsMyTeam(int team)
        {
            return Team == team;
        }

        public bool MayHideOn(Hex position)
        {
            // Hiding is refused as soon as any enemy unit on the map senses the hex.
            return !Manager.GetUnitsOnMap().Any(each => IsEnemy(each) && each.InSensorRange(position));
        }

        public IEnumerable<Unit> UnitsSensoringMe()
        {
            // Counts any other unit in range, allies included. The result is a list, so later
            // changes on the map do not alter it.
            return Manager.GetUnitsOnMap().Where(each => each != this && each.InSensorRange(Placement.Position)).ToList();
        }

        public void OnOrderVisualized(UnitEventArgs.UnitOrderVisualisationEventArgs orderEventArgs)
        {
            // Modules hear the visualisation before the OrderVisualized handlers do.
            foreach (Module module in Modules.ToArray())
                module.OnOrderVisualized(orderEventArgs);
            if (OrderVisualized != null) OrderVisualized(this, orderEventArgs);
        }

        public bool ExecuteOrder(Orders.Order o)
        {
            // OrderReceived fires for every order, including ones no module handles.
            if (OrderReceived != null) OrderReceived(this, new UnitEventArgs.UnitEventArgs(this));
            Orders.TransferResourcesOrder transfer = o as Orders.TransferResourcesOrder;
            // A transfer is handled by the unit itself and never reaches the modules.
            if (transfer != null) return TransferResources(transfer.TargetUnit, transfer.ResourceType, transfer.Amount);
            return Modules.ExecuteOrder(o);
        }

        // The unit's own resources go to the target unit, as much of the amount as the target's cap
        // takes; refused when this unit holds less than the amount or the target keeps no such resource.
        private bool TransferResources(Unit target, string type, int amount)
        {
            if (target == null || amount <= 0 || !Resources.Has(type, amount) || !target.Resources.Has(type)) return false;
            // Only what the target accepted is taken from this unit. For example, with 10 held,
            // sending 6 to a target at 18 of a cap of 20 moves 2, leaves 8 here and returns true.
            int moved = target.Resources.ChangeAmount(type, amount);
            Resources.ChangeAmount(type, -moved);
            return moved > 0;
        }

        public void QueueUnitEffect(string effectName, Unit otherUnit)
        {
            // Null or empty effect names are dropped before the manager sees them.
            if (string.IsNullOrEmpty(effectName)) return;
            Manager.QueueUnitEffect(this, effectName, otherUnit);
        }

        public void TrackCombat(bool attacker)
        {
            // The experience module is optional, but the manager hears of the fight in every case.
            ExperienceModule experience = Modules.FindFirst<ExperienceModule>();
            if (experience != null) experience.AddCombat(attacker);
            Manager.UnitFought(this);
        }

        public void TurnStarted(object ownerPlayer, bool isRestart)
        {
            GalsaNia.BW.Game.Core.Game.Player player = ownerPlayer as GalsaNia.BW.Game.Core.Game.Player;
            // An argument that is not a Player, or a player from another team, clears the on-turn
            // flag.
            IsOnTurn = player != null && player.Team == Team;
            // Per-turn resource changes apply once per own turn and not again on a restart.
            if (IsOnTurn && !isRestart) Resources.ApplyTurnChanges();
            foreach (IGameProcessorListener listener in Modules.Find<IGameProcessorListener>())
                listener.TurnStarted(player, isRestart);
        }

        public void TurnEnded(object player)
        {
            GalsaNia.BW.Game.Core.Game.Player endingPlayer = player as GalsaNia.BW.Game.Core.Game.Player;
            // Every listener hears every player's turn end, before the owner check below.
            foreach (IGameProcessorListener listener in Modules.Find<IGameProcessorListener>())
                listener.TurnEnded(endingPlayer);

            if (endingPlayer == null || endingPlayer.Team != Team) return;
            IsOnTurn = false;
            // Auras with a duration run out at the end of their owner's turns.
            foreach (var aura in _auras.Where(each => each.Duration > 0).ToList())
            {
                // The list is copied because RemoveAura changes the aura list. An aura with
                // Duration 2 drops to 1 at the first owner turn end and is removed at the second;
                // a Duration of 0 or less never expires.
                aura.Duration--;
                if (aura.Duration == 0) RemoveAura(aura);
            }
        }

        public void GetOccupationFlags(Unit unit, Hex field, ref Layers.NavLayer.FieldOccupationFlags flags)
        {
            // A unit never blocks its own path query.
            if (unit == this) return;
            // Remembered so the code can tell afterwards whether any module changed the flags.
            Layers.NavLayer.FieldOccupationFlags before = flags;
            foreach (IFieldOccupationProvider provider in Modules.Find<IFieldOccupationProvider>())
                provider.GetOccupationFlags(unit, field, ref flags);
            // Without a module that says otherwise, the unit blocks its field; a hidden one only for
            // those who cannot see it.
            if (flags == before)
                flags |= (unit != null && IsHiddenFor(unit.Team)) ? Layers.NavLayer.FieldOccupationFlags.HIDDEN_UNIT : Layers.NavLayer.FieldOccupationFlags.BLOCKED;
        }

        public override string ToString()
        {
            return Name + "#" + Id + " (team " + Team + ")";
        }
    }
}
