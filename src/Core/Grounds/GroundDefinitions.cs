using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Grounds
{
    /// <summary>
    /// The ground definitions, keyed by the map id that the ground layer stores for a field.
    /// </summary>
    public class GroundDefinitions : Definitions<int, GroundDefinition>
    {
        private static bool _hasJamFactor;

        /// <summary>
        /// The smallest jam factor of all grounds added so far (1 until one is added).
        /// </summary>
        public static float minJamFactor { get; set; } = 1f;

        public void AddDefinition(GroundDefinition groundDefinition)
        {
            AddDefinition(groundDefinition.MapID, groundDefinition);
            if (groundDefinition.JamFactor > 0 && (!_hasJamFactor || groundDefinition.JamFactor < minJamFactor))
            {
                minJamFactor = groundDefinition.JamFactor;
                _hasJamFactor = true;
            }
        }
    }
}
