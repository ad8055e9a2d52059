using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Layers
{
    /// <summary>
    /// Supplies the neighbours of a node for InternalFlood.
    /// Returns the nodes linked to a node; it is generic so any graph type can be walked.
    /// </summary>
    public interface ILinkProvider<T>
    {
        IEnumerable<T> GetLinks(T node);
    }
}
