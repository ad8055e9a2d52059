namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class DieEventArgs : UnitEventArgs
    {
        public DieEventArgs(Unit unit, IDamageSource source) : base(unit) { }

        public IDamageSource Source { get; set; }
    }
}
