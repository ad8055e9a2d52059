/*
 * Orbital drops bring units onto the map and orbital extractions take them off, with an optional
 * visualization able to stand between request and completion. RequestOrbitalSupport spawns the
 * squad's units at once but hidden and with their actions spent; they become visible only when
 * CompleteOribtalSupport runs. RequestOrbitalExtraction leaves the units on the map until
 * CompleteOrbitalExtraction runs. When Visualization is null, each request calls its Complete
 * method straight away. When Visualization is set, the request hands the squad or extraction to it
 * instead.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.Missions.Abilities
{
    using Map = GalsaNia.BW.Game.Core;
    public class OrbitalSupportUnit
    {
        public readonly Unit Unit;
        public Hex Position;
        public SegmentDirection Orientation;

        public OrbitalSupportUnit(Unit unit, Hex position, SegmentDirection orientation)
        {
            this.Unit = unit;
            this.Position = position;
            this.Orientation = orientation;
        }

        /// <summary>
        /// Adds the unit at its stored position and orientation and starts its owner's turn. It
        /// then hides the unit and, if the unit has an action module, spends every action after
        /// TurnStarted. The unit therefore appears on the map but cannot act until a later turn.
        /// </summary>
        public void Spawn(Map.Map map)
        {
           
                this.Unit.AddToMap(map, this.Position, this.Orientation);
                this.Unit.TurnStarted(this.Unit.OwnerPlayer, false);
                this.Unit.Displayed = false;
                var actionModule = this.Unit.Modules.FindFirst<Units.Modules.ActionModule>();
                if(actionModule != null)
                    actionModule.UseAllActions();
            
        }

        public void MakeVisible()
        {
            this.Unit.Displayed = true;
        }
    }
    public class OrbitalDropSquad
    {
        public event EventHandler<EventArgs> SquadDeployed;
        
        private Map.Map _map = null;
        public List<OrbitalSupportUnit> Units = null;

        public OrbitalDropSquad(Map.Map map, IEnumerable<OrbitalSupportUnit> supportSquad)
        {
            _map = map;
            this.Units = new List<OrbitalSupportUnit>(supportSquad);
        }

        public OrbitalDropSquad(Map.Map map)
        {
            _map = map;
            this.Units = new List<OrbitalSupportUnit>();
        }

        /// <summary>
        /// Spawns the units in list order, then raises SquadDeployed once for the whole squad, even
        /// when the list is empty.
        /// </summary>
        public void Spawn()
        {
            foreach(var unit in this.Units)
                unit.Spawn(_map);

            if (SquadDeployed != null)
                SquadDeployed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Read from the first unit only, so a squad with mixed teams reports the first one; an
        /// empty squad gives -1.
        /// </summary>
        public int Team
        {
            get
            {
                if (this.Units.Count > 0)
                    return this.Units[0].Unit.Team;
                return -1;
            }
        }

        public void MakeVisible()
        {
            foreach(var unit in this.Units)
                unit.MakeVisible();
        }
    }

    public class OrbitalExtraction
    {
        public event EventHandler<EventArgs> UnitsExtracted;

        private Map.Map _map = null;
        public List<Unit> Units = null;

        public OrbitalExtraction(Map.Map map, IEnumerable<Unit> units)
        {
            _map = map;
            this.Units = new List<Unit>(units);
        }

        public OrbitalExtraction(Map.Map map)
        {
            _map = map;
            this.Units = new List<Unit>();
        }

        /// <summary>
        /// Every unit is removed before the single BroadcastChanges call, so listeners see one
        /// combined change; UnitsExtracted follows after that.
        /// </summary>
        public void Extract()
        {
            foreach (var unit in this.Units)
                unit.RemoveFromMap();

            _map.BroadcastChanges();

            if (UnitsExtracted != null)
                UnitsExtracted(this, EventArgs.Empty);
        }

        public int Team
        {
            get
            {
                if (this.Units.Count > 0)
                    return this.Units[0].Team;
                return -1;
            }
        }
    }

    public class OrbitalSupport
    {
        public static IOrbitalSupportVisualization Visualization;

        /// <summary>
        /// Has no condition: always returns true.
        /// </summary>
        public static bool IsReady
        {
            get
            {
                return true;
            }
        }

        public static void CompleteOribtalSupport(OrbitalDropSquad supportSquad)
        {
            supportSquad.MakeVisible();
        }

        /// <summary>
        /// The spawn happens before the visualization call, so the units already exist on the map,
        /// hidden, while the drop is being shown.
        /// </summary>
        public static void RequestOrbitalSupport(OrbitalDropSquad supportSquad)
        {
            supportSquad.Spawn();

            if (Visualization != null)
                Visualization.DropSquad(supportSquad);
            else
                CompleteOribtalSupport(supportSquad);            
        }

        /// <summary>
        /// Unlike a drop, nothing changes on the map here; the units are removed only when
        /// CompleteOrbitalExtraction runs.
        /// </summary>
        public static void RequestOrbitalExtraction(OrbitalExtraction extraction)
        {
            if (Visualization != null)
                Visualization.Extract(extraction);
            else
                CompleteOrbitalExtraction(extraction);
        }

        public static void CompleteOrbitalExtraction(OrbitalExtraction extraction)
        {
            extraction.Extract();
        }
   }  
}
