/*
 * Flies a rocket along a three-point arcing spline from its spawn point to TargetPosition, then
 * spawns an explosion and returns its trail to the pool. Init builds the path once per activation.
 * Update advances Time as a fraction of the path, and a negative Time delays launch. Past 1 it
 * finishes and sets Done, so later frames do nothing.
 */
#region Imports

using UnityEngine;

#endregion

namespace GalsaNia.BW.Game.Unity.Components.Projectiles
{
    public class RocketProjectile : Projectile
    {
        #region Fields

        private Vector3 _startPosition;
        private float _dist;
        private Vector3 _dir;
        private float _horizontalOffset;
        private Vector3[] _pathPositions;

        #endregion

        #region Assignments in the Inspector

        public string effectExplosionName;
        public string trailName;
        public float randomness = 1;

        #endregion

        private GameObject trail;

        /// <summary>
        /// Called when this instance is activated.
        /// </summary>
        public override void Init()
        {
            Done = false;
            _startPosition = transform.position;
            _dir = TargetPosition - _startPosition;
            _dist = _dir.magnitude;
            _dir.Normalize();
            // With randomness 1, Random.value in [0,1] gives an offset in [-0.25, 0.25]; with
            // randomness 0 it is always -0.25.
            _horizontalOffset = (Random.value * randomness - 0.5f) * 0.5f;
            _pathPositions = new Vector3[3];
            _pathPositions[0] = _startPosition;
            // The midpoint lies halfway along the line, raised by 30% of the distance, and shifted
            // along (dir.z, 0, -dir.x), which is horizontal and perpendicular to dir; a 10-unit
            // shot peaks 3 units up.
            _pathPositions[1] = _startPosition + _dir * _dist * 0.5f
                                + new Vector3(0, _dist * 0.3f, 0)
                                + new Vector3(_dir.z, 0, -1 * _dir.x) * _dist * _horizontalOffset;
            _pathPositions[2] = TargetPosition;
            trail = FXPool.SpawnTrail(trailName, transform);
        }

        /// <summary>
        /// Called when this instance is deactivated.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
        }

        public void Update()
        {
            if (Done)
                return;
            // Dividing by _dist turns Speed into world units per second, so Speed 20 over 10 units
            // finishes in 0.5 s.
            Time += UnityEngine.Time.deltaTime * Speed / _dist;
            if (Time < 0) // not active yet
                return;
            if (Time > 1) // Done
            {
                FXPool.SpawnEffect(effectExplosionName, TargetPosition + new Vector3(0, 0.1f, 0), 5f);
                var t = trail.GetComponent<TrailRenderer>();
                t.time *= _dist / Speed;
                // The trail is reparented to the pool before this object is deactivated, because
                // deactivating a parent also deactivates its children.
                trail.transform.parent = FXPool.Transform;
                FXPool.Release(trail, 3f);
                trail = null;
                gameObject.SetActive(false);
                Done = true;
                return;
            }
            var oldPos = transform.position;
            var newPos = Spline.Interp(_pathPositions, Time, EasingType.Quadratic, true, false);
            transform.position = newPos;
            transform.rotation = Quaternion.LookRotation(newPos - oldPos);
        }
    }
}
