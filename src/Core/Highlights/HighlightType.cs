/*
 * Lists the kinds of highlight the view can draw, from cursor and grid to attack ranges and
 * deployment zones.
 */
namespace GalsaNia.BW.Game.Core.Highlights
{
    public enum HighlightType
    {
        CURSOR,
        GRID,
        ACCESSABLE,
        JAMMED,
        DANGEROUS,
        SELECTED_UNIT,
        ACCESSABLE_MOUSE_OVER,
        ATTACKABLE_MOUSE_OVER,
        MOVEDIRECTION,
        ATTACK_RANGE,
        NEUTRAL,
        ATTACK_RANGE_INSTANT,
        DEPLOYMENT_ZONE,
        DEPLOYMENT_POSITION,
        MAPOBJECT,
    }
}
