/*
 * Registers map object templates with the inherited Definitions store, using each template's Name
 * as the key.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.MapObjects
{
    public class MapObjectTemplates : Definitions<string, MapObjectTemplate>
    {
        public void AddTemplate(MapObjectTemplate mapObjectTemplate)
        {
            AddDefinition(mapObjectTemplate.Name, mapObjectTemplate);
        }
    }
}
