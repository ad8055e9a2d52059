/*
 * Moves and turns a transform from the pose it has when Start runs to TargetPosition and
 * TargetRotation, with t as elapsed time over duration: position is interpolated linearly and
 * rotation by slerp. The targets are read on every Update, so changing them mid-run redirects the
 * motion. Finish, and InstaPlay through it, snaps the transform exactly to the targets.
 */
using GalsaNia.BW.Game.Unity.Components;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Units
{
    /// <summary>
    /// Slides and turns the transform from where it stands to TargetPosition and TargetRotation
    /// in the given number of seconds.
    /// </summary>
    public class SimpleMoveTurnAnimationJob : AnimationJob
    {
        private readonly Transform _transform;
        private readonly float _duration;
        private Vector3 _startPosition;
        private Quaternion _startRotation;
        private float _time;

        public SimpleMoveTurnAnimationJob(Transform transform, float duration)
        {
            _transform = transform;
            _duration = duration;
            CanInstaPlay = true;
        }

        public Vector3 TargetPosition { get; set; }
        public Quaternion TargetRotation { get; set; }

        public override void Start(UnitController controller)
        {
            // The start pose is taken here, not in the constructor, so the move begins from
            // wherever the transform is when the job starts.
            _startPosition = _transform.position;
            _startRotation = _transform.rotation;
            _time = 0;
        }

        public override void Update()
        {
            if (Done)
                return;
            _time += Time.deltaTime;
            // With a duration of 0.5 and frames of 0.2 s, t goes 0.4, then 0.8, and the third
            // frame (0.6) finishes. A zero duration finishes on the first Update, before any
            // division.
            if (_time >= _duration)
            {
                Finish();
                return;
            }
            float t = _time / _duration;
            _transform.position = Vector3.Lerp(_startPosition, TargetPosition, t);
            _transform.rotation = Quaternion.Slerp(_startRotation, TargetRotation, t);
        }

        public override void LateUpdate()
        {
        }

        public override void InstaPlay()
        {
            Finish();
        }

        public override void Finish()
        {
            _transform.position = TargetPosition;
            _transform.rotation = TargetRotation;
            Done = true;
        }
    }
}
