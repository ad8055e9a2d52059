/*
 * A tool that spends a Repair action to heal a friendly unit. It first passes the base Tool
 * checks, then its own checks on the target's health and the source's healing power.
 */
using System;
using GalsaNia.BW.Game.Core.Units.Resources;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;

namespace GalsaNia.BW.Game.Core.Units.Weapons {
	public class RepairTool : Tool {
		
		public RepairTool()
		{
			ActionCost = ActionType.Repair;
			AffectedFaction = FactionRelation.FRIEND;
			InteractionTypes = InteractionType.HEAL;
		}

		protected override InteractWithUnitEventArgs internalUse(Unit sourceUnit, Unit targetUnit, InteractContext context)
		{
			// The healing amount is not set here; DetermineHealing computes it separately.
			return new HealUnitEventArgs(sourceUnit, targetUnit, this);
		}

		public override CanInteractResult CanBeUsedOn(Unit sourceUnit, Hex sourcePosition, Unit targetUnit, Hex targetPosition, ResourceCollection resources, bool considerResources)
		{
			CanInteractResult result = base.CanBeUsedOn(sourceUnit, sourcePosition, targetUnit, targetPosition, resources, considerResources);
			if (!result.Possible)
				return result;
			return CanHealUnit(targetUnit, sourceUnit);
		}

		private float getHealingPower(Unit sourceUnit)
		{
			// The healing power is read through GetModifiedProperty, so it reflects the source
			// unit's modifiers.
			return GetModifiedProperty("healingPower", sourceUnit);
		}

		private CanInteractResult CanHealUnit(Unit targetUnit, Unit sourceUnit)
		{
			HealthModule healthModule = targetUnit.Modules.FindFirst<HealthModule>();
			if (healthModule == null)
				return new CanInteractResult(false, CannotInteractReason.NOTHING_TO_HEAL, this);

			// A Health of 1 or more is treated as full, so there is nothing to heal.
			if (healthModule.Health >= 1)
				return new CanInteractResult(false, CannotInteractReason.NOTHING_TO_HEAL, this);

			// Zero or negative healing power blocks the repair, even on a damaged target.
			bool hasPower = getHealingPower(sourceUnit) > 0;
			if (!hasPower)
				return new CanInteractResult(false, CannotInteractReason.NO_HEAL_POWER, this);

			return new CanInteractResult(true, CannotInteractReason.NONE, this);
		}

		internal int DetermineHealing(Unit sourceUnit, Unit targetUnit)
		{
			HealthModule healthModule = targetUnit.Modules.FindFirst<HealthModule>();
			if (healthModule == null)
				return 0;
			else
				return (int)Math.Ceiling(getHealingPower(sourceUnit) * healthModule.MaxHitpoints);
		}

	}
}
