using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.AI;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Utils;


namespace GalsaNia.BW.Game.Core.AI {
    /// <summary>
    /// A squad with a force concentration locomotive at its front.
    /// Will therefore base its behaviour on the singular unit's 
    /// operational area. 
    /// </summary>
    public class TrainSquad : Squad {
        private string _type;
        private TrainPerspective _trainPerspective = null;
        
        public TrainSquad(PlayerPerspective persp):base(persp){
            _trainPerspective = new TrainPerspective(Perspective.Game, this);
        }

        public TrainPerspective TrainPerspective {
            get { return _trainPerspective; }
        }

        public override String Type {
            get { return "Train Squad"; }
        }

        public override void BeginAct() { }

        public override bool Act() {

            //if not active, return true immediately
            if(State != SquadState.Active) { 
                // Inactive squads report done so the caller moves on without queuing anything this
                // turn.
                return true; 
            }

            Logger.Log("TrainSquad " + Name + " is acting... Member Count: " + Members.Count(), LogLevel.Log);

            UpdateOperationArea();

            UpdateTargets();

            //UpgradeOrder has priority 
            UpgradeOrder uO = UpgradeUnits();
            
            // Returning false after queuing signals the caller the squad has not finished and
            // should be asked again.
            if(uO != null) {
                QueueOrder(uO);
                //when upgrading, will not execute other orders
                return false;
            }

            //Clear unit perspectives before querying over group
            _trainPerspective.ClearCache();

            // All members prepare before any plans, so planning sees every member's prepared
            // state.
            foreach(var g in Members) g.Prepare();

            foreach(var g in Members) g.Plan();
           
            //draftOrder belongs to unit which got top priority
            UnitAgent topPrio = PriorityOrderedMembers.FirstOrDefault();

            // Only the top priority member acts per call; other members get their turn on later
            // calls until one returns no order.
            var draftOrder = topPrio != null ? topPrio.Act() : null;

            // A null draft order means no member had anything left to do, so the squad reports
            // done.
            if (draftOrder != null) {
                QueueOrder(draftOrder);
                return false;
            }

            //if successful or all members have acted
            return true;
        }

        private void UpdateOperationArea() {

            //pick default position 
            Hex primTar = OperationAreaRefPoint;

            //reconstruct targets for tactic
            if(Mission == SquadMission.SearchAndDestroy) {
                // Targets are rebuilt from scratch each call, so a Search and Destroy squad
                // retargets around its current position every turn.
                Targets.ClearTargets();
                Targets.FindAttackableTargets(SquadPosition, CombatRadius);
                primTar = Targets.GetTargetGroupPosition(primTar);
            }

            //reconstruct route for move order
            IEnumerable<FieldValue> route = null;
            
            // Without a movement module or a target point the route stays null, which is still
            // passed on to the area rebuild.
            if (TrainPerspective.MoveModule != null && primTar != null){
                route = TrainPerspective.ComputeRoute(primTar);
            }

            //check for possible change in
            //operation area and save new results
            RebuildOperationArea(primTar, route);      
        }

        public override void Invalidate() {
            Logger.Log("TrainSquad Invalidated...", LogLevel.Log);

            // Clearing the area forces the next UpdateOperationArea to rebuild it from scratch.
            OperationArea.Clear();
        }


    }//class
}
