/*
 * Event data asking for a named animation on a unit, with a flag saying whether it plays
 * instantly.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class SpecialAnimationEventArgs : UnitOrderVisualisationEventArgs
    {
        public SpecialAnimationEventArgs(string animationName, Unit unit, bool playInstantly) : base(unit)
        {
            AnimationName = animationName;
            PlayInstantly = playInstantly;
        }

        public string AnimationName { get; set; }
        public bool PlayInstantly { get; set; }
    }
}
