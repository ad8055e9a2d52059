/*
 * Swaps a unit for its wreck: Start activates each direct child tagged Wreck and deactivates each
 * one tagged Unit. The first Update after that marks the job done, so it lasts a single update.
 */
using UnityEngine;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Unity.Components;

namespace GalsaNia.BW.Game.Unity.Units
{
    public class ExplodeAnimationJob : AnimationJob
    {
        Transform transform;

        public ExplodeAnimationJob(Transform transform)
        {
            this.transform = transform;
        }

        public override void Start(UnitController controller)
        {
            // Only direct children of the transform are visited; children with other tags are left
            // as they are.
            foreach (Transform c in transform) {
                if (c.gameObject.CompareTag("Wreck")) {
                    // Show Wreckage
                    c.gameObject.SetActive(true);
                } else if (c.gameObject.CompareTag("Unit")) {
                    // Hide Unit
                    c.gameObject.SetActive(false);
                }
            }
        }

        public override void Update()
        {
            if (!Done)
                Finish();
        }

        public override void LateUpdate()
        {
        }

        public override void Finish()
        {
            Done = true;
        }
    }
}
