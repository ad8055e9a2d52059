/*
 * Drives the scene object of one model unit. It owns a first-in-first-out queue of AnimationJobs
 * that ControllerUpdate advances each frame: the job at the head is started, updated until Done,
 * then removed. A callback job added to an empty queue runs at once; any other job waits its turn
 * and marks the unit busy with the manager until the queue drains. Init must run first to set
 * Manager, VisualUnit and the model unit, and Start then enables playback. The file also computes
 * scene poses from hex placement, tints by team, deactivates bodies that are off screen and idle,
 * and passes battle messages to the HUD.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Resources;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;

using GalsaNia.BW.Game.Unity.ScriptableObjects;
using GalsaNia.BW.Game.Unity.Units;
using System;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// UnitController orchestrates between the model and the unity scene graph representation in
    /// some kind of model view controller structure.
    /// </summary>
    public partial class UnitController : MonoBehaviour
    {
        /// <summary>
        /// The game model unit represented by this controller.
        /// </summary>
        private Unit _unit;

        /// <summary>
        /// Visualisation module of the unit (may be null).
        /// </summary>
        private VisualisationModule _visualisation;

        /// <summary>
        /// Queue of animation jobs
        /// </summary>
        private Queue<AnimationJob> _animationJobs = new Queue<AnimationJob>();
        /// <summary>
        /// Animation the unit is currently performing (may be null).
        /// </summary>
        private AnimationJob _currentAnimationJob = null;
        /// <summary>
        /// When attacking another unit, this field stored the target unit.
        /// Null when there is not target.
        /// </summary>
        private UnitController _targetUnit = null;

        /// <summary>
        /// Scale for unit.
        /// </summary>
        private float _scale = 1f;

        /// <summary>
        /// All battle messages that are waiting to be displayed
        /// </summary>
        private Queue<BattleMessage> _battleMessages = new Queue<BattleMessage>();

        /// <summary>
        /// Is an action available.
        /// </summary>
        private bool _isAnActionPossible = false;

        /// <summary>
        /// Idle unit timer.
        /// </summary>
        private float _idleTimer;

        /// <summary>
        /// Is the game model representation of the unit destroyed?
        /// </summary>
        private bool _isDead = false;

        /// <summary>
        /// Variable to refer to the linked DamageSmoke script for showing damage smoke
        /// </summary>
        private DamageSmoke DmgSmokeScript;

        /// <summary>
        /// Set once Start has been called.
        /// </summary>
        private bool _isStarted = false;

        /// <summary>
        /// Shows whether unit is maybe visible, used to determine transition animations.
        /// Not sufficient to determine visibility!
        /// </summary>
        private bool _onScreen = false;

        public bool Moving
        {
            get { return _isMoving; }
            set { _isMoving = value; }
        }

        private bool _isMoving = false;

        /// <summary>
        /// Set by OnSpecialAnimation when deploy or undeploy animations are reported.
        /// </summary>
        public bool Deployed
        {
            get { return _isDeployed; }
            set { _isDeployed = value; }
        }

        private bool _isDeployed = false;

        /// <summary>
        /// Supplies speed, tower and idle settings. It is set by Init and used without null checks,
        /// and Start reads it through ResetIdleTimer.
        /// </summary>
        public VisualUnit VisualUnit
        {
            get;
            set;
        }

        /// <summary>
        /// Set by Init and cleared by the destroy job. ControllerUpdate checks for null because
        /// finishing that job leaves it empty.
        /// </summary>
        public UnitManagerComponent Manager
        {
            get;
            set;
        }

        /// <summary>
        /// Optional; each use here checks for null first.
        /// </summary>
        public UnitHUD HUD
        {
            get;
            set;
        }

        public Unit GetUnit()
        {
            return _unit;
        }

        /// <summary>
        /// Returns the first direct child tagged Unit. Deeper descendants are not searched, and
        /// null means there is no body.
        /// </summary>
        public GameObject GetUnitGameObject()
        {
            foreach (Transform t in gameObject.transform)
            {
                if (t.gameObject.CompareTag("Unit"))
                    return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Collects direct children tagged SpecialEffect so UpdateActiveState can toggle them
        /// together with the body.
        /// </summary>
        public List<GameObject> GetSpecialEffectGameObjects()
        {
            List<GameObject> SpecialEffects = new List<GameObject>();
            {
                foreach (Transform t in gameObject.transform)
                {
                    if (t.gameObject.CompareTag("SpecialEffect"))
                        SpecialEffects.Add(t.gameObject);
                }
            }
            return SpecialEffects;
        }

        /// <summary>
        /// Recomputed through the manager on every read rather than cached.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return Manager.IsVisible( _unit, false);
            }
        }

        /// <summary>
        /// Write-only; each assignment refreshes the HUD, because a job with HideUnitHud hides the
        /// HUD while it runs.
        /// </summary>
        public AnimationJob CurrentAnimationJob
        {
            set 
            { 
                _currentAnimationJob = value;
                UpdateHud();
            }
        }

        // Shortcutting animations to ease development.
        public static bool FastForwardEnabled = false;
		/// <summary>
		/// Mirrors the SkipAnimation setting. It is static, so setting it or FastForwardEnabled
		/// makes every controller skip animations.
		/// </summary>
		private static bool FastForwardForced = false;

        private bool IsFastForward()
        {
			return FastForwardEnabled || FastForwardForced;
		}

		/// <summary>
		/// Registers the SkipAnimation boolean with default false in group Game, copies its value,
		/// and keeps FastForwardForced in step through the Changed event.
		/// </summary>
		public static void InitSettings(SettingsManager settings)
		{
			BooleanSetting skipAnimation = settings.InitBool("SkipAnimation", "Game", false);
			FastForwardForced = skipAnimation.Value;
			skipAnimation.Changed += (sender, e) => FastForwardForced = e.NewValue;
		}

		/// <summary>
		/// Manager and VisualUnit are set before setUnit so that UpdateUnitColor and UpdatePosition
		/// afterwards can use the manager for colour and field positions. Scale is uniform on all
		/// three axes.
		/// </summary>
		public void Init(UnitManagerComponent unitManagerComponent, VisualUnit vu, Unit unit, float UnitScale)
        {
            Manager = unitManagerComponent;
            VisualUnit = vu;
            setUnit(unit);
            _scale = UnitScale;
            transform.localScale = new Vector3(_scale, _scale, _scale);
            UpdateUnitColor();
            

            UpdatePosition();
        }

        /// <summary>
        /// The running job stays at the head of the queue until it is done, so Count 0 means idle.
        /// A callback job arriving then runs at once and leaves the unit not busy. Any other job,
        /// or a callback behind others, is enqueued to keep order. After Destroy, jobs are refused
        /// and only logged.
        /// </summary>
        public void AddJob(AnimationJob job)
        {
            if (!_isDead)
            {
                if (_animationJobs.Count == 0 && job is CallbackAnimationJob)
                {
                    job.InstaPlay();
                }
                else
                {
                    _animationJobs.Enqueue(job);
                    Manager.SetUnitBusy(this, true);
                }
            }
            else Logger.Log("Destroy queued. Can't accept any more jobs!", LogLevel.Log);
        }

        /// <summary>
        /// Teardown is queued so pending animations finish first. _isDead is set only after
        /// queuing, otherwise AddJob would refuse the destroy job itself. The job releases the busy
        /// and dynamic flags, informs the manager, detaches from the model and destroys the
        /// GameObject.
        /// </summary>
        public void Destroy()
        {
            Logger.Log(_unit + " queued DESTROY!", LogLevel.Log);

            AddCodeJob(delegate()
                    {
                        Manager.SetUnitBusy(this, false);
                        Manager.SetUnitDynamic(this, false);
                        Manager.DestructionComplete(this);

                        setUnit(null);
                        Manager = null;
                        Destroy(gameObject);
                    });
            _isDead = true;
        }

        /// <summary>
        /// Setup when creating unit controller.
        /// </summary>
        void Start()
        {
            _isStarted = true;
            _maxTransparency = 1;
            _active = true;
            // Since _onScreen starts false, an idle unit is deactivated here until UpdateOnScreen
            // and a later VisibilityUpdate turn it back on.
            UpdateActiveState(IsVisible);
            ResetIdleTimer();

            // Looks for the first descendant tagged DamageEffect at any depth. Without one, all
            // smoke and stun effects are skipped.
            GameObject probSmoke = GetTaggedChild(transform, "DamageEffect");
            if (probSmoke != null) { DmgSmokeScript = probSmoke.GetComponent<DamageSmoke>(); }

            //Make instant if just placed on map.
            if (_animationJobs.Count > 0)
            {
                // Only the leading run of jobs that allow instant play is flushed. The first one
                // that does not stops the loop, and the rest play normally.
                while (_animationJobs.Count > 0 && _animationJobs.Peek().CanInstaPlay)
                {
                    _animationJobs.Dequeue().InstaPlay();
                }
            }
        }


        public void VisibilityUpdate(bool visible)
        {
            UpdateActiveState(visible);
        }

        /// <summary>
        /// Only records whether the unit's hex lies in the given area. Activation changes wait for
        /// the next UpdateActiveState call through VisibilityUpdate.
        /// </summary>
        public void UpdateOnScreen(Pixelpracht.Geometry2D.Rectangle2D visibleArea)
        {
            if (_unit != null)
            {
                Hex u = _unit.Placement.Position;
                bool onScreen = visibleArea.Contains(u.X, u.Y);
                if (_onScreen != onScreen)
                {
                    _onScreen = onScreen;
                }
            }
        }

        /// <summary>
        /// Inform Unit Controller to updates its state.
        /// </summary>
        public void TurnChanged()
        {
            UpdateHud();
        }

        /// <summary>
        /// Executes animation and disposes of them once completed.
        /// 
        /// Called once per frame.
        /// </summary>
        public void ControllerUpdate()
        {
            // Nothing plays before Start or after the unit is detached. Inactive controllers keep
            // their jobs queued.
            if(_unit == null || !_isStarted) return;
            if (_active)
            {
                PopAllBattleMessages();
                if (_animationJobs.Count > 0)
                {
                    // The head of the queue is the running job. It is started when first picked,
                    // and the same job is updated on later frames.
                    if (_currentAnimationJob == null)
                    {
                        CurrentAnimationJob = _animationJobs.Peek();
                        _currentAnimationJob.Start(this);
                    }
                    _currentAnimationJob.Update();

                    // Finished jobs are removed in a loop, and each newly started job is checked
                    // for Done without an Update. Jobs that finish on Start, such as callbacks,
                    // therefore all complete within one frame.
                    while (_currentAnimationJob != null && _currentAnimationJob.Done)
                    {
                        _animationJobs.Dequeue();
                        if (_animationJobs.Count > 0)
                        {
                            CurrentAnimationJob = _animationJobs.Peek();
                            _currentAnimationJob.Start(this);
                        }
                        else
                        {
                            // The queue is empty, so the current job is cleared, which refreshes
                            // the HUD, and the manager is told the unit is idle. Manager is null
                            // here once the destroy job has run.
                            CurrentAnimationJob = null;
                            if(Manager != null) Manager.SetUnitBusy(this, false);
                        }
                    }
                }
                else
                {
                    if (Manager != null) Manager.SetUnitBusy(this, false);
                }
            }
        }



        /// <summary>
        /// Updates has woken up or fallen asleep
        /// </summary>
        /// <param name="visible">is unit visible</param>
        private void UpdateActiveState(bool visible)
        {
            // A unit is active when it is both visible and on screen, or when it still has jobs.
            // This keeps queued work playing even off screen.
            bool hasJob = _animationJobs.Count > 0;

            if (!_active && ((visible && _onScreen) || hasJob))
            {
                _active = true;

                GameObject unit = GetUnitGameObject();
                if (unit != null && !unit.activeInHierarchy)
                {
                    var anim = unit.animation;
                    if (anim != null)
                    {
                        anim.enabled = false;
                        anim.enabled = true;
                    }
                }
                if (unit != null) unit.SetActive(true);

                foreach (GameObject se in GetSpecialEffectGameObjects())
                {
                    se.SetActive(true);
                }

                UpdateHud();
            }
            else if (_active && !((visible && _onScreen) || hasJob))
            {
                _active = false;

                GameObject unit = GetUnitGameObject();

                // When deactivating, effects and the HUD are touched only if a body exists, unlike
                // the activation branch.
                if (unit != null)
                {
                    unit.SetActive(false);
                    foreach (GameObject se in GetSpecialEffectGameObjects())
                    {
                        se.SetActive(false);
                    }

                    UpdateHud();
                }
            }
        }

        /// <summary>
        /// Forwards the late update to the current animation job.
        /// </summary>
        private void LateUpdate()
        {
            // Unity calls this after all Update calls each frame; only the running job receives
            // it.
            if (_currentAnimationJob != null) _currentAnimationJob.LateUpdate();
        }

        /// <summary>
        /// Resets the _idleTimer with some variation, so that units don't look up in the air
        /// all at once.
        /// </summary>
        private void ResetIdleTimer()
        {
            // Random.value lies in [0,1], so a cooloff of 10 and a variance of 5 give a timer
            // between 10 and 15.
            _idleTimer = VisualUnit.IdleAnimationCooloff + UnityEngine.Random.value * VisualUnit.IdleAnimationVariance;
        }

        /// <summary>
        /// The scene position of a hex on the map.
        /// </summary>
        /// <param name="pos">Hex position on the map.</param>
        /// <returns>The scene position of the map coordinates in 3d space.</returns>
        private Vector3 GetScenePositionOfField(Hex pos)
        {
            // Wraps the hex in a one-element array and asks the manager for the position at index
            // 0.
            return Manager.GetScenePositionOfField( new []{pos}, 0 );
        }
        
        private Vector3 GetSceneNormalOfField(Hex pos)
        {
            return Manager.GetSceneNormalOfField(pos);
        }

        /// <summary>
        /// Queued so the model is told an order was visualised only after every job before it has
        /// played. The colour is refreshed first so the tint matches the model. A null argument
        /// only refreshes the colour.
        /// </summary>
        private void QueueOrderVisualized(UnitOrderVisualisationEventArgs orderEventArgs)
        {
            AddCodeJob(delegate()
            {
				UpdateUnitColor();
                if (orderEventArgs != null) _unit.OnOrderVisualized(orderEventArgs);
            });
        }

        private void UpdateHud()
        {
            if (HUD != null)
            {
                if (_unit != null && _active)
                {
                    // Actions show while the unit is on turn and it is highlighted, it is the
                    // hovered unit, a hovered unit exists and either this unit is hovered or the
                    // hovered unit fails IsMyTeam, or nothing is hovered and this unit is
                    // selected. Example: selected and on turn while a friendly other unit is
                    // hovered (and _hovered is false) hides the actions, while hovering an enemy
                    // shows them.
                    HUD.ShowActions = _unit.IsOnTurn 
                        && (!(!_highlighted && _unit != _hoveredUnit
                        && (_hoveredUnit == null || (!_hovered && _hoveredUnit.IsMyTeam(_unit))))
                        || (_hoveredUnit == null && _selected));
                    
                    // The HUD is shown when any of selected, hovered, highlighted or a stored
                    // attack preview applies, unless the running job asks to hide it.
                    HUD.SetVisible((_selected || _hovered || _highlighted || _attackResult != null) && (_currentAnimationJob == null || !_currentAnimationJob.HideUnitHud));
                }
                else
                {
                    // Also reached for inactive or detached controllers, which hides the HUD.
                    HUD.SetVisible(false);
                }
            }
        }

        private void QueueUpdatePosition()
        {
            // Queued so the teleport happens after earlier animations rather than cutting them
            // short.
            AddCodeJob(UpdatePosition);
        }

        /// <summary>
        ///  Should only be used when the unit should teleport and it is really clear where it should go.
        ///  Otherwise UnitMoveJobs, AttackJobs etc must be used.
        /// </summary>
        private void UpdatePosition()
        {
            Logger.Log("Unit " + _unit + " updates position!", LogLevel.Log);
            Quaternion targetRotation;
            // Rotation is applied before position. Both come from the model placement and
            // coupling, not from any animation in progress.
            Vector3 scenePosition = GetDesiredPositionRotation(out targetRotation);
            transform.rotation = targetRotation;
            transform.position = scenePosition;
        }

        /// <summary>
        /// For a unit coupled at either end, each end point lies 40% of the way from this field to
        /// the coupled unit's field. A free end uses the neighbour in the facing direction for the
        /// front or the opposite direction for the back. The pose is the midpoint, facing from back
        /// to front. Example: with fields 10 units ahead and behind, the ends sit at +4 and -4 and
        /// the midpoint is the field itself.
        /// </summary>
        private Vector3 GetDesiredPositionRotation(out Quaternion targetRotation)
        {
            Vector3 scenePosition;
            HitchModule hitch = _unit.Modules.FindFirst<HitchModule>();
            if (hitch != null 
                && (hitch.FrontCoupledUnit != null
                    || hitch.BackCoupledUnit != null))
            {
                Vector3 unitPos = GetScenePositionOfField(_unit.Placement.Position);

                Vector3 frontPos = hitch.FrontCoupledUnit == null
                                       ? GetScenePositionOfField(_unit.Placement.Position.GetNeighbour(_unit.Placement.Direction))
                                       : GetScenePositionOfField(hitch.FrontCoupledUnit.Placement.Position);

                Vector3 backPos = hitch.BackCoupledUnit == null
                                     ? GetScenePositionOfField(_unit.Placement.Position.GetNeighbour(HexSegment.Reverse(_unit.Placement.Direction)))
                                     : GetScenePositionOfField(hitch.BackCoupledUnit.Placement.Position);


                frontPos = Vector3.Lerp(unitPos, frontPos, 0.4f);
                backPos = Vector3.Lerp(unitPos, backPos, 0.4f);
                Vector3 trainPos = (frontPos + backPos) / 2;

                targetRotation = Quaternion.LookRotation(frontPos - backPos);
                scenePosition = trainPos;
            }
            else
            {
                var tgtHex = _unit.Placement.Position;
                scenePosition = GetScenePositionOfField(tgtHex);
                // Uncoupled units sit on the field centre, rotated about up by direction times 60
                // degrees, so direction 2 gives 120 degrees.
                targetRotation = Quaternion.AngleAxis((float)_unit.Placement.Direction * 60, Vector3.up);
            }
            return scenePosition;
        }


        /// <summary>
        /// Updates the color of the unit.
        /// </summary>
        public void UpdateUnitColor()
        {
            // An exhausted unit is on turn with active abilities but no longer active. Its team
            // colour is halved, so a 0.8 channel becomes 0.4. Alpha is left alone.
            bool exhausted = _unit.HasActiveAbilities() && _unit.IsOnTurn && !_unit.IsActive();

            // Team colour comes from the manager. SetUnitColor keeps each mask's alpha, so hidden
            // units stay translucent.
            Color color = Manager.GetUnitColor(_unit.Team);
            if (exhausted)
            {
                color.r *= 0.5f;
                color.g *= 0.5f;
                color.b *= 0.5f;
            }
            SetUnitColor(color);
        }

        /// <summary>
        /// The cap is set before the alpha is applied; otherwise the clamp in SetUnitTransparency
        /// would hold a revealed unit at the old 0.5 cap.
        /// </summary>
        private void setHideState(bool state)
        {
            if (state ==  true)
            {
                _maxTransparency = 0.5f;
                SetUnitTransparency(0.5f);
            }
            else
            {
                _maxTransparency = 1;
                SetUnitTransparency(1f);
            }
        } 

        private void AddScrollingMessage(BattleMessage message)
        {
            // Messages are only queued here. ControllerUpdate pops them while the controller is
            // active.
            _battleMessages.Enqueue(message);
        }

        private void PopAllBattleMessages()
        {
            while (_battleMessages.Count > 0)
                PopBattleMessage();
        }

        /// <summary>
        /// The position is overwritten with the unit's field at pop time, so a message queued
        /// before a move appears at the new field. Without a HUD the message is dropped.
        /// </summary>
        private void PopBattleMessage()
        {
            if (_battleMessages.Count > 0 && _unit != null)
            {
                BattleMessage battleMessage = _battleMessages.Dequeue();
                battleMessage.Position = GetScenePositionOfField(GetUnit().Placement.Position);
                if (_active && HUD != null) HUD.AddScrollingMessage(battleMessage);
            }
        }

        private void AddScrollingMessage(string localizedMessage, Color color)
        {
            // This position is replaced when the message is popped.
            Vector3 pos = GetScenePositionOfField(_unit.Placement.Position);
            AddScrollingMessage(new BattleMessage(localizedMessage, color, pos));
        }

        private void AddScrollingMessage(string localizedMessage)
        {
            AddScrollingMessage(localizedMessage, Color.white);
        }

        private void StartIdleVariation()
        {
            GameObject u = GetUnitGameObject();
            if (u != null && u.animation != null)
            {
                var anim = u.animation;
                var state = anim[anim.gameObject.name + "@idle"];
                if (state != null) 
                {
                    anim.Play(anim.gameObject.name + "@idle", PlayMode.StopAll);
                    ResetIdleTimer();
                    _idleTimer += state.length;
                }
            }
        }

        private string Translate(string token)
        {
            return GameApplication.Instance.I18n.Translate(token);
        }

        private void updateSmoke()
        {
            var health = _unit.Modules.FindFirst<HealthModule>();
            var conquerable = _unit.Modules.FindFirst<ConquerableModule>();

			// Without a HealthModule, a contested conquerable counts as health 0 and anything else
			// as 1. Otherwise the real health is used.
			updateSmoke(health == null ? conquerable != null && conquerable.Contested ? 0.0f : 1.0f : health.Health);
        }

        /// <summary>
        /// Maps health to three smoke levels: at most 0.2 gives 2, at most 0.5 gives 1, and above
        /// that gives 0, so 0.35 gives 1. Units off the map get level 0.
        /// </summary>
        private void updateSmoke(float health)
        {
			if (DmgSmokeScript != null)
			{
				if (!_unit.Placement.IsOnMap)
				{
					DmgSmokeScript.setSmoke(0);
				}
				else
				{
					if (health <= 0.2f)
					{
						DmgSmokeScript.setSmoke(2);
					}
					else if (health <= 0.5f)
					{
						DmgSmokeScript.setSmoke(1);
					}
					else
					{
						DmgSmokeScript.setSmoke(0);
					}
				}
			}
        }

        /// <summary>
        /// Adds a delegate as an unit controller job instead of this method call.
        /// Lets the action play as a unit controller job.
        /// </summary>
        /// <param name="del"></param>
        public void AddCodeJob(CallbackAnimationJob.AnimationCallback del)
        {
            // Through AddJob, the callback runs immediately when the queue is empty and otherwise
            // after the queued jobs.
            AddJob(new CallbackAnimationJob(del,""));
        }

        /// <summary>
        /// The same SyncJob instance goes into both queues, tying this unit's queue to the target's
        /// at this point.
        /// </summary>
        private void Sync(UnitController tgtUnitController)
        {
            SyncJob job = new SyncJob(new []{this, tgtUnitController});
            AddJob(job);
            tgtUnitController.AddJob(job);
        }

        /// <summary>
        /// Searches depth-first in child order and returns the first match among root's
        /// descendants, not root itself, or null when none matches.
        /// </summary>
        private GameObject GetTaggedChild(Transform root, string tag)
        {
            int count = root.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform child = root.GetChild(i);
                if (child.CompareTag(tag))
                {
                    return child.gameObject;
                }
                else
                {
                    GameObject found = GetTaggedChild(child, tag);
                    if (found != null) return found;
                }
            }
            return null;
        }
    }
}
