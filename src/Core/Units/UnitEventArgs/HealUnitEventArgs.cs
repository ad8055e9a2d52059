/*
 * Event data for a heal; the amount is worked out on request by the tool, and is zero unless the
 * tool is a repair tool.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class HealUnitEventArgs : InteractWithUnitEventArgs
    {
        public HealUnitEventArgs(Unit sourceUnit, Unit targetUnit, Weapons.Tool tool) : base(sourceUnit, targetUnit, tool) { }

        public float GetHealAmount()
        {
            Weapons.RepairTool repairTool = Tool as Weapons.RepairTool;
            return repairTool != null ? repairTool.DetermineHealing(Unit, TargetUnit) : 0f;
        }
    }
}
