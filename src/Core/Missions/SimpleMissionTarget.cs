/*
 * A mission target that adds nothing to its MissionTarget base.
 */
namespace GalsaNia.BW.Game.Core.Missions
{
    public class SimpleMissionTarget:MissionTarget
    {
    }
}
