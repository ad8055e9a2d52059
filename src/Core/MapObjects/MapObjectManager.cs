/*
 * Owns the list of map objects on one map. Add places an object on the map at its own Position and
 * Direction, records it and raises OnMapObjectAdded, and Remove undoes all three. Objects are
 * built from templates: SpawnWreck builds a wreck for a unit, and MapObjectDied swaps a dying
 * object for its template's follow-up. At each turn start not flagged IsAfterLoad, every object
 * receives TurnStarted for that player.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.MapObjects
{
    public class MapObjectManager
    {
        public event EventHandler<MapObjectEventArgs> OnMapObjectAdded;
        public event EventHandler<MapObjectEventArgs> OnMapObjectRemoved;
        private event EventHandler<MapObjectEventArgs> OnMapObjectSelected;

        private Map _map;
        private MapObjectTemplates _templates;

        private List<MapObject> _allMapObjects;
        private Game.GameProcessor _processor;
        public MapObjectTemplates MapObjectTemplates
        {
            get { return _templates; }
        }

        public MapObjectManager(MapObjectTemplates templates, Game.GameProcessor processor, Map map)
        {

            _map = map;
            _allMapObjects = new List<MapObject>();
            _processor = processor;
            _processor.TurnStarted += new EventHandler<Game.GameProcessorEventArgs>(OnTurnStarted);
            _templates = templates;
        }

        private void OnTurnStarted(object sender, Game.GameProcessorEventArgs e)
        {
            if(e.IsAfterLoad)
                return;
            // Loops over a copy, so objects may add or remove map objects during TurnStarted
            // without breaking the enumeration.
            var allMapObjects = new List<MapObject>(_allMapObjects);
            foreach(var mapObject in allMapObjects)
            {
                mapObject.TurnStarted(e.Player);
            }
        }

        /// <summary>
        /// Returns null when wreckType has no template. The name _wreck_ plus the unit template
        /// name is mapped back by Create to the template called wreck, whatever wreckType was used.
        /// </summary>
        public MapObject SpawnWreck(GalsaNia.BW.Game.Core.Units.Unit unit, Hex field, SegmentDirection dir, string wreckType)
        {
            MapObjectTemplate template = _templates.GetEntry(wreckType);
            if (template != null)
            {
                var wreck = new MapObject(this, template, unit);
                wreck.Position = field;
                wreck.Direction = dir;
                wreck.Name = "_wreck_" + unit.Template.Name;

                Add(wreck);

                return wreck;
            }
            return null;
        }

        public MapObject Create(string templateName)
        {
            // The object returned is not on the map yet; callers set Position and Direction and
            // then call Add. Names that are not known templates throw KeyNotFoundException.
            if (templateName.StartsWith("_wreck_"))
            {
                return new MapObject(this, _templates.GetEntry("wreck")) { Name = templateName };

            }
            if (!_templates.Contains(templateName))
                throw new KeyNotFoundException("MapObject template " + templateName + " not found");
            return new MapObject(this, _templates.GetEntry(templateName));
        }

        public void Add(MapObject mo)
        {
            // Position and Direction must be set before Add, since the object is placed with them
            // before it is listed and announced.
            mo.AddToMap(_map, mo.Position, mo.Direction);
            _allMapObjects.Add(mo);
            if(OnMapObjectAdded != null)
                OnMapObjectAdded(this, new MapObjectEventArgs(mo));
        }

        public void MapObjectDied(MapObject mo)
        {
            // The follow-up takes the dying object's position and direction and is added before
            // the original is removed, so listeners see Added before Removed.
            if (!string.IsNullOrEmpty(mo.Template.FollowUp))
            {
                var followUp = Create(mo.Template.FollowUp);
                followUp.Position = mo.Position;
                followUp.Direction = mo.Direction;
                Add(followUp);
            }
            Remove(mo);
        }

        public void Remove(MapObject mo)
        {
            mo.RemoveFromMap();
            _allMapObjects.Remove(mo);
            if(OnMapObjectRemoved != null)
                OnMapObjectRemoved(this, new MapObjectEventArgs(mo));
        }

        public IEnumerable<MapObject> GetMapObjects()
        {
            return _allMapObjects;
        }

        private MapObject _selectedMapObject;
        public void SelectMapObject(MapObject mo)  
        {
            // Selecting the object that is already selected raises nothing.
            if(_selectedMapObject == mo)
                return;
            _selectedMapObject = mo;
            if(OnMapObjectSelected != null)
                OnMapObjectSelected(this, new MapObjectEventArgs(mo));
        }

        public void Clear()
        {
            // Works on a copy because Remove edits _allMapObjects; each object raises its own
            // Removed event.
            var allMapObjects = new List<MapObject>(_allMapObjects);
            foreach(var mapObject in allMapObjects)
            {
                Remove(mapObject);
            }

        }
    }
}
