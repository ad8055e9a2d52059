namespace GalsaNia.BW.Game.Core.Resources
{
    /// <summary>Loads map data from an xml file.<br /></summary>
    /// <remarks>This interface allows an easy replacement of any type of (map-)component with the needed functionality.</remarks>
    public interface IMapLoader
    {
        /// <summary>
        /// Defines a method that will be invoked at the beginning of a Map-Load process, allowing a first preload for
        /// any type of map information.
        /// </summary>
        /// <param name="element"></param>
        void LoadMap(IGraphSerializer element);

        /// <summary>
        /// Saves the current state of the game map.
        /// </summary>
        /// <param name="element">Target for the state data.</param>
        void SaveMap(IGraphSerializer element);
    }
}
