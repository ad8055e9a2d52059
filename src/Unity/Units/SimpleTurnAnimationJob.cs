/*
 * Turns a transform to face a target point, or to face directly away from it when forward is
 * false. Start must run before Update because it computes the target rotation, and the first
 * constructor also moves the transform to a given position first. Update then rotates at 360
 * degrees per second until the rotation is less than one step from the target. Finish, reached by
 * instant turns, by the last step or by an outside call, snaps the rotation to the target and
 * marks the job Done.
 */
using System;
using UnityEngine;
using GalsaNia.BW.Game.Unity.Components;

namespace GalsaNia.BW.Game.Unity.Units {
    public class SimpleTurnAnimationJob : AnimationJob {
        public SimpleTurnAnimationJob(Transform transform, Vector3 position, Vector3 target, Boolean forward, Boolean instantTurn) {
            this.transform = transform;
            _instantTurn = instantTurn;
            _targetPosition = target;
            _selfPosition = position;
            _forcePosition = true;
            _forward = forward;
        }
        
        public SimpleTurnAnimationJob(Transform transform, Vector3 target, Boolean forward, Boolean instantTurn) {
            this.transform = transform;
            _instantTurn = instantTurn;
            _targetPosition = target;
            _forward = forward;
        }
        
        public override void Start(UnitController controller) {
            // Only the constructor that takes a position sets this flag, so the other constructor
            // turns the transform from wherever it already stands.
            if (_forcePosition)
                transform.position = _selfPosition;
            // Backward mode looks along the vector from the target to the transform, so the
            // transform ends up with its back to the target.
            if (_forward)
                _targetRotation = Quaternion.LookRotation(_targetPosition - transform.position);
            else
                _targetRotation = Quaternion.LookRotation(transform.position - _targetPosition);
            // Finish snaps and sets Done at once, so a later Update returns immediately.
            if (_instantTurn) {
                Finish();
            }
            _angle = Quaternion.Angle(transform.rotation, _targetRotation);
        }
        
        public override void Update() {
            if (Done)
                return;
            // The turn speed does not depend on frame rate: at 60 fps each frame turns 6 degrees,
            // so a 90 degree turn takes 15 frames.
            float deltaAngle = 360 * Time.deltaTime;
            Quaternion rotation = transform.rotation;
            float distance = Quaternion.Angle(rotation, _targetRotation);
            // Once the remaining angle is smaller than one step, the job ends through Finish,
            // which sets the exact rotation and Done.
            if (distance < deltaAngle) {
                Finish();
            }
            else {
                transform.rotation = Quaternion.RotateTowards(rotation, _targetRotation, deltaAngle);
            }
        }
        
        public override void LateUpdate() {
        }
        
        public override void Finish() {
            transform.rotation = _targetRotation;
            Done = true;
        }
        
        private Transform transform;
        
        private bool _instantTurn;
        
        private Vector3 _selfPosition;

        private Vector3 _targetPosition;
        
        private Quaternion _targetRotation;
        
        private float _angle;
        
        private bool _forcePosition = false;

        private bool _forward = true;
    }
}
