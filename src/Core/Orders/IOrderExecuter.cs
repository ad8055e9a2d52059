namespace GalsaNia.BW.Game.Core.Orders
{
    /// <summary>Common interface for all kind of <see cref="Order"/>-executers.</summary>
    public interface IOrderExecuter : IRegistryEntry
    {
        /// <summary>
        /// Receives data from the dispatcher.
        /// </summary>
        /// <param name="o">The order to be processed</param>
        bool ExecuteOrder(Order o);
    }
}
