/*
 * A source of damage reports the team it belongs to.
 */
namespace GalsaNia.BW.Game.Core.Units
{
    public interface IDamageSource
    {
        int GetTeam();
    }
}
