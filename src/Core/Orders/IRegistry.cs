namespace GalsaNia.BW.Game.Core.Orders
{
    /// <summary>
    /// Executers register themselves, and deregistering removes them from the service list.
    /// </summary>
    public interface IRegistry
    {
        /// <summary>
        /// Registers a new service within the registry. This method is invoked by the executer itself. 
        /// </summary>
        /// <param name="executer">The service. The type of the executer is used to apply the services to the orders.</param>
        void Register(IRegistryEntry executer);

        /// <summary>
        /// Deregisters an executer from the list of services.
        /// </summary>
        /// <param name="executer">The service to be removed from the services list.</param>
        void DeregisterExecuter(IRegistryEntry executer);


        /// <summary>
        /// Looks up a registered entry by id, typed as T.
        /// </summary>
        T Find<T>(string id) where T : class;
    }
}
