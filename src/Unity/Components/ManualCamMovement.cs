/*
 * Drives a camera rig in which this camera is a child of rootTransform. Panning moves the root
 * across the map, while the camera's local position, fixed 50 degree pitch and orthographic size
 * come from a zoom value (_scrollWheel) through distCurve. Each UpdateComponent runs _Update,
 * which refreshes bounds when flagged, advances any running tween, applies the F1 to F4 presets,
 * moves the root and then runs either the game or the free camera mode. It refreshes the visible
 * area whenever something moved. A zoom of 0.4 or more targets the tactical view, which fades in
 * tactical rendering and turns off colour correction. Constraints nudge the root so the view stays
 * inside the map bounds plus a margin.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Unity.Components;
using GalsaNia.BW.Game.Unity.Components.Projectiles;
using UnityEngine;
using Math = System.Math;

namespace GalsaNia.BW.Game.Unity.Components
{
    [AddComponentMenu("GalsaNia/Battleworlds/Manual Camera")]
    public class ManualCamMovement : GameViewComponent
    {
        
        public float deltaScrollSpeed = 0.0f;
        public float scrollSpeed = 10.0f;
        public float zoomMultiplicator = 2.0f;
        public float sensistivity = 45.0f;
        public bool locked = false;
        public bool freeCam = false;
        
        /// <summary>
        /// Raised by SetTacticalView only when the tactical state actually changes.
        /// </summary>
        event EventHandler<TacticalViewToggledEventArgs> TacticalViewToggledInvoker;
        public event EventHandler<TacticalViewToggledEventArgs> TacticalViewToggled {
			add {
				TacticalViewToggledInvoker += value;
			}
			remove {
				TacticalViewToggledInvoker -= value;
			}
		}

        // all tweening internal variables
        Vector3 _startRootPosition, _startPosition;
        /// <summary>
        /// Start values captured by TweenToTarget; _Update interpolates from these toward the
        /// matching _target fields.
        /// </summary>
        float _startOrthoSize;
        Quaternion _startRotation;
        float _startTacticalAlpha;

        /// <summary>
        /// EvaluateCurves sets the target local pose and ortho size, while presets, movement,
        /// constraints and CenterViewOn set the target root position.
        /// </summary>
        Vector3 _targetRootPosition, _targetPosition;
        float _targetOrthoSize;
        Quaternion _targetRotation;
        float _targetTacticalAlpha;

        /// <summary>
        /// Zoom input to distCurve. Values of 0.4 and above mean tactical. The mouse wheel clamps
        /// it to 0..0.5, while F1, F2 and F3 set 0, 0.4 and 1.
        /// </summary>
        float _scrollWheel;
        /// <summary>
        /// Current tactical blend in 0..1, written only through SetMinimapAlpha.
        /// </summary>
        float _tacticalAlpha = 0.0f;

        public Transform rootTransform;
        /// <summary>
        /// World point that was under the cursor when panning began. Panning translates the root so
        /// this point stays under the cursor.
        /// </summary>
        Vector3 _panStart;

        /// <summary>
        /// Camera distance from the root along the view direction, read from distCurve.
        /// </summary>
        public float dist { get; private set; }

        bool _panning = false;
        bool _tweening = false;
        /// <summary>
        /// When true, a running tween leaves the root unlerped and instead shifts it so the world
        /// point under the cursor stays fixed.
        /// </summary>
        bool _mouseZoom = false;
        bool _restricted = false;

        float _startTime, _targetTime;

        [SerializeField]
        public AnimationCurve rotationCurve, distCurve, minimapAlpha;

				public GameObject waterNode;

        /// <summary>
        /// Uses the parent as root and starts at zoom 0.2. It snaps the camera straight to the
        /// curve pose without tweening and subscribes to map events so the bounds follow the map.
        /// </summary>
        public override bool InitializeComponent()
        {
            base.InitializeComponent();

            StoreRootPosition();

            _scrollWheel = 0.2f;

            EvaluateCurves();

            transform.localPosition = _targetPosition;
            transform.localRotation = _targetRotation;
            Camera.main.orthographicSize = _targetOrthoSize;

            Game.Map.OnMapLoaded += Map_OnMapLoaded;
            Game.Map.Grounds.OnAreaChanged += Grounds_OnAreaChanged;

						if(waterNode != null)
						{
								Water water = waterNode.GetComponentInChildren<Water>();
						}

            return true;
        }

        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();

            Game.Map.OnMapLoaded -= Map_OnMapLoaded;
            Game.Map.Grounds.OnAreaChanged -= Grounds_OnAreaChanged;
        }

    	Vector2 _lastTouch;
		/// <summary>
		/// One touch is returned and remembered. With several touches, the one nearest the last
		/// single touch is returned, so adding a finger does not make the pan jump. Otherwise the
		/// mouse position is used.
		/// </summary>
		Vector3 GetMouseOrTouchPosition()
		{
			if (Input.touchCount == 1)
			{
				_lastTouch = Input.touches[0].position;
				return Input.touches[0].position;
			}
			else if (Input.touchCount > 1)
			{ 
				Vector2 touchPosition = Input.touches[0].position;

				foreach (var touch in Input.touches)
				{
					if ((touch.position - _lastTouch).magnitude < (touchPosition - _lastTouch).magnitude)
					touchPosition = touch.position; 
				}

				return touchPosition;		
			}
			return Input.mousePosition;
		}

        void Grounds_OnAreaChanged(object sender, AreaChangeEventArgs e)
        {
            UpdateBounds();
            UpdateVisibleArea();
        }
        void Map_OnMapLoaded(object sender, EventArgs e)
        {
            UpdateBounds();
            UpdateVisibleArea();
        }

        public float cameraMoveBaseFactor = 20.0f;
	/// <summary>
	/// Movement requested for this frame. _Update scales it by deltaTime and scrollSpeed, applies
	/// it to the root and then resets it.
	/// </summary>
	public Vector3 movementVector = new Vector3(0,0,0);


        public override void UpdateComponent(float deltaTime)
        {
            base.UpdateComponent(deltaTime);

            _Update();
        }

        /// <summary>
        /// Once the view is fully tactical, it raises the view-changed event directly instead of
        /// running the base visible-area update.
        /// </summary>
        protected override void UpdateVisibleArea()
        {
            if (_tacticalAlpha >= 1.0f)
                OnViewChangedInvoker(this, null);
            else
                base.UpdateVisibleArea();
        }

        void _Update()
        {
            bool constrained = false;

            // if the constraint area changed...
            if (UpdateConstraints)
            {
                // recalculate them
                UpdateBounds();

                UpdateConstraints = false;
                constrained = true;
            }

            if (_tweening)
            {
                constrained = true;

                // Fraction of the tween elapsed: started at 10 with duration 0.5, Time.time 10.25
                // gives 0.5. A duration of 0 yields NaN or infinity, which fails t < 1 and snaps
                // straight to the target.
                float t = (Time.time - _startTime) / (_targetTime - _startTime);
                // The world point under the cursor is sampled before the pose changes, so the
                // mouse-zoom correction below can compare it with the point after.
                var mouse = GetMouseOrTouchPosition();
                var world = ScreenToWorld(mouse);
                var pos = transform.localPosition;
                var rot = transform.localRotation;

                if (t < 1.0f)
                {
                    transform.localPosition = Vector3.Lerp(_startPosition, _targetPosition, t);
                    transform.localRotation = Quaternion.Lerp(_startRotation, _targetRotation, t);
                    Camera.main.orthographicSize = Mathf.Lerp(_startOrthoSize, _targetOrthoSize, t);

                    if(!_mouseZoom)
                        rootTransform.localPosition = Vector3.Lerp(_startRootPosition, _targetRootPosition, t);

                    // if camera is constrained and moved outside the constraints...
                    if (_restricted && !IsWithinConstraints())
                    {
                        // apply constraints
                        constrained = constrained || ApplyConstraints();
                        _tweening = false; // and stop moving
                    }

                    SetMinimapAlpha(Mathf.Lerp(_startTacticalAlpha, _targetTacticalAlpha, t));
                }
                else
                {
                    // stop tweening
                   transform.localPosition = _targetPosition;
                   transform.localRotation = _targetRotation;
                   Camera.main.orthographicSize = _targetOrthoSize;

                    if(!_mouseZoom)
                        rootTransform.localPosition = _targetRootPosition;

                   if (_restricted)
                       constrained = constrained || ApplyConstraints();

                    SetMinimapAlpha(_targetTacticalAlpha);

                    _tweening = false;
                }


                // have to up date this since we might have changed the camera setting in the mean time
                // if this is not done we can get a flickering effect
                var worldAfter = ScreenToWorld(mouse);
                // If the point under the cursor moved from (5,0,5) to (6,0,5), the root moves by
                // -1 in x, keeping the same ground under the cursor.
                if (_mouseZoom)
                    rootTransform.localPosition -= worldAfter - world;

                EvaluateCurves();
            }

            // The presets tween over one second to zoom 0, 0.4 or 1 without raising the tactical
            // toggle event; F4 only switches to free camera.
            if (Input.GetKeyUp (KeyCode.F1)) 
            {
                freeCam = false;
                _scrollWheel = 0.0f;
                EvaluateCurves();
                TweenToTarget(1.0f, false, false);
            }
            else if (Input.GetKeyUp (KeyCode.F2))   
            {
                freeCam = false;
                _scrollWheel = 0.4f;
                EvaluateCurves();
                TweenToTarget(1.0f, false, false);
            } 
            else if (Input.GetKeyUp(KeyCode.F3)) 
            {
                freeCam = false;
                _scrollWheel = 1.0f;
                EvaluateCurves();
                TweenToTarget(1.0f, false, false);
            } 
            else if(Input.GetKeyUp(KeyCode.F4))
            {
                freeCam = true;
            }

            // Any movement or panning this frame also triggers a visible-area refresh at the end.
            if (movementVector.magnitude > 0.0f || _panning)
                constrained = true;

            if (camera.enabled && !locked)
            {
              // For example, (1,0,0) at deltaTime 0.02 and scrollSpeed 10 moves the root 0.2
              // units.
              movementVector *= Time.deltaTime;
              movementVector *= scrollSpeed;

              rootTransform.Translate(movementVector, Space.World);
              // Keeping the tween target in step stops a running tween from pulling the root back.
              _targetRootPosition += movementVector;
              // The vector is cleared and then reused for PageUp/PageDown, which moves the camera
              // itself vertically by one unit per frame held.
              movementVector = new Vector3(0,0,0);

              if (Input.GetKey(KeyCode.PageUp))
                  movementVector.y += 1.0f;

              if (Input.GetKey(KeyCode.PageDown))
                  movementVector.y -= 1.0f;

              transform.Translate(movementVector, Space.World);
              _targetRootPosition += movementVector;

              if(freeCam)
                  FreeCamMode();
             else
                GameCamMode();

            }

            // The wheel delta is consumed once per frame, whether or not any mode read it.
            deltaScrollSpeed = 0.0f;

            if (constrained)
            {
                UpdateVisibleArea();
            }
        }

        /// <summary>
        /// Records the pan anchor only on the transition to pressed, so holding the button keeps
        /// the original anchor.
        /// </summary>
        public void SetPanning(bool mouseDown, Vector2 mousePosition)
        {
            if (mouseDown && !_panning)
                _panStart = ScreenToWorld(mousePosition);

            _panning = mouseDown;
        }

        /// <summary>
        /// Like the overload above, this one stores the world point under the current mouse or
        /// touch position, which the pan code subtracts a world point from.
        /// </summary>
        public void SetPanning(bool mouseDown)
        {
            if (mouseDown && !_panning)
                _panStart = ScreenToWorld(GetMouseOrTouchPosition());

            _panning = mouseDown;
        }


        bool toggledTacticalView = false;
        private void SetTacticalView(bool active)
        {
            if (toggledTacticalView == active)
                return;

            toggledTacticalView = active;
            TacticalViewToggledInvoker(this, new TacticalViewToggledEventArgs(active));
        }

        /// <summary>
        /// Clamps the root when no tween is running, follows the pan anchor and turns wheel input
        /// into zoom steps that may enter or leave tactical view.
        /// </summary>
        void GameCamMode()
        {
            bool constrained = false;

            // if camera is not tweening (i.e. zooming) apply bounds
            if (!_tweening)
                constrained = ApplyConstraints();

            // if mouse is clicked and is was not clicked the previous frame
            if (_panning)
            {
                // position of camera and cursor when you clicked
                var world = ScreenToWorld(GetMouseOrTouchPosition());
                // move them to the same place
                rootTransform.Translate(_panStart - world, Space.World);

                // constrain if outside bounds
                constrained = constrained || ApplyConstraints ();
            }

            // if scroll wheel changed
            if (deltaScrollSpeed != 0.0f)
            {
                // change scroll wheel value
                _scrollWheel -= deltaScrollSpeed*zoomMultiplicator;
                // The clamp keeps wheel zoom within 0..0.5, so only F3 reaches 1.0. For example,
                // 0.3 minus a delta of -0.05 times 2 gives 0.4, which enters tactical.
                _scrollWheel = Mathf.Clamp (_scrollWheel, 0.0f, 0.5f);

                if (_scrollWheel >= 0.4f)
                {
                    // reset scroll wheel and store root position for when you leave tactical mode
                    _oldScrollValue = 0.2f;
                    _oldRootPosition = rootTransform.localPosition;

                    // enter tactical mode
                    SetTacticalView(true);
                }
                else
                {
                    // if we were in tactical mode, exit
                    SetTacticalView(false);
                }

                // evaluate camera params
                EvaluateCurves ();

                // start tweening
                if (TacticalViewActive)
                    TweenToTarget(0.5f, false, true);
                else
                    TweenToTarget(0.0f, false, true);
            }

            if (constrained)
                UpdateVisibleArea();
        }


        /// <summary>
        /// The right button rotates yaw around world up and pitch around local x. The middle button
        /// pans with the same anchor scheme, and the wheel dollies along local z.
        /// </summary>
        void FreeCamMode()
        {
            if (Input.GetMouseButton(1)) // RMB
            {
                Debug.Log ("Zoooooom!");
                transform.Rotate(new Vector3(0, 1, 0), Input.GetAxis("Mouse X") * Time.deltaTime * sensistivity, Space.World);
                transform.Rotate(new Vector3(-1, 0, 0), Input.GetAxis("Mouse Y") * Time.deltaTime * sensistivity, Space.Self);

            }

            if (Input.GetMouseButtonDown(2)) //MMB
            {
                // position of camera and cursor when you clicked
                _panStart = ScreenToWorld(GetMouseOrTouchPosition());
                _panning = true;

            }else if (Input.GetMouseButtonUp (2))
                _panning = false;

            if (_panning) {
                var world = ScreenToWorld(GetMouseOrTouchPosition());
                rootTransform.Translate(_panStart - world, Space.World);
            }

            if (deltaScrollSpeed != 0.0f)
            {
                transform.Translate (0.0f, 0.0f, deltaScrollSpeed * sensistivity, Space.Self);
            }
        }


        public void StoreRootPosition()
        {
            rootTransform = transform.parent;
            _targetRootPosition = rootTransform.localPosition;
        }

        /// <summary>
        /// Captures the current pose as the tween start, and _Update interpolates toward the
        /// targets from then on. _restricted is cleared here, so the in-tween constraint check
        /// stays off.
        /// </summary>
        public void TweenToTarget(float duration, bool constrained, bool mouseZoom)
        {
            _tweening = true;
            _restricted = false;
            _mouseZoom = mouseZoom;

            _startTime = Time.time;
            _targetTime = _startTime + duration; // i dont like this..

            _startPosition = transform.localPosition;
            _startRotation = transform.localRotation;
            _startOrthoSize = Camera.main.orthographicSize;
            _startRootPosition = rootTransform.localPosition;
            
            _startTacticalAlpha = _tacticalAlpha;
        }

        public bool Panning { get { return _panning; } }
        public bool TacticalViewActive { get { return toggledTacticalView; } }
        public bool IsMoving { get { return _panning || _tweening; } }

        public void ToggleTacticalView()
        {
            ToggleTacticalView(!TacticalViewActive);
        }

        /// <summary>
        /// Entering saves the zoom and root, then tweens to 0.4. If the zoom is already at or above
        /// 0.4 while the flag is off, it returns to 0.2 without raising the event. Leaving restores
        /// the saved zoom and root.
        /// </summary>
        public void ToggleTacticalView(bool active)
        {
            if (GameApp.Input.PopupMenuOpen)
            {
                GameApp.Input.ClosePopupMenu();
            }

            if (!toggledTacticalView && active)
            {
                if (_scrollWheel < 0.4f)
                {
                    _oldScrollValue = _scrollWheel;
                    _oldRootPosition = rootTransform.localPosition;

                    _scrollWheel = 0.4f;
                    EvaluateCurves();
                    TweenToTarget(1.0f, false, false);
                    SetTacticalView(true);
                }
                else
                {
                    // if we were in tactical mode, exit
                    _scrollWheel = 0.2f;
                    EvaluateCurves();
                    TweenToTarget(1.0f, false, false);
                }
            }
            else if (toggledTacticalView && !active)
            {
                _scrollWheel = _oldScrollValue;
                _targetRootPosition = _oldRootPosition;

                EvaluateCurves();
                TweenToTarget(1.0f, false, false);
                SetTacticalView(false);
            }
        }

        /// <summary>
        /// Clamps the alpha, forwards it to the tactical renderer when one exists and updates the
        /// colour correction effect.
        /// </summary>
        private void SetMinimapAlpha(float alpha)
        {
            _tacticalAlpha = Mathf.Clamp01(alpha);

            var tacticalRenderer = GameApp.Components.Find<TacticalRenderComponent>();
            if (tacticalRenderer)
                tacticalRenderer.SetAlpha(_tacticalAlpha);

            SetImageFXEnabled(_tacticalAlpha);
        }

        /// <summary>
        /// Searches the MainCamera-tagged object's behaviours by type name on every call. Colour
        /// correction stays enabled only below full tactical and when ComplexLighting is on.
        /// </summary>
        private void SetImageFXEnabled(float tacticalAlpha)
        {
            var mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
            MonoBehaviour[] fxBehaviours = mainCamera.GetComponentsInChildren<MonoBehaviour>();

            foreach (MonoBehaviour fxBehaviour in fxBehaviours)
            {
                string fxType = fxBehaviour.GetType().Name;

                if (fxType == "ColorCorrectionEffect")
                {
                    fxBehaviour.enabled = tacticalAlpha < 1.0f && GameApp.Settings.GetBool("ComplexLighting").Value;
                    fxBehaviour.SendMessage("SetTacticalAlpha", tacticalAlpha);
                }
            }
        }

        /// <summary>
        /// The fixed rotation turns (0,0,-1) into about (0,0.766,-0.643), placing the camera above
        /// and behind the root. For example, dist 20 gives position (0,15.3,-12.9) and ortho size
        /// 4.
        /// </summary>
        private void EvaluateCurves()
        {
            _targetTacticalAlpha = (_scrollWheel >= 0.4f) ? 1.0f : 0.0f;

            _targetRotation = Quaternion.Euler(50.0f, 0, 0);
            dist = distCurve.Evaluate( _scrollWheel );

            const float orthoSizePerDistance = 0.2f;

            var centerDir = new Vector3(0.0f, 0.0f, -1.0f);
            var camDir = _targetRotation * centerDir;

            _targetPosition = camDir * dist;
            _targetOrthoSize = orthoSizePerDistance * dist;
        }

        /// <summary>
        /// Ignored in free camera mode; otherwise the root moves to the point over half a second.
        /// </summary>
        public void CenterViewOn(Vector3 worldPosition)
        {
            if (!freeCam)
            {
                _targetRootPosition = worldPosition;
                TweenToTarget(0.5f, true, false);
            }
        }

        /// <summary>
        /// Returns whether the root moved, and keeps the tween root target equal to the clamped
        /// position.
        /// </summary>
        bool ApplyConstraints()
        {
            var targetPosition = ConstrainPosition(rootTransform.localPosition);
            var constrained = targetPosition != rootTransform.localPosition;
            rootTransform.localPosition = targetPosition;
            _targetRootPosition = rootTransform.localPosition;
            return constrained;
        }

        /// <summary>
        /// Reports false while the bounds are still zero-sized. Otherwise the overshoot of
        /// TopLeftWorld and BottomRightWorld, from the base class, past each bound must be zero on
        /// all four sides.
        /// </summary>
        public bool IsWithinConstraints()
        {
        	var topLeftWorld = TopLeftWorld;
            var bottomRightWorld = BottomRightWorld;

            if ((_topLeftConstraint - _bottomRightConstraint).magnitude > 0)
            {
                // determine by how much we need to move the gamecam to be within the bounds
                var left = Mathf.Max(0.0f, _topLeftConstraint.x - topLeftWorld.x);
                var right = Mathf.Max(0.0f, bottomRightWorld.x - _bottomRightConstraint.x);
                var top = Mathf.Max(0.0f, topLeftWorld.z - _topLeftConstraint.z);
                var bottom = Mathf.Max(0.0f, _bottomRightConstraint.z - bottomRightWorld.z);

                return left == 0 && right == 0 && top == 0 && bottom == 0;
            }

            return false;
        }

        /// <summary>
        /// Moves by only 10% of the overshoot per call, so the view eases back over several frames.
        /// For example, 3 units past the left bound adds 0.3 to x. Opposite overshoots partly
        /// cancel.
        /// </summary>
        public Vector3 ConstrainPosition(Vector3 position)
        {
        	
            var topLeftWorld = TopLeftWorld;
            var bottomRightWorld = BottomRightWorld;
            var returnVector = position;

            if ((_topLeftConstraint - _bottomRightConstraint).magnitude > 0)
            {
                // determine by how much we need to move the gamecam to be within the bounds
                var left = Mathf.Max(0.0f, _topLeftConstraint.x - topLeftWorld.x);
                var right = Mathf.Max(0.0f, bottomRightWorld.x - _bottomRightConstraint.x);
                var top = Mathf.Max(0.0f, topLeftWorld.z - _topLeftConstraint.z);
                var bottom = Mathf.Max(0.0f, _bottomRightConstraint.z - bottomRightWorld.z);

                returnVector.x += (left - right) * 0.1f;
                returnVector.z -= (top - bottom) * 0.1f;
            }

            return returnVector;
        }

        /// <summary>
        /// Number of hexes the bounds extend past the map on each side.
        /// </summary>
        public int ConstraintMargin = 5;
        Vector3 _bottomRightConstraint, _topLeftConstraint;
        /// <summary>
        /// When set, _Update recomputes the bounds once and then clears it.
        /// </summary>
        public bool UpdateConstraints = false;
        float _oldScrollValue;
        Vector3 _oldRootPosition;

        /// <summary>
        /// Not recomputed in free camera mode. For a 20x10 map with margin 5, the corners are hexes
        /// (-5,-5) and (24,14). Each world corner is then pushed outward by one HexEdge, with top
        /// meaning larger z.
        /// </summary>
        void UpdateBounds()
        {
            if (freeCam)
                return;

            // constraint bounds storage
            var topLeft = new GalsaNia.BW.Game.Core.Hex(-ConstraintMargin, -ConstraintMargin);
            _topLeftConstraint = HexToWorld(topLeft);

            var bottomRight = new GalsaNia.BW.Game.Core.Hex(Game.Map.Grounds.Width - 1 + ConstraintMargin, Game.Map.Grounds.Height - 1 + ConstraintMargin);
            _bottomRightConstraint = HexToWorld(bottomRight);

            // extend the bounds by hexedge, so we dont clip the terrain
            const float multi = 1;
            _topLeftConstraint += new Vector3(-HexEdge*multi, 0.0f, HexEdge*multi);
            _bottomRightConstraint += new Vector3(HexEdge*multi, 0.0f, -HexEdge*multi);
        }
    }
}
