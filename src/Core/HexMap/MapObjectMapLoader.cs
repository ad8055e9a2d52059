/*
 * LoadMap builds each object from its template name. It then sets the id, position and direction,
 * lets the object read the rest of its node, and only then adds it to the manager. SaveMap writes
 * the same attributes and calls Serialize on the same node. A node's common attributes and the
 * object's own data therefore sit side by side, and a saved map loads back.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.MapObjects;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.HexMap
{
    /// <summary>
    /// Reads and writes the map objects, one "mapobject" node each, named by template (wrecks by
    /// their _wreck_ name).
    /// </summary>
    public class MapObjectMapLoader : IMapLoader
    {
        private MapObjectManager _mapObjects;

        public MapObjectMapLoader(MapObjectManager mapObjects)
        {
            _mapObjects = mapObjects;
        }

        public void LoadMap(IGraphSerializer element)
        {
            foreach (var objectNode in element.GetChildNodes("mapobject"))
            {
                // A node without a template attribute passes an empty name to Create.
                MapObject mapObject = _mapObjects.Create(objectNode.GetAttribute("template", ""));
                mapObject.Id = objectNode.GetAttribute<int>("id", 0);
                mapObject.Position = new Hex(objectNode.GetAttribute<int>("x", 0), objectNode.GetAttribute<int>("y", 0));
                // Missing attributes give id 0, field (0, 0) and North. Enum.Parse is case
                // sensitive here and throws on a name that is not a SegmentDirection.
                mapObject.Direction = (SegmentDirection)Enum.Parse(typeof(SegmentDirection), objectNode.GetAttribute("direction", "North"));
                // The common fields are set before the object reads its own state from the node.
                mapObject.Deserialize(objectNode);
                _mapObjects.Add(mapObject);
            }
        }

        public void SaveMap(IGraphSerializer element)
        {
            // Sorting by id gives a fixed node order, whatever order the manager keeps.
            foreach (MapObject mapObject in _mapObjects.GetMapObjects().OrderBy(each => each.Id))
            {
                var objectNode = element.CreateChildNode("mapobject");
                objectNode.SetAttribute("id", mapObject.Id);
                objectNode.SetAttribute("template", mapObject.Name);
                objectNode.SetAttribute("x", mapObject.Position.X);
                objectNode.SetAttribute("y", mapObject.Position.Y);
                objectNode.SetAttribute("direction", mapObject.Direction);
                mapObject.Serialize(objectNode);
            }
        }
    }
}
