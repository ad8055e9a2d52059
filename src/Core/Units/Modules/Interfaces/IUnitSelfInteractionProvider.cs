/*
 * Checks whether a unit can interact with itself, then performs that interaction.
 */
namespace GalsaNia.BW.Game.Core.Units.Modules.Interfaces
{
    public interface IUnitSelfInteractionProvider
    {
        CanInteractResult CanSelfInteract();
        bool SelfInteract();
    }
}
