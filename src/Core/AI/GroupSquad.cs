/*
 * A Squad subclass that overrides nothing, so Type stays "Squad".
 */
namespace GalsaNia.BW.Game.Core.AI
{
    public class GroupSquad : Squad
    {
        public GroupSquad(PlayerPerspective persp) : base(persp) { }
    }
}
