/*
 * Unity render queue values for scene layers, where lower values draw earlier. MINIMAP shares 4000
 * with OVERLAY, and SEAM_OBJECTS shares 2501 with MAP_OBJECTS.
 */
namespace GalsaNia.BW.Game.Unity.Rendering
{
    public enum RenderQueue
    {
        TERRAIN_BASE = 100,
        BACKGROUND = 1000,
        GEOMETRY = 2000, // default
        STREETS = 2500,
        MAP_OBJECTS = 2501,
        HEXGRID_OVERLAY = 2700,
        UNITS = 2800,
        TRANSPARENT = 3000,
        FOG_OF_WAR = 3500,
        OVERLAY = 4000,
        MINIMAP = 4000,
        SEAM_OBJECTS = 2501,
        Overlay = OVERLAY
    }
}
