/*
 * Lets a module add occupation flags for a unit on a field, passed by ref so they are changed in
 * place, and choose the path pruning.
 */
using GalsaNia.BW.Game.Core.Layers;

namespace GalsaNia.BW.Game.Core.Units.Modules.Interfaces
{
    public interface IFieldOccupationProvider
    {
        void GetOccupationFlags(Unit unit, Hex field, ref NavLayer.FieldOccupationFlags occupation);
        MovementModule.PathPruning GetPathPruning(Unit unit);
    }
}
