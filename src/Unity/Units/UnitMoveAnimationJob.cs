/*
 * Moves a unit along a path of hex scene positions frame by frame, accelerating toward a top speed
 * and braking before the end. The constructor resolves every path hex to a scene position and a
 * below-bridge flag, and SetSpeeds may then scale the top speed by path length. Start registers
 * bridge fade sources and either plays the start sound or jumps to the start index. Update
 * advances along the curve until the stop index or the path end, and Finish stops the sound,
 * places the unit on the last path position and marks the job Done.
 */
using System;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Unity.Components;
using GalsaNia.BW.Game.Unity.MathUtils;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Units
{
    public class UnitMoveAnimationJob : AnimationJob
    {
        protected Animation animation {get; private set;}
        protected Transform transform {get; private set;}

        protected AnimationSoundPlayer animationSoundPlayer {get; private set;}

        private UnityEngine.Vector3[] pathPositions;
        private bool[]    pathBelowBridges;
        private Hex[]     pathHexes;


        /// <summary>
        /// Curve parameter of the unit along pathPositions, from 0 at the start to 1 at the goal.
        /// </summary>
        private float animationValue = 0;

        private UnitController _ctrl = null;
        private int _lastPathIndex = 0;
        private int _startIndex = 0;
        private int _stopIndex = 0;

        private float _currentSpeed = 0;
        private bool _forward = true;

        /// <summary>
        /// Base and top speed, both scaled by sqrt(3); overwritten by SetSpeeds.
        /// </summary>
        public float _speed = 1 * Mathf.Sqrt(3);
        public float _maxSpeed = 2 * Mathf.Sqrt(3);

        public UnitMoveAnimationJob(UnitController ctrl, VisiblePath vPath, bool forward)
        {
            GameObject unit = ctrl.GetUnitGameObject();
            transform = ctrl.transform;
            animation = unit.animation;
            animationSoundPlayer = unit.transform.parent.GetComponentInChildren<AnimationSoundPlayer>();
            pathHexes = vPath.Path;
            animationValue = 0;
            _lastPathIndex = 0;
            _startIndex = vPath.StartIndex;
            _stopIndex = vPath.StopIndex;
            _ctrl = ctrl;
            _forward = forward;

            // Scene positions and below-bridge flags are computed once for every path hex.
            pathPositions = new Vector3[pathHexes.Length];
            pathBelowBridges = new bool[pathHexes.Length];
            for (int i = 0; i < pathHexes.Length; ++i)
                pathPositions[i] = _ctrl.Manager.GetScenePositionOfField(pathHexes, i, out pathBelowBridges[i], true);
        }

        public void SetSpeeds(float baseSpeed, float maxSpeed)
        {
            _speed = Mathf.Sqrt(3) * baseSpeed;
            // The top speed rises with path length. With baseSpeed 1, maxSpeed 3 and 5 positions,
            // the ramp is clamp01(2 * 2 / 10) = 0.4, so the top speed is sqrt(3) * 1.8. Paths of 3
            // or fewer positions stay at base speed; 8 or more reach maxSpeed.
            _maxSpeed = Mathf.Sqrt(3) * (baseSpeed + Mathf.Max(0, maxSpeed - baseSpeed) * Mathf.Clamp01(2 * (pathPositions.Length - 3) / 10.0f));
        }

        public override void Start(UnitController controller)
        {
            //add fadeout sources to make vehicles vanish under bridges
            for (int i = 0; i < pathHexes.Length; i++)
            {
                // Each below-bridge position becomes a fade source tied to this unit.
                if (pathBelowBridges[i]) _ctrl.Manager.AddStaticFadeSource(pathPositions[i], _ctrl);
            }
            _ctrl.Moving = true;
            // Start the trundle sound when the vehicle starts moving, but only if 
            // the vehicle is starting not from a stop but at the begin of its path.

            if (_startIndex == 0)
            {
                if (animationSoundPlayer != null && animation)
                {
                    animationSoundPlayer.PlayAnimationSound(animation.GetClip(animation.gameObject.name +"@anfahren"), false);
                }
                // Starting at the beginning of the path: from rest, with the start sound.
                _currentSpeed = 0.0f;
            }
            else
            {
                // Resuming mid-path: the curve parameter steps by 1/100 until the next vertex is
                // the start index, and the unit is placed there at speed _speed * sqrt(3). If no
                // step reaches that index, the loop ends at parameter 1.
                animationValue = 0.0f;
                int numSteps = 100;
                Vector3 v = transform.position;
                _currentSpeed = _speed * Mathf.Sqrt(3);
                for (int i = 0; i < numSteps; i++)
                {
                    animationValue += 1.0f / numSteps;
                    int nextVertex; //throwaway variable
                    v = Curve.Interp(pathPositions, animationValue, out nextVertex);
                    if (nextVertex == _startIndex)
                    {
                        break;
                    }

                }
                _lastPathIndex = _startIndex;
                transform.position = v;
            }
        }

        public override void Update()
        {
            int lastVertex;
            float distRemain;
            // The term 16 * a² * (1 - a)² is 0 at both ends and 1 at a = 0.5, adding the full gap
            // up to the top speed mid-path; at a = 0.25 it adds 0.5625 of the gap.
            float dAcc = (_maxSpeed - _speed) * 16 * animationValue * animationValue * (1 - animationValue) * (1 - animationValue); //accelerate unit in the middle (0 = start, 1 = goal)
            Vector3 nextPosition = Curve.MoveOnPath(pathPositions, transform.position, ref animationValue, out distRemain, out lastVertex, _currentSpeed + dAcc);
            float accRate = _maxSpeed * 1f;
            float decRate = accRate * 1f;
            // Braking distance is about v² / (2 * decel), using the smaller of the top speed and
            // next frame's speed. Inside that distance the unit slows, but never below 0.1, so it
            // still arrives.
            float dBreak = 0.5f * _currentSpeed * Mathf.Min(_maxSpeed, _currentSpeed + decRate * Time.deltaTime) / decRate;
            if (distRemain < dBreak)
            {
                _currentSpeed = Mathf.Max(0.1f, _currentSpeed - decRate * Time.deltaTime);
            }
            else if (_currentSpeed < _maxSpeed)
            {
                _currentSpeed = Mathf.Min(_maxSpeed, _currentSpeed + accRate * Time.deltaTime);
            }

            // set rotation
            if (!nextPosition.Equals(transform.position))
                transform.rotation = Quaternion.LookRotation(_forward ? (nextPosition - transform.position) : (transform.position - nextPosition));
            // The position is set after the rotation, because the rotation uses the old position
            // to get the direction of travel.
            transform.position = nextPosition;
            if (_lastPathIndex != lastVertex)
            {
                _lastPathIndex = lastVertex;
            }
            // Ends on reaching the stop index or when no distance remains.
            if (lastVertex == _stopIndex || distRemain == 0) Finish();
        }

        public override void LateUpdate()
        {
        }

        public override void Finish()
        {
            if (animationSoundPlayer != null && animation)
                animationSoundPlayer.StopAnimationSound(
                    animation.GetClip(animation.gameObject.name + "@anfahren"), 0.75f);

            _ctrl.Moving = false;
            // The unit is placed on the last path position before the position array is released
            // and the job is marked Done.
            UnityEngine.Vector3 lastPos = pathPositions[pathPositions.Length - 1];
            pathPositions = null;
            transform.position = lastPos;
            Done = true;
        }

        /// <summary>
        /// Asks for the unit HUD to be hidden during this job.
        /// </summary>
        public override bool HideUnitHud
        {
            get
            {
                return true;
            }
        }
    }
}
