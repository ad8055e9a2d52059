/*
 * Builds per-unit AI behavior trees for game units. HasKnownBehavior screens a unit first: it
 * refuses off-map units, units tagged building or facility, and units lacking a MovementModule or
 * ActionModule, and it accepts three named turret types early. CreateBehavior builds five Weights
 * sets and passes each through ApplyPropsToWeights, so the squad's Properties dictionary can
 * override the operation-area and squad-distance tolerances. It then picks a tree shape by the
 * unit's Name and falls back to a default tree. Each tree is a SelectorNode root wrapping
 * activities, requirements and threshold nodes that all share the caller's UnitPerspective and
 * Squad.
 */
namespace GalsaNia.BW.Game.Core.AI {
    using System;
    using System.Collections.Generic;
    using global::GalsaNia.BW.Game.Core.AI.Behavior;
    using global::GalsaNia.BW.Game.Core.AI.Behavior.Activities;
    using global::GalsaNia.BW.Game.Core.AI.Intel;
    using static global::GalsaNia.BW.Game.Core.AI.Intel.FieldScore;
    using global::GalsaNia.BW.Game.Core.Units;
    using global::GalsaNia.BW.Game.Core.Units.Modules;
    
    /// <summary>
    /// Holds only static members and keeps no instance state. Each CreateBehavior call builds fresh
    /// Weights objects, so trees from separate calls never share weight objects.
    /// </summary>
    class BehaviorFactory {
        #region sample behaviors
        /// <summary>
        /// Squad property key read by ApplyPropsToWeights, like the one below. A squad whose
        /// Properties lack a key leaves the matching distance term of every weight set as
        /// constructed.
        /// </summary>
        private static string OPERATION_AREA_TOLERANCE = "op_area_tolerance";
        private static string SQUAD_SCATTER_TOLERANCE = "squad_scatter_tolerance";

        private static string THREAT_MOD = "avoid_threat";
        private static string DAMAGE_DEALT_MOD = "seek_damage_dealt";
        private static string DAMAGE_TAKEN_MOD = "avoid_damage_taken";
        private static string DISTANCE_MOD = "avoid_long_distances";
        #endregion

