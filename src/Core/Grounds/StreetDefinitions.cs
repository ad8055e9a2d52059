using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Grounds
{
    /// <summary>
    /// The street definitions, keyed by street id.
    /// </summary>
    public class StreetDefinitions : Definitions<int, StreetDefinition>
    {
        public void AddDefinition(StreetDefinition streetDefinition)
        {
            AddDefinition(streetDefinition.StreetId, streetDefinition);
        }
    }
}
