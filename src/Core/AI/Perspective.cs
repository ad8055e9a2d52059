/*
 * Feed listeners that keep AI squads in step with game events. Unit losses and gains update squad
 * membership and targets. Dispatched unit-interaction orders can wake sleeping squads or point a
 * squad at an attacker it does not list as an enemy. The gain and order handlers look up the
 * affected team's player agent through the AiManager and do nothing when that team has none.
 */
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Units;
using System.Collections.Generic;
using System.Linq;
using System;

namespace GalsaNia.BW.Game.Core.AI
{
    public class UnitLostSquadHandler : GameEventFeed.UnitLostFeedListener
    {
        private Squad _squad;
        private PlayerAgent _squadOwner;

        public UnitLostSquadHandler(PlayerAgent squadOwner, Squad squad)
        {
            _squad = squad;
            _squadOwner = squadOwner;
        }

        /// <summary>
        /// Removes the unit's agent if it belongs to this squad, and recomputes targets when the
        /// lost unit was one of them; each handler is bound to a single squad.
        /// </summary>
        public override void UnitLost(Unit unit)
        {
            var ua = _squad.Members.FirstOrDefault(u => u.Unit == unit);
            if (ua != null)
                _squad.Remove(ua);
            
            if(_squad.Targets.Targets.Contains(unit))
                _squad.UpdateTargets();
        }
    }

    public class UnitReceivedHandler : GameEventFeed.UnitReceivedFeedListener
    {
        AiManager _aiManager;
        public UnitReceivedHandler(AiManager aiManager)
        {
            _aiManager = aiManager;
        }

        /// <summary>
        /// Skips units whose new team has no agent or that already have a unit agent. Otherwise the
        /// unit is enlisted into the squad whose position is closest, and only when a behavior is
        /// known for it; a team without squads gets nothing.
        /// </summary>
        public override void UnitReceived(Unit unit)
        {            
            var pa = _aiManager.GetPlayerAgent(unit.Team);
            if (pa == null) return;
            if (pa.GetUnitAgent(unit) != null) return;
            
            var squad = pa.Squads.OfType<Squad>().OrderBy(sq => sq.SquadPosition.Distance(unit.Placement.Position)).FirstOrDefault();
            if(squad == null) return;
            if(BehaviorFactory.HasKnownBehavior(unit))
                _aiManager.EnlistUnit(pa, squad, unit);
        }
    }

    public class WakeOnAttackHandler : GameEventFeed.OrderDispatchedFeedListener
    {
        private AiManager _aiManager;
        public WakeOnAttackHandler(AiManager aiManager)
        {
            _aiManager = aiManager;
        }

        public override void OrderDispatched(Orders.Order order, bool success)
        {
            // Reacts whether or not the order succeeded; only interaction orders that have a
            // target unit count.
            if (order is Orders.UnitInteractOrder)
            {
                var target = ((Orders.UnitInteractOrder)order).TargetUnit;
                if (target == null) return;
                var pa = _aiManager.GetPlayerAgent(target.Team);
                if (pa == null) return;
                foreach (var squad in pa.Squads)
                {
                    // Only handle squads with wake on attack behavior
                    if (squad.State == Squad.SquadState.WakeOnAttack)
                    {
                        // wake only if squad was attacked (target is squad member)
                        if (squad.Members.FirstOrDefault(ua => ua.Unit == target) != null)
                            squad.State = Squad.SquadState.Active;
                    }
                }
            }
        }
    }

    public class OutOfSightAttack : GameEventFeed.OrderDispatchedFeedListener
    {
        private AiManager _aiManager;
        public OutOfSightAttack(AiManager aiManager)
        {
            _aiManager = aiManager;
        }

        public override void OrderDispatched(Orders.Order order, bool success)
        {
            if (order is Orders.UnitInteractOrder)
            {
                var target = ((Orders.UnitInteractOrder)order).TargetUnit;
                if (target == null) return;
                var unit = order.Executer;
                if (unit == null) return;
                var pa = _aiManager.GetPlayerAgent(target.Team);
                if (pa == null) return;
                // An executer already among the owner's known enemies is ignored; any other
                // attacker's position becomes a point of interest for the first squad that
                // contains the target.
                if (pa.Perspective.Enemies.Contains(unit)) return;
                var squad = pa.Squads.FirstOrDefault(sq => sq.Members.Where(sm => sm.Unit == target).Any());
                if (squad == null) return;
                squad.Targets.AddPointOfInterest(unit.Placement.Position);
            }
        }
    }
}