        /// <summary>
        /// Check order matters here. The on-map test comes first, so even an off-map turret yields
        /// false. The turret names are tested before the tag and module checks, so those three
        /// types pass even if they are tagged building or lack movement or action modules.
        /// </summary>
        public static bool HasKnownBehavior(Unit unit) {
            if(!unit.Placement.IsOnMap)
                return false;

            //Following are stationary units that don't need a behavior tree
            String name = unit.Name;
            // This is an exact, case-sensitive comparison; a name differing only in case falls
            // through to the tag and module checks.
            if(name == "gunturret" || name == "antiaircraftturret" || name == "guardtower")
                return true;

            //Don't parse a behavior tree for any unit with a strange chassis
            if(unit.Tags.Has("building") || unit.Tags.Has("facility"))
                return false;

            //Don't parse trees for units missing critical modules
            if(unit.Modules.FindFirst<MovementModule>() == null || unit.Modules.FindFirst<ActionModule>() == null)
                return false;

            // Any on-map unit that is not tagged building or facility and has both modules passes,
            // whatever its name. CreateBehavior's final else branch builds a tree for names it
            // does not list.
            return true;
        }
        /// <summary>
        /// Returns a new tree for one unit. All five weight sets are built and adjusted on every
        /// call, before the name test, even though each branch uses only some of them. For example,
        /// only the hacker branch uses aggressive. squad is dereferenced at once to read its
        /// Properties.
        /// </summary>
        public static IBehaviorTreeNode CreateBehavior(UnitPerspective unitPerspective, Squad squad) {
            //First see if the squad is looking for a particular property modification
            IDictionary<string, float> squadProperties = squad.Properties;
            // This name alone drives the branch choice below, through exact equality tests and one
            // prefix test.
            string name = unitPerspective.Unit.Name;

            //Standard 'Attack' node, modified by squad properties
            Weights avoidlethal = new Weights {
                threat = -2f,
                squadDistance = -0.125f,
                damageDealt = 0.5f,
                damageTaken = -0.5f,
            };
            // Each set is adjusted right after its initializer. Because every set receives the
            // same squadProperties, all five end up with the same tolerance overrides.
            ApplyPropsToWeights(avoidlethal, squadProperties);
            
            // Safety penalizes threat hardest of all the sets: -3, against -2 in avoidlethal, -1
            // in retreatDirection and supportAttack, and 0 in aggressive. It is also the only set
            // with a moveDistance term. It backs the RetreatToSafety fallbacks, the SupportAttack
            // moves and ConquerActivity.
            Weights safety = new Weights {
                threat = -3f,
                operationAreaDistance = -0.4f,
                squadDistance = -0.25f,
                moveDistance = -0.05f,
                tacticalValue = 1f,
            };
            ApplyPropsToWeights(safety, squadProperties);

            // retreatDirection weights operation-area distance at -2, five times safety's -0.4.
            // Wherever a branch uses this set, it sits under a PatrolPath mission requirement.
            Weights retreatDirection = new Weights {
                threat = -1f,
                operationAreaDistance = -2f,
                squadDistance = -0.5f,
                tacticalValue = 1f,
            };
            ApplyPropsToWeights(retreatDirection, squadProperties);

            // supportAttack halves avoidlethal's threat penalty (-1 against -2) and its
            // damage-taken penalty (-0.25 against -0.5), and it adds a tacticalValue term. Only
            // the light and heavy tank branch uses it.
            Weights supportAttack = new Weights {
                threat = -1f,
                squadDistance = -0.25f,
                damageDealt = 0.5f,
                damageTaken = -0.25f,
                tacticalValue = 1f,
            };
            ApplyPropsToWeights(supportAttack, squadProperties);

            //Note that project base legacy version of behaviors
            Weights aggressive = new Weights {
                threat = 0f,
                squadDistance = -0.125f,
                damageDealt = 0f,
                damageTaken = 0f,
                KillBonus = 1f,
            };
            // aggressive zeroes threat, damage dealt and damage taken and adds KillBonus, so among
            // its given factors only KillBonus and squad distance are non-zero. It is used only by
            // the hacker branch.
            ApplyPropsToWeights(aggressive, squadProperties);

            // Branch order matters: train_engine must be tested before the train_ prefix test, or
            // engines would get the plain coupling-and-attack tree. In the artillery tree further
            // down, the undeployed branch's SelfInteractActivity is guarded by a squad-position
            // distance of at most 3, and the deployed branch's by at least 5. A unit 4 away meets
            // neither guard, so neither self-interact is reached there.
            if(name == "train_engine") {
                // The engine tree lists coupling first at Takeover priority, then the
                // mission-gated moves. AvoidCombat uses the safety weights and PatrolPath uses
                // retreatDirection. Last comes an ungated move with avoidlethal at MoveToAttack
                // priority.
                return new SelectorNode(SelectorNode.SelectionMethod.InSequence,
                    //Check: Engine mode is orphaned
                    new TrainCoupleActivity(unitPerspective, UnitActivity.Priorities.Takeover),
                    new SquadMissionRequirement(squad, Squad.SquadMission.AvoidCombat,
                        new TrainMoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, safety)
                    ),
                    new SquadMissionRequirement(squad, Squad.SquadMission.PatrolPath,
                        new TrainMoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, retreatDirection)
                    ),
                    new TrainMoveActivity(unitPerspective, UnitActivity.Priorities.MoveToAttack, avoidlethal)
                );
            }
            else if(name.StartsWith("train_")) {   //Everything else in the train_ group will attack in place as a basic
                // Other train_ names get only coupling and an AttackActivity. Unlike the engine,
                // they have no movement child at all.
                return new SelectorNode(SelectorNode.SelectionMethod.InSequence,
                    new TrainCoupleActivity(unitPerspective, UnitActivity.Priorities.Takeover),
                    new AttackActivity(unitPerspective, avoidlethal)
                );
            }

