/*
 * A unit module that reacts to other units entering map fields by queueing configured effects on
 * this unit and on the other unit, and that also tells path finding how to prune paths near it.
 * Reactions are registered through AddEvent. AddToMap subscribes once to the map's global
 * UnitEntered trigger, and RemoveFromMap or Deinit unsubscribes, so the module listens only while
 * it is attached. Each reaction must pass checks on distance or sensor state, the self-induced
 * flag, faction relation and both units' tags before its effects are queued.
 */
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;
using static GalsaNia.BW.Game.Core.Units.Weapons.Tool;
using System;
using System.Collections.Generic;


namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class SensorModule : Module, IMapListener, IFieldOccupationProvider
    {
        /// <summary>
        /// Radius compares the hex distance with an inclusive min and max. Sensoring uses whether
        /// this unit has the other in sensor range, and Sensored uses whether the other unit has
        /// this one in range.
        /// </summary>
        public enum SensorType
        {
            Radius,
            Sensoring,
            Sensored,
        }

        /// <summary>
        /// One configured reaction; effectName is queued on this unit and effectOnOpponent on the
        /// other unit.
        /// </summary>
        private class SensorEvent
        {
            public int minDistance;
            public int maxDistance;
            public String effectName;
            public String effectOnOpponent;
            /// <summary>
            /// Null or empty tag collections place no restriction, because AreMatching treats them
            /// as matching.
            /// </summary>
            public TagCollection selfIncludeTags;
            public TagCollection selfExcludeTags;
            public TagCollection includeTags;
            public TagCollection excludeTags;
            /// <summary>
            /// Used as a flag mask: a relation passes only if all of its bits are set here, and a
            /// relation value of zero passes any setting.
            /// </summary>
            public FactionRelation affectedFaction;
            public MovementModule.PathPruning pruning;
            public SensorType sensorType;
            /// <summary>
            /// The reaction fires only for checks with the same flag: true when this unit itself is
            /// placed, false when another unit enters.
            /// </summary>
            public Boolean selfinduced;
        }

        private List<SensorEvent> _events;

        /// <summary>
        /// Map whose trigger this module is subscribed to; null means not listening, which prevents
        /// subscribing twice.
        /// </summary>
        private Map _map;

        /// <summary>
        /// Decides what OtherUnitMovedOnYou returns.
        /// </summary>
        private bool _mayStepOn;

        public SensorModule(Boolean mayStepOn)
        {
            this._events = new List<SensorEvent>();
            this._mayStepOn = mayStepOn;
        }

        public override void Deinit()
        {
            base.Deinit();
            // Unsubscribes after base cleanup so no further enter events reach this module.
            RemoveListener();
        }

        public void AddEvent(SensorType sensorType, int minDistance, int maxDistance, string effectName, string effectOnOpponent, TagCollection selfIncludeTags, TagCollection selfExcludeTags, TagCollection includeTags, TagCollection excludeTags, FactionRelation affectedFaction, MovementModule.PathPruning pruning, Boolean selfinduced)
        {
            this._events.Add(new SensorEvent()
                {
                    sensorType = sensorType,
                    minDistance = minDistance,
                    maxDistance = maxDistance,
                    effectName = effectName,
                    effectOnOpponent = effectOnOpponent,
                    includeTags = includeTags,
                    excludeTags = excludeTags,
                    selfIncludeTags = selfIncludeTags,
                    selfExcludeTags = selfExcludeTags,
                    affectedFaction = affectedFaction,
                    pruning = pruning,
                    selfinduced = selfinduced
                });
        }

        /// <summary>
        /// Subscribes only on the first call; a later call with another map is ignored until
        /// RemoveFromMap clears _map.
        /// </summary>
        public void AddToMap(Map map, Hex field, SegmentDirection dir)
        {
            if (this._map == null)
            {
                this._map = map;
                this._map.Trigger.Global.UnitEntered += OnUnitEntered;
            }
        }

        private void OnUnitEntered(object sender, UnitFieldEventArgs e)
        {
            Unit thisUnit = this.Container.Unit;
            Unit otherUnit = e.Unit;

            // When the entering unit is this unit, the checks run against each unit returned by
            // UnitsSensoringMe, with selfinduced set to true.
            if (otherUnit == thisUnit)
            {
                // this handles effects when i add this unit to the map with units having me in my sensors' range
                foreach (var sensees in thisUnit.UnitsSensoringMe())
                {
                    // Distance from this unit to the sensing unit's current position.
                    var distance = thisUnit.Placement.GetDistance(sensees.Placement.Position);
                    CheckUnit(sensees, distance, true);
                }
            }
            else
            {
                // this handles effects when units are entering my sensors' range
                var distance = thisUnit.Placement.GetDistance(e.Field);
                // Distance is measured to the entered field, and only reactions with selfinduced
                // false can match.
                CheckUnit(otherUnit, distance, false);
            }
        }

        // queues sensor effects when a movement changes the distance between otherUnit and thisUnit
        private void CheckUnit(Unit otherUnit, int distance, Boolean selfinduced)
        {
            Unit thisUnit = this.Container.Unit;
            // Relation and both sensor states are computed once and reused for every reaction.
            FactionRelation relation = thisUnit.GetFactionRelation(otherUnit);
            bool sensored = otherUnit.InSensorRange(thisUnit.Placement.Position);
            bool sensoring = thisUnit.InSensorRange(otherUnit.Placement.Position);

            foreach (var sensorEvent in _events)
            {
                // ignore too short event strings (not because of performance, but they wouldn't have any effect anyway)
                if (String.IsNullOrEmpty(sensorEvent.effectName) && String.IsNullOrEmpty(sensorEvent.effectOnOpponent))
                {
                    continue;
                }
                // check whether distance or sensor state should trigger the effect
                bool distanceMatches = false;
                // Inclusive range: with min 1 and max 3, a distance of 3 matches and a distance of
                // 4 does not.
                if (sensorEvent.sensorType == SensorType.Radius)
                {
                    if (distance >= sensorEvent.minDistance && distance <= sensorEvent.maxDistance)
                        distanceMatches = true;
                }
                else if (sensorEvent.sensorType == SensorType.Sensoring)
                    distanceMatches = sensoring;
                else if (sensorEvent.sensorType == SensorType.Sensored)
                    distanceMatches = sensored;
                // heavy work
                if (distanceMatches && selfinduced == sensorEvent.selfinduced)
                    if ((sensorEvent.affectedFaction & relation) == relation)
                        if (thisUnit.Tags.AreMatching(sensorEvent.selfIncludeTags, sensorEvent.selfExcludeTags))
                            if (otherUnit.Tags.AreMatching(sensorEvent.includeTags, sensorEvent.excludeTags))
                            {
                                // Both effects are queued even if one name is empty; the reaction
                                // was skipped only when both were empty.
                                thisUnit.QueueUnitEffect(sensorEvent.effectName, otherUnit);
                                otherUnit.QueueUnitEffect(sensorEvent.effectOnOpponent, thisUnit);
                            }
            }
        }

        /// <summary>
        /// Does nothing; sensor reactions come only from UnitEntered events.
        /// </summary>
        public void MoveTo(Hex field, SegmentDirection dir)
        {
        }

        /// <summary>
        /// Returns the moving unit when stepping onto this unit is allowed, otherwise null.
        /// </summary>
        public Unit OtherUnitMovedOnYou(Unit otherUnit)
        {
            if (_mayStepOn)
            {
                return otherUnit;
            }
            return null;
        }

        public void RemoveFromMap()
        {
            this.RemoveListener();
        }

        private void RemoveListener()
        {
            if (this._map != null)
            {
                this._map.Trigger.Global.UnitEntered -= OnUnitEntered;
                this._map = null;
            }
        }

        /// <summary>
        /// Adds no occupation flags for this module.
        /// </summary>
        public void GetOccupationFlags(Unit unit, Hex field, ref Layers.NavLayer.FieldOccupationFlags occupation)
        {
        }

        /// <summary>
        /// The first reaction, in AddEvent order, that has a pruning other than None and passes the
        /// faction and tag checks decides the result; distance and selfinduced are not considered
        /// here.
        /// </summary>
        public MovementModule.PathPruning GetPathPruning(Unit unit)
        {
            Unit thisUnit = Container.Unit;
            FactionRelation relation = thisUnit.GetFactionRelation(unit);
            foreach (var sensorEvent in this._events)
            {
                if (sensorEvent.pruning != MovementModule.PathPruning.None)
                {
                    if ((sensorEvent.affectedFaction & relation) == relation)
                        if (thisUnit.Tags.AreMatching(sensorEvent.selfIncludeTags, sensorEvent.selfExcludeTags))
                            if (unit.Tags.AreMatching(sensorEvent.includeTags, sensorEvent.excludeTags))
                                return sensorEvent.pruning;
                }
            }
            return MovementModule.PathPruning.None;
        }
    }
}
