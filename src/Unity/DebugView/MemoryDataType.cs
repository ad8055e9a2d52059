/*
 * Categories for grouping memory use in the debug view, from meshes and textures to scripts and
 * game objects, with Other for the rest.
 */
namespace GalsaNia.BW.Game.Unity.DebugView
{
    public enum MemoryDataType
    {
        Mesh,

        RenderTexture,

        Audio,

        AudioManager,

        Animation,

        Texture,

        Materials,

        Shader,

        AssetBundle,

        Script,

        GameObject,

        Components,

        ScriptableObject,

        Other
    }
}
