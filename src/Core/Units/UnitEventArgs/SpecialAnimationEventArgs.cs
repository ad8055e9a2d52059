namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class SpecialAnimationEventArgs : UnitOrderVisualisationEventArgs
    {
        public SpecialAnimationEventArgs(string animationName, object unit, bool playInstantly) { }

        public string AnimationName { get; set; }
        public bool PlayInstantly { get; set; }
    }
}
