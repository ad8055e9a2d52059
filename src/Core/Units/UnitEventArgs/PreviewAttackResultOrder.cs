/*
 * Event data carrying a unit and an attack result the constructor leaves unset.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class PreviewAttackResultOrder : UnitEventArgs
    {
        public PreviewAttackResultOrder(Unit unit) : base(unit)
        {
        }

        public AttackResult AttackResult { get; set; }
    }
}
