/*
 * Why a unit cannot be loaded: none, container full, or unit not matching.
 */
namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public enum CannotLoadReason
    {
        None,
        ContainerFull,
        UnitNotMatching
    }
}
