/*
 * A tool whose use on a unit is a conquest. It is usable only when the base tool checks pass and
 * the target has a conquerable module. That module must also accept the source unit and this
 * tool's conquer power. Using it produces conquer event arguments.
 */
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Resources;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;

namespace GalsaNia.BW.Game.Core.Units.Weapons {
	public class ConquerTool : Tool, IConquerTool
	{
		public ConquerTool () : base()
		{
			InteractionTypes = InteractionType.CONQUER;
			// Default conquer power of 1, which modifiers may change through GetModifiedProperty.
			Properties.Set("conquerpower", 1f);
		}

		public override CanInteractResult CanBeUsedOn (Unit sourceUnit, Hex sourcePosition, Unit targetUnit, Hex targetPosition, ResourceCollection resources, bool considerResources)
		{
			// Base checks run first, and their failure is returned unchanged.
			CanInteractResult res = base.CanBeUsedOn(sourceUnit, sourcePosition, targetUnit, targetPosition, resources, considerResources);
			if (!res.Possible)
				return res;
			return CanConquer(sourceUnit, targetUnit);
		}

		public override bool CanGenerallyBeUsedOn(Unit sourceUnit, Unit targetUnit, ResourceCollection resources)
		{
			return base.CanGenerallyBeUsedOn(sourceUnit, targetUnit, resources) && CanConquer(sourceUnit, targetUnit).Possible;
		}

		private CanInteractResult CanConquer(Unit sourceUnit, Unit targetUnit)
		{
			// A missing module and a refused conquest both report NOT_CONQUERABLE.
			ConquerableModule mod = targetUnit.Modules.FindFirst<ConquerableModule>();
			if (mod == null)
				return new CanInteractResult(false, CannotInteractReason.NOT_CONQUERABLE, this);
            if (!mod.CanConquer(sourceUnit, GetPower(sourceUnit)))
				return new CanInteractResult(false, CannotInteractReason.NOT_CONQUERABLE, this);

			return new CanInteractResult(true, CannotInteractReason.NONE, this);
		}

		protected override InteractWithUnitEventArgs internalUse(Unit sourceUnit, Unit targetUnit, InteractContext context)
		{
			return new ConquerUnitEventArgs(sourceUnit, targetUnit, this);
		}

        public int GetPower(Unit sourceUnit)
        {
            // The cast truncates, so a modified power of 1.9 becomes 1.
            return (int)GetModifiedProperty("conquerpower", sourceUnit);
        }

		public override bool AllowsOpportunityAttack
		{
			get
			{
				return false;
			}
		}
	}
}
