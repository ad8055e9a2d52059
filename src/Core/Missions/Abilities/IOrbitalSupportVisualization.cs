/*
 * Lets the view show an orbital squad drop and an extraction.
 */
namespace GalsaNia.BW.Game.Core.Missions.Abilities
{
    public interface IOrbitalSupportVisualization
    {
        void DropSquad(OrbitalDropSquad supportSquad);

        void Extract(OrbitalExtraction extraction);
    }
}
