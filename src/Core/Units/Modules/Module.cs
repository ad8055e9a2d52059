namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public abstract class Module
    {
        public delegate bool ExecuteOrderCallback<T>(T order) where T : GalsaNia.BW.Game.Core.Orders.Order;

        public virtual void Init(IModuleContainer moduleContainer) { }

        public virtual void Deinit() { }

        public virtual void OnOrderVisualized(UnitEventArgs.UnitOrderVisualisationEventArgs eventArgs) { }

        public IModuleContainer Container { get; set; }
    }
}
