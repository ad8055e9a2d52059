/*
 * Wraps one unit for the AI, giving activities its position, health, mode, reachable hexes and
 * interaction or attack options, and building move, interact and upgrade orders for it. Modules
 * are looked up once in the constructor. Movement, health, mode, interact (in CanSelfInteract) and
 * experience are null-checked where used, while the others are used directly. Attack options come
 * from GetInteractOptions, then a damage estimate, an optional counter-attack estimate and
 * ApplyWeaponEffects. Reachable hexes are computed on the first read of MoveOptions and kept until
 * ClearCache runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Weapons;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.AI.Intel;
using Action = GalsaNia.BW.Game.Core.Units.Action;
using InteractionType = GalsaNia.BW.Game.Core.Units.Weapons.Tool.InteractionType;

namespace GalsaNia.BW.Game.Core.AI
{
    public class UnitPerspective : AiPerspective
	{
	    private readonly Unit _unit;
	    private readonly MovementModule _movement;
	    private readonly InteractModule _interact;
	    private readonly ActionModule _actions;
		private readonly PlayerAgent _faction;
	    private readonly HealthModule _health;
	    private readonly ModeModule _mode;
	    private readonly ExperienceModule _experience;
	    private Squad _squad;
	    private readonly IRandomSource _randomSrc;
	    /// <summary>
	    /// Null means not yet computed. An empty result for a unit that cannot move is not stored,
	    /// so that check repeats on every read.
	    /// </summary>
	    private List<Hex> _cachedMoveOptions = null; 

		public UnitPerspective (GameInstance context, Unit unit, Squad squad, PlayerAgent faction)
            : base(context)
		{
            _unit = unit;
            _randomSrc = context.Random;
		    _movement = _unit.Modules.FindFirst<MovementModule> ();
		    _interact = _unit.Modules.FindFirst<InteractModule> ();
			_actions = _unit.Modules.FindFirst<ActionModule>();
            _health = _unit.Modules.FindFirst<HealthModule>();
            _mode = _unit.Modules.FindFirst<ModeModule>();
			_experience = unit.Modules.FindFirst<ExperienceModule>();

            _squad = squad;

			_faction = faction;
        }

        public Hex Position { get { return _unit.Placement.Position; } }
        /// <summary>
        /// Units without a health module read as 1, and GetNormalizedThreat returns 0 for them.
        /// </summary>
        public float Health { get { return _health != null ? _health.Health : 1; } }
        public string Mode { get { return _mode != null ? _mode.CurrentModeName : ""; } }
        public Unit Unit { get { return _unit; } }

        public ValueZone ImmediateThreats
        {
            get
            {
                string ac = Unit.ArmorClass;
                return _faction.ImmediateThreat.ThreatAgainst(ac);
            }
        }

        public float GetNormalizedThreat (Hex hex)
        {
            if (_health != null)
            {
                float threat = _faction.ImmediateThreat.SampleThreat(hex, Unit.ArmorClass);
                // Threat is scaled by maximum hitpoints, e.g. a sampled threat of 30 against 60
                // max hitpoints gives 0.5.
                return threat/_health.MaxHitpoints;
            }
            else
                return 0f;
        }

        public Squad Squad
        {
            get { return _squad; }
            // Also writes the squad name onto the unit, and a null squad stores an empty name.
            set { _squad = value; _unit.SquadName = value == null ? string.Empty : value.Name; }
        }

        public IEnumerable<Action> AvailableActions
        {
            get { return _actions.AvailableActions; }
        }

        public IEnumerable<Hex> MoveOptions
        {
            get
            {
                if(_cachedMoveOptions != null)
                    return _cachedMoveOptions;
                else if (_movement == null || !_movement.CanMove())
                    return Enumerable.Empty<Hex>();
                else
                {
                    _cachedMoveOptions = _movement.FindReachableFields().ToList();
                    return _cachedMoveOptions;
                }
            }
        }

        public IEnumerable<Boon> ReachableBoons
        {
            get
            {
                // Only boons on hexes in MoveOptions count, so the unit's current hex qualifies
                // only if the movement module lists it.
                return Squad.Targets.Boons.Where(boon =>
                    boon.IsUsableBy(_unit) && MoveOptions.Contains(boon.Position)
                );
            }
        }

		/// <summary>
		/// Lazy iterator: nothing is checked until the result is enumerated. It yields one option
		/// per tool and occupied hex in that tool's range around referencePos, so the same target
		/// can appear once for each tool that reaches it.
		/// </summary>
		public IEnumerable<InteractOption> GetInteractOptions (Hex referencePos, InteractionType flags, bool verifyActionCostPayable)
		{
		    if (_interact.Tools != null)
		    {
                // Find all usable tools
                foreach (var tool in _interact.Tools.GetActiveToolOfType<Tool>(flags))
                {
                    // check weapon requirements: enough actions left?
                    if (verifyActionCostPayable && !_actions.HasAction(tool.ActionCost))
                        continue;

                    // check all fields in range of weapons
                    foreach (var pos in tool.GetRange(_unit).RelativeTo(referencePos))
                    {
                        // Empty hexes give null and are skipped below.
                        Unit target = Game.Map.Units [pos];

                        if (target == null || !tool.CanGenerallyBeUsedOn(_unit, target, _unit.Resources))
                            continue;

                        yield return new InteractOption(target, tool);
                    }
                }
		    }
		}

	    public List<AttackOption> GetAttackOptionsList (Hex referencePos, bool verifyActionCostPayable)
        {
            var list = new List<AttackOption>();

            foreach (var io in GetInteractOptions (referencePos, InteractionType.ATTACK, verifyActionCostPayable))
            {
                // Only units the squad targets and devices that are weapons become attack options.
                if (Squad.Targets.IsTarget (io.Target) && io.Device is Weapon)
                {
                    var ao = new AttackOption { Target = io.Target };
                    ao.Dealt = CalculateAttackResult (io.Target, (Weapon)io.Device );

                    // Taken is only computed when the device allows an opportunity attack.
                    if (io.Device.AllowsOpportunityAttack)
                        ao.Taken = CalculateCounterAttackResult (referencePos, ao.Dealt.Damage, io.Target);

                    ApplyWeaponEffects ((Weapon)io.Device, ao);

                    list.Add (ao);
                }
            }

            return list;
        }

        public List<AttackOption> GetAttackOptionsWithPriorityByForecast(Hex referencePos, bool verifyActionCostPayable, out AttackOption priorityAO)
        {
            priorityAO = null;

            // Without forecast adjustment this returns an empty list and a null priorityAO.
            if (! Squad.Targets.IsAdjustedByForecast)
            {
                return new List<AttackOption>();
            }

            var list = new List<AttackOption>();

            foreach (var io in GetInteractOptions(referencePos, InteractionType.ATTACK, verifyActionCostPayable))
            {
                if (Squad.Targets.IsTarget(io.Target) && Squad.Targets.IsAttackRequired(io.Target) && io.Device is Weapon)
                {
                    var ao = new AttackOption { Target = io.Target };
                    ao.Dealt = CalculateAttackResultByForecast(io.Target, (Weapon)io.Device);

                    if (io.Device.AllowsOpportunityAttack)
                        ao.Taken = CalculateCounterAttackResultByForecast(referencePos, ao.Dealt.Damage, io.Target);

                    ApplyWeaponEffects((Weapon)io.Device, ao);

                    // If several options match a priority target, the last one enumerated is kept
                    // in priorityAO.
                    if (Squad.Targets.IsPriorityTarget(Unit, ao.Target))
                    {
                        priorityAO = ao;
                    }
                    
                    list.Add(ao);
                }
            }

            return list;
        }


        private void ApplyWeaponEffects (Weapon weapon, AttackOption ao)
        {
            if (weapon.EffectOnOpponent == "takeover")
                ao.Dealt.IsFatal = true;

            if (weapon.EffectOnSelf == "remove" || weapon.EffectOnSelf == "destruction")
                ao.Taken.IsFatal = true;
        }

        private AttackResult CalculateAttackResult (Unit target, Weapon weapon)
        {
            AttackResult result = new AttackResult();

            Weapon.DamageRange baseValue = weapon.GetDamageRangeAgainstAC (target.ArmorClass, _unit);
            var mods = new DamageMod (_unit, Health, target);
            result.Damage = mods.Modify (baseValue);

            HealthModule targetHealthModule = target.Modules.FindFirst<HealthModule>();

            // Strictly greater, so minimum damage 10 against 10 hitpoints is not counted as fatal.
            result.IsFatal = result.Damage.Min > targetHealthModule.Hitpoints;
            result.Rating = CalculateDamageRating (target, result.Damage);

            return result;
        }
        private AttackResult CalculateAttackResultByForecast(Unit target, Weapon weapon)
        {
            AttackResult result = new AttackResult();

            Weapon.DamageRange baseValue = weapon.GetDamageRangeAgainstAC(target.ArmorClass, _unit);
            var mods = new DamageMod(_unit, Health, target);
            result.Damage = mods.Modify(baseValue);

            HealthModule targetHealthModule = target.Modules.FindFirst<HealthModule>();
            
            EnemyState state = Squad.Targets.GetDetails(target);
            // Prefers the squad's remaining-hitpoints estimate and falls back to current hitpoints
            // when no details are recorded.
            float targetHealth = state != null ? state.MaxRemainingHitpoints : targetHealthModule.Hitpoints;
            result.IsFatal = result.Damage.Min > targetHealth;
            
            result.Rating = CalculateDamageRating(target, result.Damage);
            return result;
        }

        public float CalculateDamageRating (Unit target, Weapon.DamageRange damage)
        {
            float tacticalBenefit = Squad.Targets.IsTarget(target) ? Squad.Targets.GetTacticalValueOfTarget(target) : target.Properties.Get("threat");
            HealthModule targetHealthModule = target.Modules.FindFirst<HealthModule>();
            // Average damage as a share of max hitpoints, times the target's value, e.g. average
            // 20 against 100 max hitpoints with value 5 gives 1.0. Non-targets use their "threat"
            // property as value.
            return damage.Avg / targetHealthModule.MaxHitpoints * tacticalBenefit;
        }

        private AttackResult CalculateCounterAttackResult (Hex attackerPos, Weapon.DamageRange attackerDamage, Unit counterAttacker)
        {
            AttackResult result = new AttackResult();

            var interact = counterAttacker.Modules.FindFirst<InteractModule> ();
            // A defender with no shootbacks left produces an empty result.
            if (interact.CurrentShootbacks <= 0)
                return result;
            
            var health = counterAttacker.Modules.FindFirst<HealthModule> ();
            // Uses average damage, so a defender expected to die on average does not counter.
            float healthAfterAttack = health.Hitpoints - attackerDamage.Avg;
            if (healthAfterAttack <= 0)
                return result;

            // Looks for a weapon the defender could use from its own hex against this unit
            // standing at attackerPos.
            var weapon = interact.Tools.FindTool (counterAttacker, counterAttacker.Placement.Position, this._unit, attackerPos, counterAttacker.Resources, InteractionType.ATTACK) as Weapon;
            if (weapon == null)
                return result;

            // Normalized remaining health, clamped at 0, e.g. 60 hitpoints minus average 20 over
            // 80 max gives 0.5.
            float health_n = Math.Max(0f, healthAfterAttack / health.MaxHitpoints);
            return CreateCounterAttackResult(counterAttacker, health_n, weapon);
        }
        private AttackResult CalculateCounterAttackResultByForecast(Hex attackerPos, Weapon.DamageRange attackerDamage, Unit counterAttacker)
        {

            var health = counterAttacker.Modules.FindFirst<HealthModule>();
            float healthAfterAttack = 0f;

            var interact = counterAttacker.Modules.FindFirst<InteractModule>();
            EnemyState state = Squad.Targets.GetDetails(counterAttacker);
            if (state != null)
            {
                // The forecast path checks recorded remaining shootbacks for exactly zero, while
                // the fallback checks current shootbacks for zero or below.
                if (state.RemainingShootbacks == 0)
                {
                    return new AttackResult();
                }

                healthAfterAttack = state.MaxRemainingHitpoints - attackerDamage.Avg;
            }
            else
            {
                if (interact.CurrentShootbacks <= 0)
                    return new AttackResult();

                healthAfterAttack = health.Hitpoints - attackerDamage.Avg;
            }

            if (healthAfterAttack <= 0)
                return new AttackResult();

            var weapon = interact.Tools.FindTool(counterAttacker, counterAttacker.Placement.Position, this._unit, attackerPos, counterAttacker.Resources, InteractionType.ATTACK) as Weapon;
            if (weapon == null)
                return new AttackResult();

            // Even in the forecast path, maximum hitpoints come from the defender's health module.
            float health_n = Math.Max(0f, healthAfterAttack / health.MaxHitpoints);
            return CreateCounterAttackResult(counterAttacker, health_n, weapon);
        }

        private AttackResult CreateCounterAttackResult(Unit counterAttacker, float counterAttackerHealth, Weapon weapon)
        {
            AttackResult result = new AttackResult();
            var mods = new DamageMod (counterAttacker, counterAttackerHealth, _unit);
            mods.BlockModifier = 1f;
            Weapon.DamageRange baseValue = weapon.GetDamageRangeAgainstAC (_unit.ArmorClass, counterAttacker);
            result.Damage = mods.Modify (baseValue);
            // Fatality is judged against this unit's current hitpoints, with the same strict
            // comparison as the attack estimate.
            result.IsFatal = result.Damage.Min > _health.Hitpoints;
            result.Rating = CalculateDamageRating (_unit, result.Damage);
            return result;
        }


        public Order MoveTo (Hex targetPos)
        {
            // An empty path yields no order, and the caller receives null.
            var path = _movement.FindPath (targetPos).ToList();
            if (path.Count == 0)
                return null;

            return new MoveOrder (_unit, path);
        }

        public Order InteractWith (Unit targetUnit)
        {
            return new UnitInteractOrder (_unit, targetUnit);
        }

        public Order SelfInteract()
        {
            return new UnitInteractOrder(this._unit, this._unit);
        }
        public bool CanSelfInteract ()
        {
            if (_interact == null)
                return false;

            return _interact.CanInteractWith (_unit).Possible;
        }

        /// <summary>
        /// Each required action consumes one distinct matching available action, or else one Joker.
        /// For example, required Move and Attack with available Move and Joker succeeds, while two
        /// Attacks with only one Attack available fails. Without an action module only an empty
        /// requirement list succeeds.
        /// </summary>
        public bool VerifyActionsAvailable(ActionType[] _requiredActions)
        {
            var availableActions = _actions != null ? _actions.AvailableActions.ToList() : new List<Action>();
            foreach (var actionType in _requiredActions)
            {
                Action action = availableActions.Find(_action => _action.Type == actionType);

                if (action == null)
                    action = availableActions.Find(_action => _action.Type == ActionType.Joker);

                if (action != null)
                    availableActions.Remove(action);
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Drops the stored reachable hexes so the next MoveOptions read recomputes them.
        /// </summary>
        public void ClearCache()
        {
            _cachedMoveOptions = null;
        }

        public UpgradeOrder ChoseUpgrade()
        {
            if (_experience == null || _experience.OpenUpgradesCounter <= 0)
                return null;

            var options = new List<string>();
            // Candidates are inactive upgrades whose prerequisite is empty or already active.
            foreach (var upgrade in _experience.UpgradeScheme.Upgrades.Where(upgrade => !upgrade.Active))
            {
                if (string.IsNullOrEmpty(upgrade.Prerequisite) || _experience.UpgradeScheme.Get(upgrade.Prerequisite).Active)
                    options.Add(_experience.UpgradeScheme.GetKey(upgrade));
            }

			// Because && binds tighter than ||, this reads as health below 0.5 or no candidates,
			// and in both cases the upgrade "heal" is ordered.
			if (_health != null && _health.Health < 0.5 || options.Count == 0) // always take heal, if heavily wounded
				return new UpgradeOrder (_unit, "heal");
			else if (options.Count > 0)
            	return new UpgradeOrder (_unit, _randomSrc.GetItem (options));
			else 
				return null;
        }

        public bool CanUpgrade()
        {
                 // Uses the same guard as the start of ChoseUpgrade.
                 return _experience != null && _experience.OpenUpgradesCounter > 0;
        }
        
	}
}
