using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Layers
{
    /// <summary>
    /// Supplies the neighbours of a node for InternalFlood.
    /// </summary>
    public interface ILinkProvider<T>
    {
        IEnumerable<T> GetLinks(T node);
    }
}
