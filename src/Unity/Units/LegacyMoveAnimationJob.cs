/*
 * Moves a unit along a hex path with legacy Animation clips and a curve through precomputed scene
 * positions. The constructor turns the hexes into positions and trims the curve ends to midpoints.
 * SetSpeeds may then tune speeds, and Start either plays "@anfahren" or drives straight from a
 * mid-path index. Update then advances the START, DRIVE, STOP and IDLE states each frame. Reaching
 * the stop index or the end of the "@anhalten" clip calls Finish, which snaps the unit to the end
 * hex, clears fade sources and trail effects and marks the job done.
 */
using System;
using GalsaNia.BW.Game.Unity.Components;
using UnityEngine;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Unity.MathUtils;

namespace GalsaNia.BW.Game.Unity.Units {
    /// <summary>
    /// Unit move animation with Legacy animation system.
    /// </summary>
    public class LegacyMoveAnimationJob : LegacyAnimationJob {
        
        public delegate void MotionStateCallback(Hex hex, SegmentDirection dir, bool moving);

        protected enum MoveAnimationState {
            IDLE = 0,
            START = 1,
            DRIVE = 2,
            STOP = 3
        }

        private Vector3[] pathPositions;
        private bool[] pathBelowBridges;
        private Hex[] pathHexes;
        /// <summary>
        /// Curve parameter, stepped by the Curve.Interp sampling in Start and by Curve.MoveOnPath
        /// in Update; it also shapes the speed bump.
        /// </summary>
        private float animationValue;
        private int _lastPathIndex;
        private int _startIndex;
        private int _stopIndex;
        private UnitController _ctrl = null;

        private MoveAnimationState _animationState;
        private float _currentSpeed;
        public float _speed = 1f;
        public float _maxSpeed = 2f;
        public float _animSpeed = 3f;
        /// <summary>
        /// Center of the last path hex, taken before the constructor trims that point; Finish and
        /// LateUpdate pin the unit here.
        /// </summary>
        private Vector3 _targetPosition;
        private Vector3 _targetNormal;
        private bool _forward;
        public bool FollowTopology;

        // stop interpolation related variables
        private Quaternion _stopTweenRotStart;
        private Quaternion _stopTweenRotEnd;

        public Vector3 TargetNormal {
            get { return _targetNormal; }
            set { _targetNormal = value; }
        }
        public LegacyMoveAnimationJob(UnitController ctrl, VisiblePath vPath, bool forward) : base(ctrl){
            pathHexes = vPath.Path;
            animationValue = 0.0f;
            _lastPathIndex = 0;
            _startIndex = vPath.StartIndex;
            _stopIndex = vPath.StopIndex;
			this._ctrl = ctrl;
            _forward = forward;
			
            this.pathPositions = new Vector3[this.pathHexes.Length];
            this.pathBelowBridges = new Boolean[this.pathHexes.Length];
            for (int i = 0; i < this.pathHexes.Length; i++) {
                pathPositions[i] =  this._ctrl.Manager.GetScenePositionOfField(this.pathHexes, i, out pathBelowBridges[i], true);
            }

            // For hexes A, B and C the curve runs from the A–B midpoint through B to the B–C
            // midpoint; with only A and B, both points become the A–B midpoint.
            this._targetPosition = this.pathPositions[this.pathPositions.Length - 1];
            this.pathPositions[0] = Vector3.Lerp(this.pathPositions[0], this.pathPositions[1], 0.5f);
            if (this.pathPositions.Length == 2) {
                this.pathPositions[1] = this.pathPositions[0];
            } else {
                this.pathPositions[this.pathPositions.Length - 1] = Vector3.Lerp(this.pathPositions[this.pathPositions.Length - 2], this.pathPositions[this.pathPositions.Length - 1], 0.5f);
            }
        }

        public void SetSpeeds(float animSpeed, float baseSpeed, float maxSpeed) {
            _speed = baseSpeed;
            // Top speed grows with path length: 2·(length-3)/10, clamped to 0..1, scales the gap
            // above baseSpeed. Paths of three or fewer points keep baseSpeed, eight or more get
            // the full maxSpeed, and five points with base 1 and max 2 reach 1.4.
            _maxSpeed = baseSpeed + Mathf.Max(0, maxSpeed - baseSpeed) * Mathf.Clamp01(2 * (pathPositions.Length - 3) / 10f);
            _animSpeed = animSpeed;
        }

