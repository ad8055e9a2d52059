namespace GalsaNia.BW.Game.Core.Resources
{
    /// <summary>Loads (gamemode-specific) manifest data from manifest xml file.</summary>
    /// <remarks>This interface allows an easy replacement of any type of [Mission-]Data that doesn't fit into one of the classes defined by <see cref="GameManager"/>.</remarks>
    public interface IManifestLoader
    {
        /// <summary>
        /// Loads all the needed Data from a manifest-file and initializes all loading processes for mission, map and campaign data.
        /// </summary>
        /// <param name="element">Data source</param>
        void LoadManifest(IGraphSerializer element);
    }
}
