using System;
using UnityEngine;


namespace GalsaNia.BW.Game.Unity.Units
{
    /// <summary>
    /// Turret animation job.
    /// Makes the turret rotate in the viewing direction
    /// </summary>
    class TurretAnimationJob : AnimationJob
    {
        /// <summary>
        /// Turret animation min.time.(sec)
        /// </summary>
        const float AnimMinTime = 0.5f;

        /// <summary>
        /// Turret animation max.time.(sec)
        /// </summary>
        const float AnimMaxTime = 1.0f;
        
        /// <summary>
        /// Turret animation skipping angle
        /// </summary>
        const int MinAnimatedAngle = 5;

        /// <summary>
        /// The turret transform.
        /// </summary>
        private readonly Transform _turretTransform;

        /// <summary>
        /// The global view target.
        /// </summary>
        private readonly Vector3 _globalViewTarget;

        /// <summary>
        /// The local forward.
        /// </summary>
        private readonly Vector3 _localForward;

        /// <summary>
        /// The target rotation.
        /// </summary>
        private Quaternion _targetRotation;

        /// <summary>
        /// The max time.
        /// </summary>
        private float _maxTime;

        /// <summary>
        /// The time.
        /// </summary>
        private float _time;


        /// <summary>
        /// Initializes a new instance of the <see cref="GalsaNia.BW.Game.Unity.Units.TurretAnimationJob"/> class.
        /// </summary>
        /// <param name="turretTransform">Turret transform.</param>
        /// <param name="globalViewTarget">Global view target.</param>
        public TurretAnimationJob( Transform turretTransform, Vector3 globalViewTarget, Vector3 localForward )
        {
            _turretTransform = turretTransform;
            // The height is dropped, so the turret only turns about the vertical axis.
            _globalViewTarget = new Vector3(globalViewTarget.x, 0, globalViewTarget.z);
            _localForward = localForward;
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        public override void Start( Components.UnitController controller )
        {
            var currentUnitTransform = controller.GetUnitGameObject().transform;
            if (currentUnitTransform.animation != null && currentUnitTransform.animation.isPlaying)
            {
                currentUnitTransform.animation.Rewind();
                currentUnitTransform.animation.Stop();
            }
            
            // calculate target rotation
            var localForward = _turretTransform.TransformDirection( _localForward );
            localForward = new Vector3( localForward.x, 0, localForward.z );
            var viewingVector =  _globalViewTarget -  new Vector3( _turretTransform.position.x, 0,  _turretTransform.position.z );
            
            // if vectors are opposite, use spec target rotation
            if( Math.Abs(Vector3.Angle( localForward, viewingVector ) - 180 ) < 1 )
                _targetRotation = Quaternion.Euler( 0.0f, 180, 0.0f );
            else
                _targetRotation = Quaternion.FromToRotation( localForward, viewingVector );
        
            // calculate time from angle
            float targetAngle = Quaternion.Angle( Quaternion.identity, _targetRotation );
            // Turns under 5 degrees snap at once; otherwise the time is 0.5 s plus up to 0.5 s,
            // for example 90 degrees gives 0.75 s.
            _maxTime = targetAngle < MinAnimatedAngle ? 0.0f : AnimMinTime + targetAngle * ( AnimMaxTime - AnimMinTime ) / 180.0f;
            // Turns the world-space delta into an absolute target by applying it on top of the
            // current turret rotation.
            _targetRotation *=  _turretTransform.rotation ;

            // stop animation
            if (_turretTransform.animation != null && _turretTransform.animation.isPlaying)
            {
                _turretTransform.animation.Rewind();
                _turretTransform.animation.Stop();
            }
        }
        
        /// <summary>
        /// Update this instance.
        /// </summary>
        public override void Update()
        {
            if( Done ) 
                return;
            
            _time += Time.deltaTime;
            // With _maxTime at 0 this finishes on the first frame, before any division by
            // _maxTime.
            if (_time >= _maxTime)
            {
                Finish();
            }
            else
                _turretTransform.rotation = Quaternion.Slerp( _turretTransform.rotation, _targetRotation, _time / _maxTime * 0.9f );
        }

        /// <summary>
        /// Late update.
        /// </summary>
        public override void LateUpdate( )
        {
        }

        /// <summary>
        /// Finish this instance.
        /// </summary>
        public override void Finish()
        {
             // Snaps to the exact target, because the eased Slerp above never quite reaches it.
             _turretTransform.rotation = _targetRotation;
             Done = true;
        }
    }
}
