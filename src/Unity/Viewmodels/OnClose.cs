/*
 * Callback invoked when a view closes.
 */
namespace GalsaNia.BW.Game.Unity.Viewmodels
{
    public delegate void OnClose();
}
