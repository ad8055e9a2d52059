/*
 * Why a hex cannot be chosen as a target, with None when nothing blocks it.
 */
namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public enum InvalidHexReason
    {
        None,
        NotReachable,
        MayNotEnter,
        ContainerIsFull,
        UnitTypeCannotBeLoaded,
        Occupied,
        NoFreeAdjecentFields
    }
}
