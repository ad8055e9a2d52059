/*
 * Builds a random map in place. It scatters points of interest over a grid of 8 by 8 areas,
 * computes every ground id from the summed influence of nearby points, and then puts buildings at
 * base points, a map object at mountain points and opposing squads at some battlefield points.
 * CompleteRebuild is the entry point: it binds the map and managers that every other method uses
 * and resets the spawn counter. The points list is shared state that randomizeGrounds fills and
 * randomizeUnits reads, so grounds must be built first.
 */
using GalsaNia.BW.Game.Core.MapObjects;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Maps
{
    public class Randomizer
    {
        /// <summary>
        /// Base points pull the ground id one way and get building clusters. Mountain points pull
        /// the other way and get a map object. Battlefield points only add influence and may get
        /// two squads.
        /// </summary>
        private enum POIType
        {
            BASE, MOUNTAIN, BATTLEFIELD
        }

        private class PointOfInterest
        {
            public Hex Position;
            public POIType Type;
            /// <summary>
            /// A hex at distance d from this point receives Weight - d when that is positive.
            /// Weights are drawn from 4 to 9, so a point reaches at most 8 hexes out.
            /// </summary>
            public int Weight;

            public PointOfInterest(Hex position, POIType type, int weight)
            {
                Position = position;
                Type = type;
                Weight = weight;
            }
        }

        private Random _rand;

        private int _team;
        private UnitManager _unitManager;
        private MapObjectManager _moManager;
        private Map _map;

        List<PointOfInterest> pois;
        private int _unitCounter;
        private int _lastUnitId;
        /// <summary>
        /// Caps the units spawned per rebuild; PlaceUnit checks it before every spawn.
        /// </summary>
        private int UNIT_LIMIT = 5900;

        public Randomizer()
        {
            _rand = new Random();
        }

        public void CompleteRebuild(GameApplication app)
        {
            _map = app.Game.Map;
            _unitCounter = 0;
            _unitManager = app.Game.Units;
            _moManager = app.Game.MapObjects;
            // Must run before randomizeUnits, since it creates the points the units are placed at.
            randomizeGrounds(app.Game.Map.Grounds);
            randomizeUnits();
        }

        private void randomizeStreets()
        {
            // Makes pois.Count / 4 attempts (12 points give 3). Each picks two distinct random
            // points; pairs more than 20 hexes apart are skipped.
            for (int i = 0; i < pois.Count / 4; i++)
            {
                int src = GetPointOfInterestIdx(_rand.Next(pois.Count), -1);
                int trgt = GetPointOfInterestIdx(_rand.Next(pois.Count), src);
                if (src >= 0 && trgt >= 0)
                {
                    PointOfInterest startPoi = pois[src];
                    PointOfInterest targetPoi = pois[trgt];
                    if (startPoi.Position.Distance(targetPoi.Position) > 20)
                        continue;
                    int streetId = 3; // easy meadow
                    if (startPoi.Type == POIType.MOUNTAIN || targetPoi.Type == POIType.MOUNTAIN)
                        streetId = -1; // impassable
                    else if (startPoi.Type == POIType.BASE || targetPoi.Type == POIType.BASE)
                        streetId = 1; // concrete
                    // A mountain in the pair gives -1, so no street is built for it.
                    if (streetId > 0)
                        BuildStreetBetween(startPoi.Position, targetPoi.Position, streetId);
                }
            }
            _map.Streets.BroadcastChanges();
        }

        private void BuildStreetBetween(Hex startHex, Hex targetHex, int streetId)
        {
            Dictionary<int, int> groundToStreet = new Dictionary<int, int>();
            groundToStreet.Add(-1, -1);
            groundToStreet.Add(1, 1);
            groundToStreet.Add(2, 3);
            groundToStreet.Add(3, 6);
            List<Hex> streetPath = null;
            if (streetPath != null && streetPath.Count > 3)
                foreach (Hex field in streetPath)
                {
                    if (streetId == 3 && _map.Grounds[field] == 120)
                        _map.Streets[field] = 1; // wiese-strand
                    else if (streetId == 1 && _map.Grounds[field] == 105)
                        _map.Streets[field] = 3;
                    else
                        _map.Streets[field] = streetId;
                }
        }

        /// <summary>
        /// Searches with wrap-around from startIdx to the end, then from 0 up to startIdx, for a
        /// point of the given type other than excludeIdx. For example, with 5 points and a start of
        /// 3, it checks 3, 4, 0, 1, 2. Returns -1 if none matches.
        /// </summary>
        private int GetPointOfInterestIdx(int startIdx, POIType pOIType, int excludeIdx)
        {
            int i = startIdx;
            for (; i < pois.Count; i++)
                if (pois[i].Type == pOIType && i != excludeIdx)
                    return i;
            for (i = 0; i < startIdx; i++)
                if (pois[i].Type == pOIType && i != excludeIdx)
                    return i;
            return -1;
        }

        /// <summary>
        /// Same wrap-around without the type filter: it returns startIdx unless excluded, else the
        /// next index. For example, with 5 points, a start of 4 and 4 excluded, it returns 0. It
        /// gives -1 only when the list holds nothing but the excluded index.
        /// </summary>
        private int GetPointOfInterestIdx(int startIdx, int excludeIdx)
        {
            int i = startIdx;
            for (; i < pois.Count; i++)
                if (i != excludeIdx)
                    return i;
            for (i = 0; i < startIdx; i++)
                if (i != excludeIdx)
                    return i;
            return -1;
        }
        private void randomizeGrounds(HexFieldMap grounds)
        {
            int[] landIDs = new int[] { 5, 10, 15, 105, 110, 120, 200, 205, 210, 225, 230, 235, 270, 275, 400, 405 };
            pois = new List<PointOfInterest>();

            int areaSize = 8;
            int border = 2;
            int minWeight = 4;
            int maxWeight = 10;

            // Each area gets one anchor at least 2 hexes in from its edges: area 0 draws x and y
            // from 2 to 5. Areas at the right or bottom edge can yield anchors outside the map,
            // which PlaceMapObject and PlaceUnit check for.
            for (int areaX = 0; areaX < _map.Width; areaX += areaSize)
                for (int areaY = 0; areaY < _map.Height; areaY += areaSize)
                {
                    Hex anchor = new Hex(_rand.Next(areaX + border, areaX + (areaSize - border)), _rand.Next(areaY + border, areaY + (areaSize - border)));
                    // A roll of 0 to 19 gives a base, 20 to 39 a mountain, and the rest a
                    // battlefield.
                    int state = _rand.Next(100);
                    if (state < 20) // 20%
                        pois.Add(new PointOfInterest(anchor, POIType.BASE, _rand.Next(minWeight, maxWeight)));
                    else if (state < 40) // 20%
                        pois.Add(new PointOfInterest(anchor, POIType.MOUNTAIN, _rand.Next(minWeight, maxWeight)));
                    else // 60%
                        pois.Add(new PointOfInterest(anchor, POIType.BATTLEFIELD, _rand.Next(minWeight, maxWeight)));
                }
            // Every field is overwritten, so nothing of the previous ground survives.
            for (int x = 0; x < grounds.Width; x++)
                for (int y = 0; y < grounds.Height; y++)
                {
                    Hex newHex = new Hex(x, y);
                    int newId = GetNewId(newHex);
                    grounds[x, y] = newId;
                }
            grounds.BroadcastChanges();
        }

        /// <summary>
        /// maxId sums the positive influence of all points. revert adds base influence and
        /// subtracts mountain influence. Example: a base of weight 6 at distance 2 gives influence
        /// 4, so maxId and revert are both 4 and the result is 120. A lone mountain of weight 5 at
        /// distance 3 gives maxId 2, which returns 15 whatever the revert.
        /// </summary>
        private int GetNewId(Hex hex)
        {
            int maxId = 0;
            int revert = 0;
            foreach (PointOfInterest poi in pois)
            {
                int val = poi.Weight - hex.Distance(poi.Position);
                maxId += val > 0 ? val : 0; // don't wanna use Math.Max ...
                if (poi.Type == POIType.BASE)
                {
                    int gain = poi.Weight - hex.Distance(poi.Position);
                    revert += gain > 0 ? gain : 0;
                }
                else if (poi.Type == POIType.MOUNTAIN)
                {
                    int gain = poi.Weight - hex.Distance(poi.Position);
                    revert -= gain > 0 ? gain : 0;
                }
            }

            if (maxId >= 4) // distance 10+ needs second map object
                if (revert > 2) // base disturbs mountains
                    return 120; // wiese-strand
                else if (revert < 0)
                    if                                                            (_rand.Next(10) < 5) // half half for water&sand
                        return 110; // gras-strand / wiese-strand
                    else
                        return 400; // meer
                else
                {
                    // A revert from 0 to 2 lands here, as battlefield-only influence does.
                    // Example: maxId 5 plus a random 0 to 2 gives hin 5, 6 or 7, returning 230,
                    // 225 or 210.
                    int hin = maxId + _rand.Next(0, 3);
                    if (hin > 6) // cliff
                        return 210;
                    else if (hin > 5) // moor-gefoltert
                        return 225;
                    else if (hin > 4) // moor
                        return 230;
                    else //  moor and hills
                        return 235;
                }
            else if (maxId >= 3) // distance 8+ needs second map object
                return 105; // Wiese-Meer
            else if (maxId >= 2) // distance 6,7 needs first map object
                return 15; // Topo 3
            else if (maxId >= 1) // distance 5 is only affected
                return 10; // Topo 2
            else // no poi near by
                return 5; // Topo 1
        }

        /// <summary>
        /// Bases always belong to team 1. At a battlefield, a 65% roll places a team 1 squad facing
        /// SouthEast at the point and a team 2 squad facing NorthWest two columns to the right.
        /// </summary>
        private void randomizeUnits()
        {
            _team = 1;
            _lastUnitId = 0;
            foreach (PointOfInterest poi in pois)
                switch (poi.Type)
                {
                    case POIType.BASE:
                        _team = 1;
                        PlaceBase(poi.Position);
                        break;
                    case POIType.MOUNTAIN:
                        PlaceMapObject(poi.Position);
                        break;
                    case POIType.BATTLEFIELD:
                        if (_rand.Next(100) < 65)
                        {
                            _team = 1;
                            PlaceSquad(_team, poi.Position, SegmentDirection.SouthEast);
                            _team = 2;
                            PlaceSquad(_team, new Hex(poi.Position.X + 2, poi.Position.Y), SegmentDirection.NorthWest);
                        }
                        break;
                }
            _map.Units.BroadcastChanges();
        }

        private void PlaceMapObject(Hex hex)
        {
            // Only the upper bounds are checked; the direction is a random one of the six
            // segments.
            if (hex.X >= _map.Width || hex.Y >= _map.Height)
                return;
            MapObject mapObj = _moManager.Create("Heromountain_01");
            mapObj.Position = hex;
            mapObj.Direction = (SegmentDirection)_rand.Next(6);
            _moManager.Add(mapObj);
        }

        /// <summary>
        /// Half the time, two big buildings are placed in opposite directions, dir and (dir + 3) %
        /// 6 (1 and 4, say), each 1 to 2 hexes out. Otherwise a big building takes the center, and
        /// each of the other five directions has a 50% chance of a small building 2 to 4 hexes out.
        /// </summary>
        private void PlaceBase(Hex baseCenter)
        {
            int roll = _rand.Next(100);
            SegmentDirection dir;
            if (roll < 50)
            {
                dir = (SegmentDirection)_rand.Next(0, 6);
                PlaceUnit(GetTemplateForBaseBig(), _team, baseCenter.GetNeighbour(dir, _rand.Next(1, 3)), dir);
                dir = (SegmentDirection)(((int)dir + 3) % 6);
                PlaceUnit(GetTemplateForBaseBig(), _team, baseCenter.GetNeighbour(dir, _rand.Next(1, 3)), dir);
            }
            else if (roll < 100)
            {
                int start = _rand.Next(6);
                for (int i = 0; i < 6; i++)
                {
                    dir = (SegmentDirection)((i + start) % 6);
                    if (i == 0)
                        PlaceUnit(GetTemplateForBaseBig(), _team, baseCenter, dir);
                    else if (_rand.Next(10) < 5)
                        PlaceUnit(GetTemplateForBaseSmall(), _team, baseCenter.GetNeighbour(dir, _rand.Next(2, 5)), dir);
                }
            }
        }

        /// <summary>
        /// Places 2 or 3 rows. After each row, the center steps 1 to 2 hexes against the facing
        /// direction, and the row number picks the templates.
        /// </summary>
        private void PlaceSquad(int team, Hex centerHex, SegmentDirection direction)
        {
            int extend;
            extend = _rand.Next(2, 4);
            for (int j = 1; j <= extend; j++)
            {
                PlaceRow(team, centerHex, direction, j);
                centerHex = centerHex.GetNeighbour(direction.Reverse() ,_rand.Next(1, 3));
            }
        }

        /// <summary>
        /// Walks 3 to 5 hexes sideways, alternating steps of direction + 4 and direction + 5 (mod
        /// 6); facing 0 gives steps 4, 5, 4, 5. Each hex has a 30% chance of a unit.
        /// </summary>
        private void PlaceRow(int team, Hex centerHex, SegmentDirection direction, int row)
        {
            Unit unit;
            int length = _rand.Next(3, 6);
            for (int i = 0; i < length; i++)
            {
                if (_rand.Next(100) < 30)
                    unit = PlaceUnit(GetTemplateForRow(row), team, centerHex, direction);
                centerHex = centerHex.GetNeighbour((SegmentDirection)(((int)direction + (i % 2 == 0 ? 4 : 5)) % 6));
            }
        }

        /// <summary>
        /// 20% radar, 80% gun turret.
        /// </summary>
        private string GetTemplateForBaseSmall()
        {
            switch(_rand.Next(10))
            {
                case 0:
                case 1:
                    return "radar";
                default:
                    return "gunturret";
            }
        }

        /// <summary>
        /// 20% headquarters, 30% light factory, 50% depot.
        /// </summary>
        private string GetTemplateForBaseBig()
        {
            switch (_rand.Next(10))
            {
                case 0:
                case 1:
                    return "headquarters_i";
                case 2:
                case 3:
                case 4:
                    return "lightfactory";
                default:
                    return "depot_i";
            }
        }

        /// <summary>
        /// Row 1 is 40% light tank and 60% infantry. Row 2 is 10% pickup, 10% light tank, 40%
        /// bigfoot and 40% buggy. Row 3 is 30% artillery, 20% pickup, 30% helicopter and 20% rocket
        /// tank. Any other row gives infantry.
        /// </summary>
        private string GetTemplateForRow(int row)
        {
            if(row == 1)
                switch (_rand.Next(10))
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        return "lighttank";
                    default:
                        return "infantrybot";
                }
            else if (row == 2)
                switch (_rand.Next(10))
                {
                    case 0:
                        return "pickup";
                    case 1:
                        return "lighttank";
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        return "bigfoot";
                    default:
                        return "buggy";
                }
            else if (row == 3)
                switch (_rand.Next(10))
                {
                    case 0:
                    case 1:
                    case 2:
                        return "artillery";
                    case 3:
                    case 4:
                        return "pickup";
                    case 5:
                    case 6:
                    case 7:
                        return "helicopter";
                    default:
                        return "rockettank";
                }
            return "infantrybot";
        }

        /// <summary>
        /// Returns null at the unit cap, outside the map or when no place is found. The counter and
        /// the id only advance on a spawn, and the call also sets _team.
        /// </summary>
        private Unit PlaceUnit(string templateName, int team, Hex suggestedHex, SegmentDirection diretion)
        {
            if (_unitCounter >= UNIT_LIMIT)
                return null;
            if (suggestedHex.X >= _map.Width || suggestedHex.Y >= _map.Height)
                return null;

            UnitTemplate template = _unitManager.UnitTemplates.GetEntry(templateName);
            _team = team;

            Hex placeHex = FindPlaceHex(template, suggestedHex);

            if (placeHex != null)
            {
                _unitCounter++; 
                return _unitManager.Spawn(_lastUnitId++, template, team, placeHex, diretion);
            }
            return null;
        }

        /// <summary>
        /// The free field nearest to the suggested one, at most 2 hexes away, whose ground or
        /// street the template may enter; null if there is none or the data has no such template.
        /// </summary>
        private Hex FindPlaceHex(UnitTemplate template, Hex suggestedHex)
        {
            if (template == null)
                return null;
            // Scans every map hex on each call. OrderBy is stable, so among equally near hexes the
            // first in _map.Hexes wins.
            return _map.Hexes.Where(hex => hex.Distance(suggestedHex) <= 2 && _map.Units[hex] == null
                    && !_map.MapObjectLayer[hex].Any()
                    && (template.MoveCostProvider.MayEnter(_map.Grounds.GetGroundDefinitionOfField(hex).MovecostID)
                        || (_map.Streets[hex] > 0 && template.MoveCostProvider.MayEnterAny(_map.Streets.GetMovecostIds(_map.Streets[hex])))))
                .OrderBy(hex => hex.Distance(suggestedHex)).FirstOrDefault();
        }
    }
}
