/*
 * Moves the camera from the pose it had at Start toward Target's position and facing, easing both
 * by the Fade curve each frame. Once scaled time passes one, it stops moving and IsDone reports
 * true.
 */
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    public class CutSceneCamera : MonoBehaviour
    {
        Vector3 _startPosition;
        Vector3 _startDirection;

        public Transform Target;
        public float Speed;

        public AnimationCurve Fade = new AnimationCurve( new Keyframe(0,0), new Keyframe(1,1));

        float _time;

        public void Start()
        {
            _startPosition = transform.position;
            _startDirection = transform.forward;

            _time = 0;
        }

        public void OnEnable()
        {
            // Restarts the move from the pose captured at Start; the done flag keeps whatever
            // value it already had.
            _time = 0;
        }

        public void LateUpdate()
        {            
            _time+=Time.deltaTime;           

            // With Speed 1, t reaches 1 after ten seconds (10 × 1 × 0.1); with Speed 2 it takes
            // five.
            float t = _time * Speed * 0.1f;

            if (t <= 1f)
            {
                transform.position = Vector3.Lerp(_startPosition, Target.position, Fade.Evaluate(t));
                Vector3 direction = Vector3.Slerp(_startDirection, Target.forward, Fade.Evaluate(t));
                // LookRotation keeps world up, so only the blended facing is copied from Target
                // and its roll is not.
                transform.rotation = Quaternion.LookRotation(direction);
            }
            else
                _done = true;
        }

        bool _done = false;
        public bool IsDone()
        {
            return _done;
        }
    }
}
