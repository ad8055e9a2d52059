namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class AttackUnitEventArgs : InteractWithUnitEventArgs
    {
        public AttackUnitEventArgs(Unit sourceUnit, AttackResult result)
        {
            Unit = sourceUnit;
            AttackResult = result;
        }

        public GalsaNia.BW.Game.Core.Units.AttackResult AttackResult { get; set; }
    }
}