        public override void Start(UnitController controller) {
            base.Start (controller);

            // Each position flagged as below a bridge becomes a fade source tied to this unit
            // until Finish removes it.
            for (int i = 0; i < this.pathHexes.Length; i++) {
                if (pathBelowBridges[i]) this._ctrl.Manager.AddStaticFadeSource(pathPositions[i], _ctrl);
            }

            foreach (Transform childTransform in transform) {
                if (childTransform.gameObject.CompareTag ("TrailFX")) {
                    childTransform.gameObject.SetActive (true);
                    childTransform.gameObject.GetComponent<ParticleSystem> ().enableEmission = true;
                }
            }
			
            animation [this.animation.gameObject.name + "@anhalten"].speed = _animSpeed;
            animation [this.animation.gameObject.name + "@anfahren"].speed = _animSpeed;

            // From index 0 the unit first plays the start clip at zero speed, and Update switches
            // to driving when that clip ends.
            if (_startIndex == 0) {
                _animationState = MoveAnimationState.START;
                animation.Play (this.animation.gameObject.name + "@anfahren");
                if (this.animationSoundPlayer != null) this.animationSoundPlayer.PlayAnimationSound(animation.GetClip(this.animation.gameObject.name + "@anfahren"), false);

                UpdateTrail(pathHexes[0]);
                _currentSpeed = 0f;
            } else {
                _animationState = MoveAnimationState.DRIVE;
                animation [this.animation.gameObject.name + "@fahren"].speed = _animSpeed;
                animation.Play (this.animation.gameObject.name + "@fahren");

                // unit is somewhere in between => calculate the proper position using curve interpolation
                this.animationValue = 0.0f;
                // Samples the curve in 100 steps of 0.01 and stops at the first sample that
                // Curve.Interp reports inside segment _startIndex; if none does, the unit is
                // placed at the last sample.
                int iterations = 100;
                Vector3 curvePos = this.transform.position;
                // √3 is the distance between neighboring hex centers in HexGrid's layout, so the
                // speed values are multiplied by one hex step.
                _currentSpeed = _speed * Mathf.Sqrt(3);
                for (int i = 0; i < iterations; i++) {
                    this.animationValue += (1.0f / iterations);
                    int curveIndex;
                    curvePos = Curve.Interp(pathPositions, this.animationValue, out curveIndex);
                    if (curveIndex == _startIndex) {
                        break;
                    }
                }
                _lastPathIndex = _startIndex;
                moveToPosition(curvePos);
            }
        }
        
        private void UpdateTrail(Hex hex) {
            foreach (Transform childTransform in transform) {
                if (childTransform.gameObject.CompareTag ("TrailFX")) {
                    var trail = childTransform.gameObject.GetComponent<ParticleSystem> ();
                    trail.startColor = this._ctrl.Manager.GetDustColorOfField (hex);
                }
            }
        }

