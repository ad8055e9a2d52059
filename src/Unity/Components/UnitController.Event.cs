/*
 * Turns events raised by the game-model unit and its modules into queued visual work on this
 * controller: animation jobs, code jobs, scrolling battle messages, smoke levels, tint and
 * transparency. setUnit removes its handlers from the previous unit and attaches them to the new
 * one. Most handlers do not act directly. They enqueue work through AddJob or AddCodeJob, which
 * ControllerUpdate plays in order, and many end with QueueOrderVisualized so the model hears when
 * the visual part of an order has played. When fast-forward is on or the unit is not visible,
 * handlers skip animations and move straight to end states.
 */
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Resources;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Unity.Units;

using System.Globalization;
using System.Linq;

using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    public partial class UnitController : MonoBehaviour
    {
        /// <summary>
        /// Stores one of the flags UpdateHud reads and re-evaluates the HUD at once. No job is
        /// queued, so the change shows even while animations are still pending.
        /// </summary>
        internal void SetSelected(bool selected)
        {
            _selected = selected;
            UpdateHud();
        }

        /// <summary>
        /// Highlighting alone makes UpdateHud show the HUD, and it allows action buttons while the
        /// unit is on turn.
        /// </summary>
        public void SetHighlighted(bool highlighted)
        {
            this._highlighted = highlighted;
            UpdateHud();
        }

        /// <summary>
        /// Hovering this unit also makes it the hovered unit. Unhovering leaves _hoveredUnit
        /// unchanged, so UpdateHud keeps comparing against the last hovered unit until
        /// SetHoveredUnit replaces it.
        /// </summary>
        public void SetHovered(bool hovered)
        {
            this._hovered = hovered;
            if (hovered) _hoveredUnit = _unit;
            UpdateHud();
        }
        /// <summary>
        /// With _attackResult non-null, _selected, _hovered and _highlighted are the conditions
        /// under which UpdateHud shows the HUD.
        /// </summary>
        bool _selected;
        bool _hovered;
        /// <summary>
        /// The model unit under the cursor. UpdateHud compares it with this unit and with this
        /// unit's team to decide whether action buttons are shown.
        /// </summary>
        Unit _hoveredUnit;
        /// <summary>
        /// True while the unit's body and effects are enabled. Start sets it and UpdateActiveState
        /// toggles it, and ControllerUpdate plays jobs and pops messages only while it is true.
        /// </summary>
        bool _active;
        bool _highlighted;
        /// <summary>
        /// Last preview delivered by OnPreviewAttack. Any non-null value keeps the HUD visible in
        /// UpdateHud.
        /// </summary>
        AttackResult _attackResult;
        /// <summary>
        /// Lets outside code set which unit is hovered, including a different unit or null, and
        /// refreshes this unit's HUD accordingly.
        /// </summary>
        internal void SetHoveredUnit(Unit hoveredUnit)
        {
            _hoveredUnit = hoveredUnit;
            UpdateHud();
        }
        /// <summary>
        /// Upper bound for alpha in SetUnitTransparency. setHideState lowers it to 0.5 for hidden
        /// units so later transparency requests cannot make them fully opaque.
        /// </summary>
        float _maxTransparency;
        /// <summary>
        /// Sets the alpha value of all body parts to the given value.
        /// </summary>
        /// <param name="alpha">the alpha value to set</param>
        public void SetUnitTransparency(float alpha)
        {
            // Clamp example: with a cap of 0.5, a request for 1 yields 0.5 and a request for 0.3
            // stays 0.3.
            alpha = Mathf.Min(_maxTransparency, alpha);
            SetUnitTransparencyRecursive(gameObject.transform, alpha);
        }

        /// <summary>
        /// Walks every descendant depth-first. Only parts named mask or base that have a renderer
        /// get their alpha replaced, with RGB kept, and the cast expects those renderers to be
        /// SpriteRenderers. Recursion continues into each child whether or not it matched.
        /// </summary>
        private void SetUnitTransparencyRecursive(Transform parent, float alpha)
        {
            foreach (Transform t in parent)
            {
                if (t.renderer && (t.name == "mask" || t.name == "base"))
                {
                    SpriteRenderer glowSprite = (SpriteRenderer)t.renderer;
                    if (glowSprite != null)
                    {
                        // Color is a struct returned by a property, so it is copied, changed and
                        // written back; assigning glowSprite.color.a directly would not compile.
                        Color tempColor = glowSprite.color;
                        tempColor.a = alpha;
                        glowSprite.color = tempColor;
                    }
                }
                SetUnitTransparencyRecursive(t, alpha);
            }
        }

        /// <summary>
        /// Sets the color of the unit (temporarily).
        /// </summary>
        /// <param name="color">the color</param>
        public void SetUnitColor(Color color)
        {
            // Only parts named mask are tinted; base parts keep their colour. The tint is not
            // stored anywhere, so it lasts until the next SetUnitColor, which UpdateUnitColor
            // issues after actions and visualised orders.
            SetUnitColorRecursive(gameObject.transform, color);
        }

        /// <summary>
        /// Same depth-first walk as the transparency version, but it matches only mask parts. Each
        /// part keeps its current alpha, so hidden units stay translucent after a recolour.
        /// </summary>
        private void SetUnitColorRecursive(Transform parent, Color color)
        {
            foreach (Transform t in parent)
            {
                // if the particular bodypart has a renderer and is named "mask", the Team's color is applied
                if (t.renderer && t.name == "mask")
                {
                    SpriteRenderer glowSprite = (SpriteRenderer)t.renderer;
                    if (glowSprite != null)
                    {
                        //keep alpha
                        color.a = glowSprite.color.a;
                        // color is a by-value parameter, so overwriting its alpha for one part
                        // does not affect the caller. The next matching part overwrites alpha
                        // again with its own value.
                        glowSprite.color = color;
                    }
                }
                // Recursion covers nested body parts, so a mask below several levels of transforms
                // is tinted too.
                SetUnitColorRecursive(t, color);
            }
        }

        /// <summary>
        /// Switches which model unit this controller mirrors. The first block removes handlers from
        /// the old unit so its events stop reaching this controller. The second looks up the new
        /// unit's modules and subscribes. Modules are optional, so each lookup is null-checked.
        /// Passing null only detaches, which the destroy job relies on.
        /// </summary>
        private void setUnit(Unit unit)
        {
            if (_unit != null)
            {
                // _visualisation still refers to the module subscribed at the last attach, so
                // handlers are removed from that same instance.
                if (_visualisation != null)
                {
                    _visualisation.VisualizeSpecialAnimation -= OnSpecialAnimation;
                    _visualisation.VisualizeHideStatus -= OnVisualizeHideStatus;
                    _visualisation.ActionFailed -= OnActionFailed;
                    _visualisation.MoveFailed -= OnMoveFailed;
                }
                ResourceCollection resources = _unit.Resources;
                if (resources != null) resources.ResourceChanged -= OnResourceChanged;

                InteractModule interactModule = _unit.Modules.FindFirst<InteractModule>();
                if (interactModule != null)
                {
                    interactModule.InteractWithUnit -= OnInteractWithUnit;
                }

                HealthModule healthModule = _unit.Modules.FindFirst<HealthModule>();
                if (healthModule != null)
                {
                    healthModule.PreviewAttack -= OnPreviewAttack;
                    healthModule.HealTaken -= OnHealTaken;
                }

                ActionModule actionModule = _unit.Modules.FindFirst<ActionModule>();
                if (actionModule != null)
                {
                    actionModule.ActionUsed -= OnActionUsed;
                    actionModule.ActionRefreshed -= OnActionRefreshed;
                    actionModule.SleepToggled -= OnSleepToggled;
                }

                MovementModule movementModule = _unit.Modules.FindFirst<MovementModule>();
                if (movementModule != null) movementModule.MoveUnit -= OnMoveUnit;

                ExperienceModule experienceModule = _unit.Modules.FindFirst<ExperienceModule>();
                if (experienceModule != null) experienceModule.LevelUp -= OnLevelUp;

                MineLayerModule mineLayerModule = _unit.Modules.FindFirst<MineLayerModule>();
                if (mineLayerModule != null) mineLayerModule.ExecutedLayMineOrder -= OnExecutedLayMineOrder;

                ConquerableModule conquerableModule = _unit.Modules.FindFirst<ConquerableModule>();
                if (conquerableModule != null) conquerableModule.ChangedTeam -= OnChangedTeam;

                // Unit-level and placement events are detached without null checks, so
                // _unit.Placement is expected to be present.
                _unit.UnHighlightAllActions -= OnUnhighlightAllActions;
                _unit.ActionPossible -= OnActionPossible;
                _unit.NoActionPossible -= OnNoActionPossible;
                _unit.AuraAdded -= OnAuraAdded;
                _unit.AuraRemoved -= OnAuraRemoved;
                _unit.Placement.PlacedOnMap -= OnUnitPlaced;
                _unit.Placement.RemovedFromMap -= OnUnitRemovedFromMap;
                
                // The coupled-units event is detached from the hitch found now, while Coupled and
                // Decoupled are detached from the _hitch stored at the last attach.
                HitchModule hitchModule = _unit.Modules.OfType<HitchModule>().FirstOrDefault();
                if (hitchModule != null)
                {
                    hitchModule.CoupledUnitsChanged -= OnHitchCoupledUnitsChanged;
                    _hitch.Coupled -= OnHitchCoupled;
                    _hitch.Decoupled -= OnHitchDecoupled;
                }
                if (_conquerable != null)
                    _conquerable.ConquerableChanged -= OnConquerableConquerPointsChanged;
            }


            // Assigned before UpdateHud so the HUD is judged against the new unit. UpdateHud hides
            // the HUD when the new unit is null.
            _unit = unit;
            UpdateHud();
            // Pending battle messages belonged to the previous unit and are dropped. Queued
            // animation jobs are kept.
            _battleMessages.Clear();

            if (_unit != null)
            {
                // Stored as a field so the next setUnit can detach from the same instance.
                _visualisation = _unit.Modules.FindFirst<VisualisationModule>();
                if (_visualisation != null)
                {
                    _visualisation.VisualizeSpecialAnimation += OnSpecialAnimation;
                    _visualisation.VisualizeHideStatus += OnVisualizeHideStatus;
                    _visualisation.ActionFailed += OnActionFailed;
                    _visualisation.MoveFailed += OnMoveFailed;
                }
                ResourceCollection resources = _unit.Resources;
                if (resources != null) resources.ResourceChanged += OnResourceChanged;

                InteractModule interactModule = _unit.Modules.FindFirst<InteractModule>();
                if (interactModule != null)
                {
                    interactModule.InteractWithUnit += OnInteractWithUnit;
                }

                ActionModule actionModule = _unit.Modules.FindFirst<ActionModule>();
                if (actionModule != null)
                {
                    actionModule.ActionUsed += OnActionUsed;
                    actionModule.ActionRefreshed += OnActionRefreshed;
                    actionModule.SleepToggled += OnSleepToggled;
                }

                HealthModule healthModule = _unit.Modules.FindFirst<HealthModule>();
                if (healthModule != null)
                {
                    healthModule.PreviewAttack += OnPreviewAttack;
                    healthModule.HealTaken += OnHealTaken;
                }

                MovementModule movementModule = _unit.Modules.FindFirst<MovementModule>();
                if (movementModule != null) movementModule.MoveUnit += OnMoveUnit;

                // The pattern match checks for a ModeModule and casts in one step; the module is
                // then asked to visualise its current mode.
                if(_unit.Modules.FindFirst<ModeModule>() is ModeModule module)
                    module.VisualizeCurrentMode(true);

                ExperienceModule experienceModule = _unit.Modules.FindFirst<ExperienceModule>();
                if (experienceModule != null) experienceModule.LevelUp += OnLevelUp;

                MineLayerModule mineLayerModule = _unit.Modules.FindFirst<MineLayerModule>();
                if (mineLayerModule != null) mineLayerModule.ExecutedLayMineOrder += OnExecutedLayMineOrder;

                ConquerableModule conquerableModule = _unit.Modules.FindFirst<ConquerableModule>();
                if (conquerableModule != null) conquerableModule.ChangedTeam += OnChangedTeam;

                _unit.UnHighlightAllActions += OnUnhighlightAllActions;
                _unit.ActionPossible += OnActionPossible;
                _unit.NoActionPossible += OnNoActionPossible;
                _unit.AuraAdded += OnAuraAdded;
                _unit.AuraRemoved += OnAuraRemoved;
                _unit.Placement.PlacedOnMap += OnUnitPlaced;
                _unit.Placement.RemovedFromMap += OnUnitRemovedFromMap;
                
                // _hitch and _conquerable are cached so the next setUnit can detach from them.
                _hitch = _unit.Modules.OfType<HitchModule>().FirstOrDefault();
                if (_hitch != null)
                {
                    _hitch.CoupledUnitsChanged += OnHitchCoupledUnitsChanged;
                    _hitch.Coupled += OnHitchCoupled;
                    _hitch.Decoupled += OnHitchDecoupled;
                }

                _conquerable = _unit.Modules.FindFirst<ConquerableModule>();
                if (_conquerable != null)
                    _conquerable.ConquerableChanged += OnConquerableConquerPointsChanged;

				// Applies the model's hidden flag directly, without a message or job, so a hidden
				// unit starts at half alpha as soon as it is attached.
				setHideState(unit.IsHidden);
            }
        }
        HitchModule _hitch;
        ConquerableModule _conquerable;
        /// <summary>
        /// Conquer-point changes only refresh the smoke, queued behind current jobs. Without a
        /// HealthModule, the parameterless updateSmoke derives the level from the Contested flag.
        /// </summary>
        private void OnConquerableConquerPointsChanged(object sender, System.EventArgs e)
        {
            AddCodeJob(updateSmoke);
        }

        /// <summary>
        /// Decoupling only adds a message. The pose change comes from OnHitchCoupledUnitsChanged.
        /// </summary>
        private void OnHitchDecoupled(object sender, System.EventArgs eventArgs)
        {
            AddScrollingMessage(Translate("battlemessage_decoupled"));
        }

        private void OnHitchCoupled(object sender, System.EventArgs eventArgs)
        {
            AddScrollingMessage(Translate("battlemessage_coupled"));
        }

        /// <summary>
        /// Re-seats the unit when its coupled neighbours change. GetDesiredPositionRotation
        /// computes the pose between the couplings, and a move-turn job glides there with a
        /// duration argument of 0.5 / VisualUnit.Speed, for example 0.25 at speed 2.
        /// </summary>
        private void OnHitchCoupledUnitsChanged(object sender, System.EventArgs e)
        {
            Quaternion rot;
            Vector3 pos = GetDesiredPositionRotation(out rot);
            AddJob(new SimpleMoveTurnAnimationJob(transform, 0.5f / VisualUnit.Speed) { TargetPosition = pos, TargetRotation = rot });
        }

        /// <summary>
        /// Runs immediately rather than queued. updateSmoke(float) sets level 0 whenever the unit
        /// is no longer on the map, clearing any smoke.
        /// </summary>
        private void OnUnitRemovedFromMap(object sender, UnitEventArgs e)
        {
            HealthModule health = _unit.Modules.OfType<HealthModule>().FirstOrDefault();
            if (health != null)
                updateSmoke(health.Health);
        }

        /// <summary>
        /// Only the aura named stunned has a visual. The effect is queued so it appears after
        /// earlier animations, and nothing happens when no DamageSmoke was found in Start.
        /// </summary>
        private void OnAuraAdded(object sender, AuraEventArgs e)
        {
            if (e.Aura.Name == "stunned" && DmgSmokeScript != null)
            {
                AddCodeJob(() => { DmgSmokeScript.ShowStunEffect(); });
            }
        }

        private void OnAuraRemoved(object sender, AuraEventArgs e)
        {
            if (e.Aura.Name == "stunned" && DmgSmokeScript != null)
            {
                AddCodeJob(() => { DmgSmokeScript.HideStunEffect(); });
            }
        }


        /// <summary>
        /// Records the model's report that the unit can still act.
        /// </summary>
        private void OnActionPossible(object sender, System.EventArgs e)
        {
            _isAnActionPossible = true;
        }

        private void OnNoActionPossible(object sender, System.EventArgs e)
        {
            _isAnActionPossible = false;
        }

        /// <summary>
        /// Goes straight to the HUD without queuing, so highlights clear at once even while
        /// animations are pending.
        /// </summary>
        private void OnUnhighlightAllActions(object sender, System.EventArgs e)
        {
            if (HUD != null)
            {
                HUD.IngameUI.UnhiglightAllActions();
            }
        }

        /// <summary>
        /// A team change reuses the special-animation path with the conquered animation and the
        /// instant-play flag set, so it is handled like any other special animation.
        /// </summary>
        private void OnChangedTeam(object sender, UnitEventArgs e)
        {
            var args = new SpecialAnimationEventArgs("conquered", _unit, true);
            OnSpecialAnimation(this, args);
        }

        /// <summary>
        /// Placement teleports the unit through a queued UpdatePosition, while smoke is refreshed
        /// at once from the current health.
        /// </summary>
        private void OnUnitPlaced(object sender, UnitEventArgs e)
        {
            QueueUpdatePosition();
            HealthModule health = _unit.Modules.FindFirst<HealthModule>();
            if (health != null)
                updateSmoke(health.Health);
        }

        /// <summary>
        /// Mine laying is shown like an attack. The unit snaps to its own field, turns toward the
        /// field of the event's unit, and plays the attack special animation. The null sender is
        /// ignored by OnSpecialAnimation.
        /// </summary>
        private void OnExecutedLayMineOrder(object sender, UnitEventArgs e)
        {
            Unit target = e.Unit;
            Vector3 targetScenePosition = Manager.Terrain.GetScenePositionOfField(target.Placement.Position);

            AddJob(new PositionJob(transform, GetScenePositionOfField(_unit.Placement.Position)));
            // The last argument is the negation of VisualUnit.VisuallyTurn, the same convention
            // used by the other turn jobs here.
            AddJob(new SimpleTurnAnimationJob(transform, targetScenePosition, true, !VisualUnit.VisuallyTurn));
            OnSpecialAnimation(null, new SpecialAnimationEventArgs("attack", _unit, true));
        }

        /// <summary>
        /// All visible changes go into one queued code job so they happen in order with earlier
        /// animations: a message, a teleport to the current field, the new alpha cap via
        /// setHideState, a forced visibility recompute, and a cloak sound.
        /// </summary>
        private void OnVisualizeHideStatus(object sender, VisualizeHideStatusEventArgs e)
        {
            AddCodeJob(delegate()
            {
                if (e.state) AddScrollingMessage(Translate("battlemessage_hidden"));
                else AddScrollingMessage(Translate("battlemessage_not_hidden"));
                UpdatePosition();
                setHideState(e.state);
                Manager.ForceVisibilityUpdate();

                AnimationSoundPlayer sounds = transform.GetComponentInChildren<AnimationSoundPlayer>();
                GameObject unit = GetUnitGameObject();
                if (unit != null)
                {
                    // The sound needs both a tagged unit body child and an AnimationSoundPlayer
                    // below this transform. Its clip key is the unit name followed by 2d@cloak.
                    if (sounds != null)
                    {
                        sounds.PlayAnimationSound(_unit.Name + "2d@cloak", false);
                    }
                }
            });
            // Queued after the job above, so the model is told the order was visualised only once
            // the hide change has played.
            QueueOrderVisualized(e);
        }

        /// <summary>
        /// The HUD refresh and recolour are immediate rather than queued, so a unit that has become
        /// exhausted dims as soon as the event arrives.
        /// </summary>
        private void OnActionUsed(object sender, System.EventArgs args)
        {
            if (HUD != null)
            {
                HUD.IngameUI.Refresh(0);
            }
            UpdateUnitColor();
        }

        private void OnActionRefreshed(object sender, System.EventArgs args)
        {
            UpdateUnitColor();
        }

        private void OnSleepToggled(object sender, System.EventArgs args)
        {
            UpdateUnitColor();
        }

        /// <summary>
        /// Stores the preview so UpdateHud keeps the HUD visible, then forwards it to the HUD.
        /// Without a HUD the result is still stored.
        /// </summary>
        private void OnPreviewAttack(object sender, PreviewAttackResultOrder e)
        {
            _attackResult = e.AttackResult;
            if (HUD != null)
            {
                HUD.PreviewAttackResult(_attackResult);
                UpdateHud();
            }
        }

        private void OnHealTaken(object sender, HealTakenEventArgs e)
        {
            // Health is read now, when the event fires, and captured by the delegate. The smoke
            // therefore uses the value right after the heal, even if health changes before the job
            // runs.
            float health = _unit.Modules.FindFirst<HealthModule>().Health;
            AddCodeJob(delegate()
                {
                    // The gain is printed in green with default formatting and no leading plus
                    // sign.
                    AddScrollingMessage(e.HPGain.ToString(), Color.green);
                    updateSmoke(health);
                });
        }

        private void OnLevelUp(object sender, System.EventArgs e)
        {
            // Queued so the level-up message appears after the animations that led to it.
            AddCodeJob(() =>
                {
                    AddScrollingMessage(Translate("battlemessage_level_up"));
                });
        }

        /// <summary>
        /// The check runs inside the queued job, so it uses the visibility layer current when the
        /// job plays, not when the event fired. Only the team that owns that layer sees resource
        /// messages, and zero deltas produce none.
        /// </summary>
        private void OnResourceChanged(object sender, ResourceEventArgs e)
        {
            AddCodeJob(delegate
            {
                Core.Layers.VisibilityLayer visLayer = GameApplication.Instance.Game.Map.Visibility.CurrentLayer;
                if (visLayer != null
                    && _unit.Team == visLayer.Team
                    && e.DeltaValue != 0)
                {
                    // Ammo falling to exactly 0 shows the out-of-ammo message instead of a delta.
                    if (e.Type == "ammo" && e.Value == 0)
                        AddScrollingMessage(Translate("battlemessage_out_of_ammo"));
                    else
                    {
                        string resourceName = Translate("battlemessage_resource_" + e.Type);
                        // The format gives an explicit sign, so a delta of 3 prints +3 and -2
                        // prints -2. For ammo that is not yet empty, the name comes from the key
                        // battlemessage_resource_ammo.
                        AddScrollingMessage(string.Format("{0} {1}", e.DeltaValue.ToString("+#;-#"), resourceName));
                    }
                }
            });
        }

        // Implicit from outside
        private void OnActionFailed(object sender, VisualisationModule.FailedActionEventArgs e)
        {
            // Each listed reason maps to battlemessage_action_failed_ followed by the enum member
            // name, for example OUT_OF_AMMO gives battlemessage_action_failed_OUT_OF_AMMO. A
            // reason not listed shows nothing. The message is queued straight away, without
            // waiting for animation jobs.
            switch (e.Reason)
            {
                case CannotInteractReason.NONE:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.NONE.ToString()));
                    break;
                case CannotInteractReason.OUT_OF_AMMO:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.OUT_OF_AMMO.ToString()));
                    break;
                case CannotInteractReason.OUT_OF_MATERIAL:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.OUT_OF_MATERIAL.ToString()));
                    break;
                case CannotInteractReason.NOT_IN_RANGE:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.NOT_IN_RANGE.ToString()));
                    break;
                case CannotInteractReason.NO_JOKER_ACTION:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.NO_JOKER_ACTION.ToString()));
                    break;
                case CannotInteractReason.NO_ATTACK_ACTION:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.NO_ATTACK_ACTION.ToString()));
                    break;
                case CannotInteractReason.NO_MOVE_ACTION:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.NO_MOVE_ACTION.ToString()));
                    break;
                case CannotInteractReason.NO_FREE_FIELDS:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.NO_FREE_FIELDS.ToString()));
                    break;
                case CannotInteractReason.NO_FREE_SLOTS:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.NO_FREE_SLOTS.ToString()));
                    break;
                case CannotInteractReason.NO_HEALTH_MODULE:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.NO_HEALTH_MODULE.ToString()));
                    break;
                case CannotInteractReason.ENEMIES_IN_SENSOR_RANGE:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.ENEMIES_IN_SENSOR_RANGE.ToString()));
                    break;
                case CannotInteractReason.NOT_CONQUERABLE:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.NOT_CONQUERABLE.ToString()));
                    break;
                case CannotInteractReason.WRONG_AC:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.WRONG_AC.ToString()));
                    break;
                case CannotInteractReason.NO_HEAL_POWER:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.NO_HEAL_POWER.ToString()));
                    break;
                case CannotInteractReason.NOTHING_TO_HEAL:
                    AddScrollingMessage(Translate("battlemessage_action_failed_" + CannotInteractReason.NOTHING_TO_HEAL.ToString()));
                    break;
            }
        }

        // Implicit from outside
        private void OnMoveFailed(object sender, VisualisationModule.FailedMoveEventArgs e)
        {
            // Same scheme with the prefix battlemessage_move_failed_, for example NotReachable
            // gives battlemessage_move_failed_NotReachable. Unlisted reasons show nothing.
            switch (e.Reason)
            {
                case InvalidHexReason.None:
                    AddScrollingMessage(Translate("battlemessage_move_failed_" + InvalidHexReason.None.ToString()));
                    break;
                case InvalidHexReason.NotReachable:
                    AddScrollingMessage(Translate("battlemessage_move_failed_" + InvalidHexReason.NotReachable.ToString()));
                    break;
                case InvalidHexReason.MayNotEnter:
                    AddScrollingMessage(Translate("battlemessage_move_failed_" + InvalidHexReason.MayNotEnter.ToString()));
                    break;
                case InvalidHexReason.ContainerIsFull:
                    AddScrollingMessage(Translate("battlemessage_move_failed_" + InvalidHexReason.ContainerIsFull.ToString()));
                    break;
                case InvalidHexReason.UnitTypeCannotBeLoaded:
                    AddScrollingMessage(Translate("battlemessage_move_failed_" + InvalidHexReason.UnitTypeCannotBeLoaded.ToString()));
                    break;
                case InvalidHexReason.NoFreeAdjecentFields:
                    AddScrollingMessage(Translate("battlemessage_move_failed_" + InvalidHexReason.NoFreeAdjecentFields.ToString()));
                    break;
            }
        }

        ///<summary>
        ///  Called by visualisation module when this unit interacts with another untit.
        /// </summary>
        private void OnInteractWithUnit(object sender, InteractWithUnitEventArgs e)
        {
            // The target is aimed at by its field centre unless a ShootAt child is found later.
            Core.Hex target = e.TargetUnit.Placement.Position;
            Vector3 targetScenePos = GetScenePositionOfField(target);

            // _targetUnit and targetUnitController hold the same lookup. _targetUnit is read again
            // below to find the ShootAt child.
            _targetUnit = Manager.GetUnitControllerByUnit(e.TargetUnit);
            UnitController targetUnitController = Manager.GetUnitControllerByUnit(e.TargetUnit);

            // The event may be a subtype; only AttackUnitEventArgs adds a damage number.
            AttackUnitEventArgs attackArgs = e as AttackUnitEventArgs;
            ConquerUnitEventArgs conquerArgs = e as ConquerUnitEventArgs;

            // Fast-forward skips turning and animation. It queues a sync with the target, shows
            // damage and smoke on the target at once, and reports the order visualised. When the
            // unit targets itself, the sync and damage are skipped.
            if (IsFastForward())
            {
                //immediately face the enemy
                if (_unit != e.TargetUnit) Sync(targetUnitController);
                //instantly show damage
                if (_unit != e.TargetUnit && attackArgs != null)
                {
                    // Damage is negated and printed with the invariant culture, so 12 damage shows
                    // as -12 in red above the target.
                    targetUnitController.AddScrollingMessage((-attackArgs.AttackResult.Damage).ToString(CultureInfo.InvariantCulture), Color.red);
                    targetUnitController.updateSmoke();
                }
                QueueOrderVisualized(e);
                return;
            }

            // A turret is used only when the visual unit names a tower, a child with that path
            // exists, and the target, flattened to y = 0 and taken into local space, lies within
            // TowerMaxRotation degrees of local forward.
            bool visualTower = !string.IsNullOrEmpty(VisualUnit.Tower);
            Transform tower = transform.Find(VisualUnit.Tower);
            if (visualTower && tower == null) visualTower = false;

            AnimationJob backTrackTurretJob = null;
            Transform objTransform = transform;
            Transform gameObjectHittingAnimated = null;

            visualTower = visualTower && Vector3.Angle(transform.InverseTransformPoint(new Vector3(targetScenePos.x, 0, targetScenePos.z)), Vector3.forward) <= VisualUnit.TowerMaxRotation;
            //rotate the unit to the position of the enemy
            if (_unit != e.TargetUnit)
            {
                // Without a usable turret, the whole unit turns to face the target. The same
                // SyncJob is then queued on both controllers before the attack.
                if (!visualTower)
                {
                    var turnJob = new SimpleTurnAnimationJob(objTransform, targetScenePos, true, !VisualUnit.VisuallyTurn);
                    AddJob(turnJob);
                    Sync(targetUnitController);
                }
            }
            //use the special animation function
            if (VisualUnit.Animated)
            {
                //use the target unit's shootat tag visual as a target if possible
                GameObject shootat = GetTaggedChild(_targetUnit.transform, "ShootAt");
                // Aims at the target's first ShootAt-tagged descendant at any depth if one exists,
                // otherwise at the field centre.
                if (shootat != null)
                {
                    targetScenePos = shootat.transform.position;
                }
                // The animated sequence queues attack_start with 1 and 0, an optional turret turn,
                // the attack, damage, a sync, the turret return, and attack_start again with -1
                // and 1.
                AddJob(new SpecialAnimationJob(this, _unit.Name + "@attack_start", 1.0f, 0.0f));
                if (visualTower)
                {
                    // From here the turret is the object that turns, and it is passed to the
                    // attack job. The return job points it at a spot 100 units ahead along the
                    // hull's forward axis.
                    objTransform = gameObjectHittingAnimated = tower;
                    var rotJob = new TurretAnimationJob(objTransform, targetScenePos, VisualUnit.TowerLocalForward);
                    backTrackTurretJob = new TurretAnimationJob(objTransform, transform.TransformPoint(Vector3.forward * 100f), VisualUnit.TowerLocalForward);
                    AddJob(rotJob);
                }
                AddJob(new AttackAnimationJob(this, targetScenePos, e.Tool.Type, GameComponent.HexEdge * 0.5f, gameObjectHittingAnimated));
                //show damage after attack
                AddCodeJob(delegate()
                {
                    // Queued after the attack job, so the damage number and smoke appear only once
                    // the attack animation has finished.
                    if (attackArgs != null) targetUnitController.AddScrollingMessage((-attackArgs.AttackResult.Damage).ToString(CultureInfo.InvariantCulture), Color.red);
                    targetUnitController.updateSmoke();
                });
                //immediately face the enemy
                if (_unit != e.TargetUnit) Sync(targetUnitController);

                if (backTrackTurretJob != null) AddJob(backTrackTurretJob);

                AddJob(new SpecialAnimationJob(this, _unit.Name + "@attack_start", -1.0f, 1.0f));
            }
            else
            {
                // Units without special animation show only damage and smoke, after the turn and
                // sync queued above.
                AddCodeJob(delegate()
                {
                    if (attackArgs != null) targetUnitController.AddScrollingMessage((-attackArgs.AttackResult.Damage).ToString(CultureInfo.InvariantCulture), Color.red);
                    targetUnitController.updateSmoke();
                });
            }
            QueueOrderVisualized(e);
        }

        /// <summary>
        /// Deploy and undeploy set Deployed when the event arrives, before the animation plays. The
        /// clip key is the unit name, then @, then the animation name, so a unit named X deploying
        /// uses X@deploy.
        /// </summary>
        private void OnSpecialAnimation(object sender, SpecialAnimationEventArgs e)
        {
            if (e.AnimationName == "deploy")
            {
                Deployed = true;
            }
            else if (e.AnimationName == "undeploy")
            {
                Deployed = false;
            }

            SpecialAnimationJob specAnimJob = new SpecialAnimationJob(this, _unit.Name + "@" + e.AnimationName, 1.0f, 0.0f);
            // Visible units at normal speed queue the animation, and CanInstaPlay lets Start play
            // it instantly when it leads the queue. Otherwise a code job calls InstaPlay, so
            // ordering with other jobs is kept.
            if (IsVisible && !IsFastForward())
            {
                specAnimJob.CanInstaPlay = e.PlayInstantly;
                AddJob(specAnimJob);
                QueueOrderVisualized(e);
            }
            else
            {
                AddCodeJob((() => specAnimJob.InstaPlay()));
                QueueOrderVisualized(e);
            }
        }

        /// <summary>
        /// Invisible units that are on the map skip the walk and teleport through a queued
        /// UpdatePosition.
        /// </summary>
        private void OnMoveUnit(object sender, MoveUnitEventArgs e)
        {
            if (!IsVisible && _unit.Placement.IsOnMap)
            {
                QueueUpdatePosition();
                QueueOrderVisualized(e);

                return;
            }
            // Built from the manager, the path and the stop index. When none of the path counts as
            // visible, the unit teleports as above.
            VisiblePath vPath = new VisiblePath(Manager, e.Path, e.StopIndex);

            if (vPath.Invisible)
            {
                QueueUpdatePosition();
                QueueOrderVisualized(e);

                return;
            }

            // Fast-forward places the unit at the path's final pose. Trains, and paths without a
            // final destination, take their pose from the model placement instead.
            if (IsFastForward())
            {
                AddCodeJob(delegate
                {
                    if (vPath.HasFinalDestination && !IsTrain)
                    {
                        transform.position = vPath.FinalPosition;
                        transform.rotation = vPath.FinalRotation;
                    }
                    else
                        UpdatePosition();
                });
                QueueOrderVisualized(e);
            }
            else
            {
                // The unit is marked dynamic only for the span of the move: one job sets the flag
                // before the turn and another clears it after the move.
                AddCodeJob(delegate
                {
                    Manager.SetUnitDynamic(this, true);
                });
                //Turn in direction of movement.
                if (vPath.StartIndex == 0 && !IsTrain)
                    AddJob(new SimpleTurnAnimationJob(transform, vPath.GetScenePositionOfField(0), vPath.GetScenePositionOfField(1), e.Forward, !VisualUnit.VisuallyTurn));

                // Queued before the move job, so the model is told the order was visualised once
                // the turn has played, while the movement is still to come.
                QueueOrderVisualized(e);
                AddMoveJob(e, vPath);

                AddCodeJob(delegate
                {
                    Manager.SetUnitDynamic(this, false);
                });
            }
        }

        /// <summary>
        /// Train handling depends only on the template name prefix: a template named train_a
        /// counts, one named a_train does not.
        /// </summary>
        private bool IsTrain
        {
            get { return _unit.Template.Name.StartsWith("train_"); }
        }

        /// <summary>
        /// Trains follow rails with a RailMoveAnimationJob that also receives the manager and the
        /// order's movement id. Other units use a UnitMoveAnimationJob with speed and maximum speed
        /// set.
        /// </summary>
        private void AddMoveJob(MoveUnitEventArgs e, VisiblePath vPath)
        {
            if (IsTrain)
            {
                RailMoveAnimationJob moveJob = new RailMoveAnimationJob(transform, vPath, Manager, e.Forward, VisualUnit.Speed, e._movementId);
                AddJob(moveJob);
            }
            else
            {
                UnitMoveAnimationJob moveJob = new UnitMoveAnimationJob(this, vPath, e.Forward);
                moveJob.SetSpeeds(VisualUnit.Speed, VisualUnit.MaxSpeed);
                AddJob(moveJob);
            }

        }

        /// <summary>
        /// Invisible units get no death effect. Visible ones queue the explosion and the manager's
        /// death visualisation behind pending animations.
        /// </summary>
        public void VisualizeDead()
        {
            if(!IsVisible)
            {
            } else 
                AddCodeJob(delegate()
                {
                    if (DmgSmokeScript != null) DmgSmokeScript.Explode();
                    Manager.VisualizeDead(_unit, GetUnitGameObject());
                });
        }
    }
}
