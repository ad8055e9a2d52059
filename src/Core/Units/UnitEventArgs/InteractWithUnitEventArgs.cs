/*
 * Base event data for one unit acting on another with a tool; the protected parameterless
 * constructor lets subclasses like the attack event args set source, target and tool themselves.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class InteractWithUnitEventArgs : UnitOrderVisualisationEventArgs
    {
        public InteractWithUnitEventArgs(Unit sourceUnit, Unit targetUnit, Weapons.Tool tool) : base(sourceUnit)
        {
            TargetUnit = targetUnit;
            Tool = tool;
        }

        protected InteractWithUnitEventArgs()
        {
        }

        public bool IsReaction { get; set; }
        public Unit TargetUnit { get; set; }
        public GalsaNia.BW.Game.Core.Units.Weapons.Tool Tool { get; set; }
    }
}
