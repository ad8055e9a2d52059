/*
 * An object that can be registered, identified by a string id.
 */
namespace GalsaNia.BW.Game.Core.Orders
{
    public interface IRegistryEntry
    {
        string UniqueID { get; }
    }
}
