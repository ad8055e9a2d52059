/*
 * An empty marker interface; implementing it adds no members.
 */
namespace GalsaNia.BW.Game.Core.Units.Properties
{
    public interface IAuraSource
    {
    }
}
