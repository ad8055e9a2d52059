/*
 * Base class for a unit's parts. The container binds each module through Init. The unit passes
 * order visualisation to every module through the virtual hooks, which do nothing here.
 */
namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public abstract class Module
    {
        public delegate bool ExecuteOrderCallback<T>(T order) where T : GalsaNia.BW.Game.Core.Orders.Order;

        public IModuleContainer Container { get; set; }

        /// <summary>
        /// Binds the module to its container; overrides call this first.
        /// </summary>
        public virtual void Init(IModuleContainer moduleContainer)
        {
            Container = moduleContainer;
        }

        public virtual void Deinit()
        {
        }

        public virtual void OnOrderVisualized(UnitEventArgs.UnitOrderVisualisationEventArgs eventArgs)
        {
        }
    }
}
