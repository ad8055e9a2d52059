/*
 * Raises OnAreaChanged with AreaChangeEventArgs when a tracked area changes.
 */
using System;

namespace GalsaNia.BW.Game.Core
{
    public interface IAreaChangeTracker
    {
        event EventHandler<AreaChangeEventArgs> OnAreaChanged;
    }
}
