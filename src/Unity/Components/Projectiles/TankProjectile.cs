/*
 * Flies a projectile to TargetPosition, straight or along a spline through a raised midpoint, then
 * spawns the explosion and returns the trail to the pool.
 */
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components.Projectiles
{
	public class TankProjectile : Projectile
	{
		public bool straight = true;

		float _dist;
		Vector3 _dir;

		public string TrailName;
		GameObject Trail;

		public string ExplosionName;
		public GameObject effectExplosion;

		Vector3[] _pathPositions;

		public override void Init ()
		{
			Done = false;
			var pos = transform.position;
			_dir = TargetPosition - pos;
			_dist = _dir.magnitude;
			_dir.Normalize();

			Time = 0;

			_pathPositions = new Vector3[3];
			_pathPositions[0] = pos;
			// The midpoint is lifted by 0.8 times the distance: for a 10-unit shot it sits 5 along
			// and 8 up.
			_pathPositions[1] = pos + _dir * _dist * 0.5f +  new Vector3(0, _dist * 0.8f, 0);
			_pathPositions[2] = TargetPosition;


			Trail = FXPool.SpawnTrail(TrailName, transform);
		}

		public override void Reset ()
		{
			base.Reset ();
		}

		public void Update()
		{
			if (Done)
				return;

            // Time runs from 0 to 1 over the distance, so a 10-unit shot at Speed 20 lands after
            // 0.5 seconds.
            Time += UnityEngine.Time.deltaTime * Speed / _dist;

			if (Time < 0)
				return;

			if (Time > 1.0f)
			{
				if (ExplosionName != "")
					FXPool.SpawnEffect(ExplosionName, TargetPosition + new Vector3(0,0.1f,0), 5);

				if (Trail)
				{
					// Reparented to the pool before release, so the trail no longer follows this
					// projectile.
					Trail.transform.parent = FXPool.Transform;
					FXPool.Release(Trail,3);
					Trail = null;
				}
				
				Done = true;
			}			
			else
			{
				var oldPos = transform.position;

				Vector3 newPos;
				if (straight) {
					newPos = Vector3.Lerp (_pathPositions [0], _pathPositions [2], Time);
				} else {
					newPos = Spline.Interp(_pathPositions, Time, EasingType.Quadratic, true, false);
				}
				this.transform.position = newPos;
				this.transform.rotation = Quaternion.LookRotation(newPos - oldPos);
			}
		}
	}
}