            else if(name == "buggy") {
                // The buggy tree puts a standalone attack first, gated by a 0.5 rating threshold,
                // higher than the 0.05 and 0.1 thresholds used elsewhere. Its parallel selector
                // pairs an attack with a heal-boon search when Health is under 0.33; a Health of
                // 0.3 qualifies, but exactly 0.33 does not. The last child, a safety move, has no
                // threshold.
                return new SelectorNode(SelectorNode.SelectionMethod.InSequence,
                    //#Loop normal attack mode
                    //  Check for nearby enemies we're more powerful than; a buggy can afford to act aggressively toward them
                    new RatingThreshold(0.5f,
                        new AttackActivity(unitPerspective, avoidlethal)
                    ),
                    
                    //  Check if we can move and attack
                    new UnitActionRequirement(unitPerspective, new ActionType[] {ActionType.Attack, ActionType.Move}, 
                        new MoveToAttackActivity(unitPerspective, avoidlethal)
                    ),
                
                    //  Check for 'heal' mode; if the supplier's available, prefer that
                    new SelectorNode(SelectorNode.SelectionMethod.InParallel,
                        new AttackActivity(unitPerspective, avoidlethal),
                        new LambdaConditionNode(unitPerspective,
                            u => u.Health < 0.33f,
                            new CollectBoonActivity(unitPerspective, avoidlethal, typeof(HealBoon))
                        )
                    ),
                    
                    //  Alternatively, run away to the 'friendly' side of the field
                    new SquadMissionRequirement(squad, Squad.SquadMission.PatrolPath, 
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, retreatDirection)
                    ),

                    //  If the whole area isn't safe, seek safety instead
                    //  This fixes some pathing issues
                    new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, safety)
                );
            }
            else if(name == "artillery") {
                //First, make sure we're deployed
                return new SelectorNode(SelectorNode.SelectionMethod.InSequence,
                    new LambdaConditionNode(unitPerspective, u => u.Mode == "undeployed",
                        new SelectorNode(SelectorNode.SelectionMethod.InSequence,
                            new SquadMissionRequirement(squad, Squad.SquadMission.PatrolPath, new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, retreatDirection)),
                            new RatingThreshold(0.05f, new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, safety)),
                            new LambdaConditionNode(unitPerspective, u => u.Squad.SquadPosition.Distance(u.Position) <= 3,
                                new SelfInteractActivity(unitPerspective)
                            )
                        )
                    ),
                    new LambdaConditionNode(unitPerspective, u => u.Mode == "deployed",
                        new SelectorNode(SelectorNode.SelectionMethod.InSequence,
                            new AttackActivity(unitPerspective, avoidlethal),
                            new LambdaConditionNode(unitPerspective, u => u.Squad.SquadPosition.Distance(u.Position) >= 5,
                                new SelfInteractActivity(unitPerspective)
                            )
                        )
                    )
                );
            }
            else if(name == "lighttank" || name == "heavytank") {
                // Tanks use supportAttack for their attack and move-to-attack children but
                // avoidlethal for healing and for MoveToSupportActivity behind a 0.1 threshold.
                // The later MoveToAttackActivity is also built with an explicit RetreatToSafety
                // priority, a constructor form no other branch uses.
                return new SelectorNode(SelectorNode.SelectionMethod.InSequence,
                    new SelectorNode(SelectorNode.SelectionMethod.InParallel,
                        new AttackActivity(unitPerspective, supportAttack),
                        new UnitActionRequirement(unitPerspective, new ActionType[] {ActionType.Attack, ActionType.Move}, 
                            new MoveToAttackActivity(unitPerspective, supportAttack)
                        ),
                        new LambdaConditionNode(unitPerspective,
                            u => u.Health < 0.33f,
                            new CollectBoonActivity(unitPerspective, avoidlethal, typeof(HealBoon))
                        )
                    ),
                    new RatingThreshold(0.1f,
                        new MoveToSupportActivity(unitPerspective, avoidlethal)),
                    new SquadMissionRequirement(squad, Squad.SquadMission.PatrolPath, 
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, retreatDirection)
                    ),
                    new MoveToAttackActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, supportAttack),
                    new RatingThreshold(0.05f,
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, safety)
                    )
                );
            }
            else if(name == "submarine" || name == "sniper") {
                // Submarine and sniper share one tree. After the combat group comes a
                // Joker-and-Move requirement that lets a unit in "normal" mode self-interact; it
                // is listed ahead of both retreat moves.
                return new SelectorNode(SelectorNode.SelectionMethod.InSequence,
                    new SelectorNode(SelectorNode.SelectionMethod.InParallel,
                        new AttackActivity(unitPerspective, avoidlethal),
                        new UnitActionRequirement(unitPerspective, new ActionType[] {ActionType.Attack, ActionType.Move},
                            new MoveToAttackActivity(unitPerspective, avoidlethal)
                        ),
                        new LambdaConditionNode(unitPerspective,
                            u => u.Health < 0.33f,
                            new CollectBoonActivity(unitPerspective, avoidlethal, typeof(HealBoon))
                        )
                    ),
                    new UnitActionRequirement(unitPerspective, new ActionType[]{ActionType.Joker, ActionType.Move },
                        new LambdaConditionNode(unitPerspective, u => u.Mode == "normal",
                            new SelfInteractActivity(unitPerspective)
                        )
                    ),
                    new SquadMissionRequirement(squad, Squad.SquadMission.PatrolPath, 
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, retreatDirection)
                    ),
                    new RatingThreshold(0.05f,
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, safety)
                    )
                );
            }
            else if(name == "assaultinfantry" || name == "gunnerinfantry" || name == "infantrybot") {
                // Infantry differ from the default tree in three ways. They add ConquerActivity
                // with safety weights ahead of MoveToSupportActivity, and they list the
                // RetreatToSafety threshold ahead of the SupportAttack move. They also end with a
                // self-interact when Mode is "normal".
                return new SelectorNode(SelectorNode.SelectionMethod.InSequence,
                    new SelectorNode(SelectorNode.SelectionMethod.InParallel,
                        new AttackActivity(unitPerspective, avoidlethal),
                        new UnitActionRequirement(unitPerspective, new ActionType[] {ActionType.Attack, ActionType.Move},
                            new MoveToAttackActivity(unitPerspective, avoidlethal)
                        ),
                        new LambdaConditionNode(unitPerspective,
                            u => u.Health < 0.33f,
                            new CollectBoonActivity(unitPerspective, avoidlethal, typeof(HealBoon))
                        )
                    ),
                    //We don't actually do any construction but in the future might as well include it
                    new ConquerActivity(unitPerspective, safety),
                    new MoveToSupportActivity(unitPerspective, safety),
                    new SquadMissionRequirement(squad, Squad.SquadMission.PatrolPath, 
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, retreatDirection)
                    ),
                    new RatingThreshold(0.05f,
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, safety)
                    ),
                    new UnitActionRequirement(unitPerspective, new ActionType[] {ActionType.Move, ActionType.Move},
                        new RatingThreshold(0.05f,
                            new MoveActivity(unitPerspective, UnitActivity.Priorities.SupportAttack, safety)
                        )
                    ),
                    new LambdaConditionNode(unitPerspective, u => u.Mode == "normal",
                        new SelfInteractActivity(unitPerspective)
                    )
                );

            }
            else if(name == "technician") {
                // The technician tree matches the infantry tree, except that it has no
                // MoveToSupportActivity child.
                return new SelectorNode(SelectorNode.SelectionMethod.InSequence,
                    new SelectorNode(SelectorNode.SelectionMethod.InParallel,
                        new AttackActivity(unitPerspective, avoidlethal),
                        new UnitActionRequirement(unitPerspective, new ActionType[] {ActionType.Attack, ActionType.Move},
                            new MoveToAttackActivity(unitPerspective, avoidlethal)
                        ),
                        new LambdaConditionNode(unitPerspective,
                            u => u.Health < 0.33f,
                            new CollectBoonActivity(unitPerspective, avoidlethal, typeof(HealBoon))
                        )
                    ),
                    //We don't actually do any construction but in the future might as well include it
                    new ConquerActivity(unitPerspective, safety),
                    new SquadMissionRequirement(squad, Squad.SquadMission.PatrolPath, 
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, retreatDirection)
                    ),
                    new RatingThreshold(0.05f,
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, safety)
                    ),
                    new UnitActionRequirement(unitPerspective, new ActionType[] {ActionType.Move, ActionType.Move},
                        new RatingThreshold(0.05f,
                            new MoveActivity(unitPerspective, UnitActivity.Priorities.SupportAttack, safety)
                        )
                    ),
                    new LambdaConditionNode(unitPerspective, u => u.Mode == "normal",
                        new SelfInteractActivity(unitPerspective)
                    )
                );
            }
            else if(name == "hacker") {
                //Should support enemy constructions somewhat more aggressively
                return new SelectorNode(SelectorNode.SelectionMethod.InSequence,
                    new SelectorNode(SelectorNode.SelectionMethod.InParallel,
                        new AttackActivity(unitPerspective, aggressive),
                        new UnitActionRequirement(unitPerspective, new ActionType[] {ActionType.Attack, ActionType.Move},
                            new MoveToAttackActivity(unitPerspective, aggressive)
                        )
                    ),
                    new SquadMissionRequirement(squad, Squad.SquadMission.PatrolPath, 
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, retreatDirection)
                    ),
                    new RatingThreshold(0.05f,
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, safety)
                    ),
                    new UnitActionRequirement(unitPerspective, new ActionType[] {ActionType.Move, ActionType.Move},
                        new RatingThreshold(0.05f,
                            new MoveActivity(unitPerspective, UnitActivity.Priorities.SupportAttack, safety)
                        )
                    ),
                    new LambdaConditionNode(unitPerspective, u => u.Mode == "normal",
                        new SelfInteractActivity(unitPerspective)
                    )
                );

            }
            else {  //Default behavior; applied to unknown and unregistered behaviors
                // Used for every name not matched above, including units that HasKnownBehavior
                // accepted only through its tag and module checks. Its two 0.05 threshold moves
                // differ only in priority and order: the SupportAttack move is listed before the
                // RetreatToSafety one.
                return new SelectorNode(SelectorNode.SelectionMethod.InSequence,
                    new SelectorNode(SelectorNode.SelectionMethod.InParallel,
                        new AttackActivity(unitPerspective, avoidlethal),
                        new UnitActionRequirement(unitPerspective, new ActionType[] {ActionType.Attack, ActionType.Move},
                            new MoveToAttackActivity(unitPerspective, avoidlethal)
                        ),
                        new LambdaConditionNode(unitPerspective,
                            u => u.Health < 0.33f,
                            new CollectBoonActivity(unitPerspective, avoidlethal, typeof(HealBoon))
                        )
                    ),
                    new MoveToSupportActivity(unitPerspective, safety),
                    new SquadMissionRequirement(squad, Squad.SquadMission.PatrolPath, 
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, retreatDirection)
                    ),
                    new UnitActionRequirement(unitPerspective, new ActionType[] {ActionType.Move, ActionType.Move},
                        new RatingThreshold(0.05f,
                            new MoveActivity(unitPerspective, UnitActivity.Priorities.SupportAttack, safety)
                        )
                    ),
                    new RatingThreshold(0.05f,
                        new MoveActivity(unitPerspective, UnitActivity.Priorities.RetreatToSafety, safety)
                    )
                );
            }
        }
        /// <summary>
        /// Applies the squad tolerance overrides in place to one Weights set. Each key that is
        /// present sets both MinRange and Baseline of the matching distance term to the same value.
        /// For example, squad_scatter_tolerance = 4 gives SquadDistance a MinRange of 4 and a
        /// Baseline of 4. Absent keys leave the set unchanged, and any other keys in the dictionary
        /// are ignored.
        /// </summary>
        private static void ApplyPropsToWeights(Weights weights, IDictionary<string, float> props) {
            // The ContainsKey guard keeps the indexer from throwing KeyNotFoundException when the
            // squad does not define this tolerance.
            if(props.ContainsKey(OPERATION_AREA_TOLERANCE)) {
                float tolerance = props[OPERATION_AREA_TOLERANCE];
                weights.OperationAreaDistance.MinRange = tolerance;
                weights.OperationAreaDistance.Baseline = tolerance;
            }

            // This block is independent of the one above, so a squad may set either tolerance,
            // both or neither.
            if(props.ContainsKey(SQUAD_SCATTER_TOLERANCE)) {
                float tolerance = props[SQUAD_SCATTER_TOLERANCE];
                weights.SquadDistance.MinRange = tolerance;
                weights.SquadDistance.Baseline = tolerance;
            }
        }
    }



}
