/*
 * Exposes editor calls to mark an object dirty and to save it as an asset.
 */
namespace GalsaNia.BW.Game
{
    public interface IUnityEditor
    {
        void SetDirty(UnityEngine.Object o);
        void CreateAsset(UnityEngine.Object o, string path);
    }
}
