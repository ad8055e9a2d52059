/*
 * A map object that remembers the name of a unit template and starts with a LifeTime of 2. It
 * saves that name as the "unittype" attribute next to the base MapObject data and restores it when
 * loading.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.MapObjects
{
    public class Wreck : MapObject
    {
        string _unitTemplateName;
        public string UnitTemplateName
        {
            get { return _unitTemplateName; }
            private set { _unitTemplateName = value; }
        }

        public Wreck(MapObjectManager mapObjectManager, MapObjectTemplate template)
            : base(mapObjectManager, template)
        {
            // This constructor leaves UnitTemplateName null until Deserialize sets it.
            LifeTime = 2;
        }
        public Wreck(MapObjectManager mapObjectManager, MapObjectTemplate mapObjectTemplate, string unitTemplateName)
            : base(mapObjectManager, mapObjectTemplate)
        {
            UnitTemplateName = unitTemplateName;
            LifeTime = 2;
        }

        internal override void Serialize(IGraphSerializer objectNode)
        {
            base.Serialize(objectNode);
            // Base data is written before the extra attribute, in the same order Deserialize reads
            // it back.
            objectNode.SetAttribute("unittype", UnitTemplateName);
        }
        internal override void Deserialize(IGraphSerializer objectNode)
        {
            base.Deserialize(objectNode);
            // The key must match the one written in Serialize; "" is passed as the second
            // argument.
            UnitTemplateName = objectNode.GetAttribute("unittype", "");
        }
    }
}