        public override void Update() {
            // Hands over from the finished start clip to the drive clip, snapping the unit onto
            // the curve start.
            if (!animation.IsPlaying (this.animation.gameObject.name + "@anfahren") && this._animationState == MoveAnimationState.START) {
                animation [this.animation.gameObject.name + "@fahren"].speed = _animSpeed;
                animation.Play (this.animation.gameObject.name + "@fahren");

                _animationState = MoveAnimationState.DRIVE;
                transform.position = this.pathPositions [0];
            }

            if (animation.IsPlaying (this.animation.gameObject.name + "@fahren")) {
                if (this._animationState == MoveAnimationState.START) {
                    _animationState = MoveAnimationState.DRIVE;
                    // The drive clip may already play while the state is still START; the unit
                    // snaps to the curve start here too.
                    transform.position = this.pathPositions [0];
                }
                // 16·v²·(1-v)² is 0 at both ends and 1 at v = 0.5, so speed rises from _speed to
                // _maxSpeed mid-path and falls again; at v = 0.25 it adds 0.5625 of the gap.
                float accel = (_maxSpeed - _speed) * 16 * animationValue * animationValue * (1 - animationValue) * (1 - animationValue);
                _currentSpeed = (_speed + accel)* Mathf.Sqrt(3);
                int pathIndex;
                float wayPointDistance;
                Vector3 newPos = Curve.MoveOnPath (pathPositions, this.transform.position, ref animationValue, out wayPointDistance, out pathIndex, _currentSpeed, 100, 0.1f);
                // A zero waypoint distance counts as arrival. The current rotation and a final
                // facing toward the target (away from it when reversing), flattened and tilted
                // onto _targetNormal, are stored for the stop tween, and the stop clip replaces
                // the drive clip.
                if (wayPointDistance == 0) {
                    _stopTweenRotStart = transform.rotation;
                    var look = _forward ? _targetPosition - transform.position : transform.position - _targetPosition;
                    look.y = 0; // reset y delta
                    var targetRot = new Quaternion();
                    targetRot.SetLookRotation(look, Vector3.up);
                    var normalRot = Quaternion.FromToRotation(Vector3.up, _targetNormal);
                    _stopTweenRotEnd = normalRot * targetRot;
                    _animationState = MoveAnimationState.STOP;
                    this.animation.Play(this.animation.gameObject.name + "@anhalten", PlayMode.StopAll);
                    if (this.animationSoundPlayer != null) this.animationSoundPlayer.StopAnimationSound(animation.GetClip(this.animation.gameObject.name + "@anfahren"), 0.75f);
                } else {
                    moveToPosition(newPos);
                }

                // Entering a new curve segment recolors the dust trail for that hex, and reaching
                // _stopIndex ends the job at once without the stop clip.
                if (this._lastPathIndex != pathIndex) {
                    this._lastPathIndex = pathIndex;
                    UpdateTrail(pathHexes[pathIndex]);

                    if (pathIndex == this._stopIndex)
                        Finish ();
                }
            } else if (_animationState == MoveAnimationState.STOP) {
                var anim = animation [this.animation.gameObject.name + "@anhalten"];
                if (this.animation.isPlaying) {
                    // The rotation tween completes at half the stop clip's normalized time and
                    // holds the end rotation for the rest of it.
                    var slerpValue = Math.Min(1.0f, 2 * anim.normalizedTime);
                    transform.rotation = Quaternion.Slerp(_stopTweenRotStart, _stopTweenRotEnd, slerpValue);
                } else {
                    transform.rotation = _stopTweenRotEnd;
                    _animationState = MoveAnimationState.IDLE;
                    Finish();
                }
            }
        }

        private void moveToPosition(Vector3 pos) {
            // When reversing, the direction is flipped so the unit faces away from where it moves.
            Vector3 movementDirection = _forward ? pos - this.transform.position : this.transform.position - pos;
            // Without FollowTopology the height change is dropped and the unit stays upright.
            if (!FollowTopology) movementDirection.y = 0;
            // An unchanged position would give a zero look vector, so the rotation is kept as it
            // is.
            if (! pos.Equals (this.transform.position)) {
                this.transform.rotation = Quaternion.LookRotation (movementDirection);
            }
            this.transform.position = pos;
        }

        public override void LateUpdate() {
            // LateUpdate runs after Unity applies the frame's animation, so this write overrides
            // any position the stop clip sets.
            if (_animationState == MoveAnimationState.STOP && this.animation.IsPlaying (this.animation.gameObject.name + "@anhalten")) {
                // ensure that the position doesn't change after stopping (e.g. wind_w animation on ground)
                transform.position = _targetPosition;
            }
        }

        public override void Finish() {
            base.Finish();
            // This is called once per below-bridge hex, but each call removes all of this unit's
            // fade sources.
            for (int i = 0; i < this.pathHexes.Length; i++) {
                if (pathBelowBridges[i]) this._ctrl.Manager.RemoveStaticFadeSources(_ctrl);
            }

            // basic clean up
            this.pathPositions = null;
            // Snaps to the untrimmed end hex center rather than the curve's last point.
            this.transform.position = _targetPosition;

            this.Done = true;

            foreach (Transform childTransform in transform) {
                if (childTransform.gameObject.CompareTag ("TrailFX")) {
                    childTransform.gameObject.GetComponent<ParticleSystem> ().enableEmission = false;
                    childTransform.gameObject.SetActive (false);
                }
            }
        }

        public override bool HideUnitHud {
            get {
                return true;
            }
        }
    }
}
