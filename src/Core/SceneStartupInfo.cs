/*
 * Holds the name of the window a scene opens with, and its parameters.
 */
namespace GalsaNia.BW.Game.Core
{
    public class SceneStartupInfo
    {
        public string StartWindowName { get; set; }
        public string StartWindowParams { get; set; }
    }
}
