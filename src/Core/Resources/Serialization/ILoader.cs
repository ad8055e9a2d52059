namespace GalsaNia.BW.Game.Core.Resources.Serialization
{
    /// <summary>Bi-Directional Deserializer for any type of component.<br />
    /// <b>Notice:</b> You are responsible to set <see cref="GalsaNia.BW.Game.Core.Units.UnitManager.TileManager.MapLoadComplete"/> 
    /// (if you are implementing as TileManager-Subsystem)to false if your component 
    /// depend on elements implemented by one of the other Loaders. 
    /// This can be done at any time.</summary>
    public interface ILoader<T>
    {
        /// <summary>
        /// Save returns whether the item was written.
        /// </summary>
        T Load(IGraphSerializer serializer);
        bool Save(T item, IGraphSerializer serializer);

        /// <summary>
        /// Builds a fresh item without reading any source.
        /// </summary>
        T CreateNew();

        string Name { get; }
    }
}
