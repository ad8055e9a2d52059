/*
 * Runs one AI player's turn by stepping through its squads one at a time. StartTurn sorts the
 * squads by map position, starts the first one and rebuilds the threat intel exposed as
 * ImmediateThreat from visible enemy weapons. Each Act call then polls the current squad. Once the
 * squad's Act returns true, Act sends queued upgrade orders one per call, waits for units and the
 * order dispatcher to go idle, and moves to the next squad. When no squad is left, the next Act
 * ends the turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Chat;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Missions.Serialization;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;
using GalsaNia.BW.Game.Core.Units.Weapons;
using GalsaNia.BW.Game.Core.Utils;
using UnityEngine;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.AI.Intel;

namespace GalsaNia.BW.Game.Core.AI
{
    public class PlayerAgent
    {
        private Squad _currentSquad = null;
        private readonly GameEventFeed _feed;
        private readonly PlayerPerspective _perspective;
        private readonly ImmediateThreatIntel _threatIntel;

        public IEnumerable<Squad> Squads
        {
            get { return _squads; }
        }

        private List<Squad> _squads = new List<Squad>();
        private Queue<Order> _orderQueue = new Queue<Order>();

        public PlayerAgent(PlayerPerspective perspective, GameEventFeed feed)
        {
            _feed = feed;
            _perspective = perspective;
            _threatIntel = new ImmediateThreatIntel();
        }

        /// <summary>
        /// Until the current squad's Act returns true, each call only asks it again. With no
        /// current squad the turn ends, and the first squad (null for an empty list) becomes
        /// current without BeginAct.
        /// </summary>
        public void Act()
        {
            if (_currentSquad == null)
            {
                _currentSquad = _squads.FirstOrDefault();
                _perspective.DoEndTurn();
            }
            else if (_currentSquad.Act())
            {
                if (_orderQueue.Count > 0)
                {
                    _perspective.QueueOrder(_orderQueue.Dequeue());
                    return;
                }

                // The next squad starts only when no unit is busy and no order is pending, so
                // every earlier order has run first.
                if (_perspective.AnyUnitsBusy || !_perspective.Game.OrderDispatcher.IsEmpty)
                    return;

                NextSquad();
            }
        }

        public void QueueOrder(UpgradeOrder order)
        {
            _orderQueue.Enqueue(order);
        }

        public void NextSquad()
        {
            if (_currentSquad == null) _currentSquad = _squads.FirstOrDefault();
            else
            {
                // If the current squad was removed from the list, IndexOf gives -1 and the walk
                // restarts at index 0. After the last squad, for example index 2 of 3, index 3 is
                // out of range and yields null.
                var index = _squads.IndexOf(_currentSquad) + 1;
                _currentSquad = index<_squads.Count ? _squads[index] : null;
            }

            if (_currentSquad != null)
            {
                _currentSquad.BeginAct();
            }
        }

        /// <summary>
        /// Orders squads by Y, then X: a squad at (5,2) comes before one at (1,3) because 2 is less
        /// than 3.
        /// </summary>
        private int CompareSquad(Squad sq1, Squad sq2)
        {
            var pos1 = sq1.SquadPosition;
            var pos2 = sq2.SquadPosition;

            var compareY = pos1.Y.CompareTo(pos2.Y);
            if(compareY != 0)
                return compareY;

            return pos1.X.CompareTo(pos2.X);
        }

        /// <summary>
        /// Clearing _currentSquad first makes NextSquad start at the first squad after sorting and
        /// call BeginAct on it.
        /// </summary>
        public void StartTurn()
        {
            _squads.Sort(CompareSquad);
            _currentSquad = null;
            NextSquad();
            UpdateIntel();
        }

        /// <summary>
        /// Distinct applies per squad, so an armor class held by two squads appears twice;
        /// UpdateIntel folds the duplicates with a HashSet.
        /// </summary>
        public IEnumerable<string> RelevantArmorClasses
        {
            get { return _squads.SelectMany(squad => squad.Members.Select(unitAgent => unitAgent.Unit.ArmorClass).Distinct()); }
        }

        /// <summary>
        /// For each visible enemy weapon and each armor class in the own squads, adds the weapon's
        /// maximum damage against that class to every position of the weapon's range placed around
        /// the enemy. A weapon that can deal no damage to a class is skipped for it.
        /// </summary>
        private void UpdateIntel()
        {
            var relevantAcs = new HashSet<string>(RelevantArmorClasses);

            _threatIntel.Clear();

            foreach (var visibleEnemy in _perspective.Enemies)
            {
                var interactModule = visibleEnemy.Modules.FindFirst<InteractModule>();
                foreach (var weapon in interactModule.Tools.GetActiveToolOfType<Weapon>(Tool.InteractionType.ANY))
                {
                    foreach (var armorClass in relevantAcs)
                    {
                        var damageRange = weapon.GetDamageRangeAgainstAC(armorClass, visibleEnemy);

                        if (damageRange.Max <= 0)
                            continue;

                        _threatIntel.IncreaseThreat(armorClass, weapon.GetRange(visibleEnemy).RelativeTo(visibleEnemy.Placement.Position), damageRange.Max);
                    }
                }
            }
        }

        public void DisbandAllSquads()
        {
            foreach (var squad in _squads)
                squad.Disband();
        }

        public Squad GetSquad(string name)
        {
            return _squads.FirstOrDefault(squad => squad.Name == name);
        }

        public ImmediateThreatIntel ImmediateThreat
        {
            get { return _threatIntel; }
        }

        public void AddSquad(Squad squad)
        {
            _squads.Add(squad);
        }

        public void Remove(Squad squad)
        {
            squad.Disband();
            _squads.Remove(squad);
        }

        public UnitAgent GetUnitAgent(Unit unit)
        {
            UnitAgent result;
            foreach (var sq in _squads)
            {
                result = sq.Members.FirstOrDefault(ua => ua.Unit == unit);
                if (result != null)
                    return result;
            }

            return null;
        }

        public void ChangeSquad(UnitAgent unitAgent, string squadName)
        {
            var currentSquad = _squads.FirstOrDefault(sq => sq.Members.Contains(unitAgent));
            var newSquad = _squads.FirstOrDefault(sq => sq.Name == squadName);
            // This is also true when the unit has no squad and no squad has that name, so then
            // nothing is created or added.
            if (currentSquad == newSquad) return;

            //if we have a squad, remove the unit from the squad
            if (currentSquad != null)
                currentSquad.Remove(unitAgent);


            if (newSquad == null)   //if we don't have a squad, create one
                newSquad = CreateSquad(squadName);


            //add the unit to a squad
            newSquad.Add(unitAgent);
        }

        /// <summary>
        /// Squads made here also get a UnitLostSquadHandler on the event feed; squads passed
        /// straight to AddSquad do not.
        /// </summary>
        public GroupSquad CreateSquad(string squadName)
        {
            var sq = new GroupSquad(Perspective) {Name = squadName};
            AddSquad(sq);
            _feed.Add(new UnitLostSquadHandler(this, sq));
            return sq;
        }

        public TrainSquad CreateTrain(string name)
        {
            var sq = new TrainSquad(Perspective) {Name = name};
            AddSquad(sq);
            _feed.Add(new UnitLostSquadHandler(this, sq));
            return sq;
        }

        public PlayerPerspective Perspective
        {
            get { return _perspective; }
        }
    }
}
