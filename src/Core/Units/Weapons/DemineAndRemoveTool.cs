using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Resources;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;

namespace GalsaNia.BW.Game.Core.Units.Weapons
{
    /// <summary>
    /// Clears a mine off the map: the mine is removed once the order at hand is done, as a unit
    /// that takes fatal damage dies then.
    /// </summary>
    public class DemineAndRemoveTool : Tool
    {
        public DemineAndRemoveTool()
        {
            InteractionTypes = InteractionType.DEMINE;
        }

        public override CanInteractResult CanBeUsedOn(Unit sourceUnit, Hex sourcePosition, Unit targetUnit, Hex targetPosition, ResourceCollection resources, bool considerResources)
        {
            CanInteractResult res = base.CanBeUsedOn(sourceUnit, sourcePosition, targetUnit, targetPosition, resources, considerResources);
            if (!res.Possible)
                return res;
            if (!targetUnit.Tags.Has(Tags.MINE))
                return new CanInteractResult(false, CannotInteractReason.UNIT_NOT_MATCHING, this);
            return res;
        }

        protected override InteractWithUnitEventArgs internalUse(Unit sourceUnit, Unit targetUnit, InteractContext context)
        {
            targetUnit.QueueUnitEffect("remove", sourceUnit);
            return new DemineAndRemoveEventArgs(sourceUnit, targetUnit, this);
        }
    }
}
