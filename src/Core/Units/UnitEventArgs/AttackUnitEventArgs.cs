/*
 * Event data for an attack: the constructor takes target and tool from the attack result's
 * defender and weapon, beside the attacking unit.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class AttackUnitEventArgs : InteractWithUnitEventArgs
    {
        public AttackUnitEventArgs(Unit sourceUnit, AttackResult result)
        {
            Unit = sourceUnit;
            AttackResult = result;
            TargetUnit = result.Defender;
            Tool = result.Weapon;
        }

        public GalsaNia.BW.Game.Core.Units.AttackResult AttackResult { get; set; }
    }
}
