/*
 * Moves a transform through scene positions worked out once from a visible path, starting at the
 * path's start index and heading for each later field in turn. Each Update turns speed times frame
 * time into a distance to cover, which may carry the car past several fields in one frame, and
 * turns the car along each step. Start must run before Update, since it places the car and sets
 * the next index. Finish clears the controller's Moving flag and snaps the car to the path's last
 * position.
 */
using System;
using GalsaNia.BW.Game.Unity.Components;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Units
{
    /// <summary>
    /// Drives a train car along its rail path hex by hex at a steady speed, facing along the track
    /// (backwards when the train is pushed), and leaves it on the path's last field.
    /// </summary>
    public class RailMoveAnimationJob : AnimationJob
    {
        private readonly Transform _transform;
        private readonly bool _forward;
        private readonly float _speed;
        private readonly Vector3[] _positions;
        private readonly int _startIndex;
        private int _nextIndex;
        private UnitController _controller;

        public RailMoveAnimationJob(Transform transform, VisiblePath vPath, UnitManagerComponent manager, bool forward, float speed, Guid movementId)
        {
            _transform = transform;
            _forward = forward;
            // Speeds are given in hex rows per second, as for the other move jobs.
            _speed = speed * Mathf.Sqrt(3);
            _startIndex = vPath.StartIndex;

            // One position per path index, including those before StartIndex, which the car never
            // visits.
            _positions = new Vector3[vPath.Path.Length];
            for (int i = 0; i < _positions.Length; i++)
            {
                bool belowBridge;
                _positions[i] = manager.GetScenePositionOfField(vPath.Path, i, out belowBridge, false);
            }
        }

        public override void Start(UnitController controller)
        {
            _controller = controller;
            _controller.Moving = true;
            _transform.position = _positions[_startIndex];
            _nextIndex = _startIndex + 1;
            // A path that starts on its last field finishes at once, leaving the car on that
            // field.
            if (_nextIndex >= _positions.Length)
                Finish();
        }

        public override void Update()
        {
            if (Done)
                return;
            float distance = _speed * Time.deltaTime;
            Vector3 position = _transform.position;
            // Distance left over after reaching a field goes on toward the next one: with 0.5 to
            // cover and 0.2 to the next field, that field is reached and 0.3 is spent toward the
            // one after.
            while (distance > 0 && _nextIndex < _positions.Length)
            {
                Vector3 target = _positions[_nextIndex];
                Vector3 step = target - position;
                // A zero-length step has no direction, so two coincident positions keep the
                // previous facing.
                if (step.magnitude > 0)
                    _transform.rotation = Quaternion.LookRotation(_forward ? step : position - target);
                if (step.magnitude > distance)
                {
                    position = Vector3.MoveTowards(position, target, distance);
                    distance = 0;
                }
                else
                {
                    distance -= step.magnitude;
                    position = target;
                    _nextIndex++;
                }
            }
            _transform.position = position;
            if (_nextIndex >= _positions.Length)
                Finish();
        }

        public override void LateUpdate()
        {
        }

        public override void Finish()
        {
            // Finish can run before Start, when no controller is set yet; then only the position
            // is snapped.
            if (_controller != null)
                _controller.Moving = false;
            _transform.position = _positions[_positions.Length - 1];
            Done = true;
        }
    }
}
