namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class InteractWithUnitEventArgs : UnitOrderVisualisationEventArgs
    {
        public InteractWithUnitEventArgs(Unit sourceUnit, Unit targetUnit, Weapons.Tool tool) { }

        public bool IsReaction { get; set; }
        public Unit TargetUnit { get; set; }
        public GalsaNia.BW.Game.Core.Units.Weapons.Tool Tool { get; set; }
        protected InteractWithUnitEventArgs() { }
    }
}
