/*
 * Animation job that instantly snaps a transform to a stored position. Starting, insta-playing and
 * finishing all end the job at once, so its per-frame updates do nothing.
 */
using UnityEngine;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Unity.Units;

namespace GalsaNia.BW.Game.Unity.Components
{
    public class PositionJob : AnimationJob
    {
        Transform _transform;
        Vector3 _pos;

        public PositionJob(Transform trx, Vector3 position)
        {
            _pos = position;
            _transform = trx;
            // Marked insta-playable because playing it takes no time.
            CanInstaPlay = true;
            Done = false;
        }

        public override void Start(UnitController controller)
        {
            Finish();
        }

        public override void InstaPlay()
        {
            Finish();
        }

        public override void Update()
        {

        }

        public override void LateUpdate()
        {
            
        }

        public override void Finish()
        {
            _transform.position = _pos;
            Done = true;
        }
    }
}
