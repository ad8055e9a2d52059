/*
 * Gives actions access to named parameters, typed by the caller.
 */
namespace GalsaNia.BW.Game.Core.Actions
{
    public interface IActionContext
    {
        T GetParameter<T>(string name);
    }
}
