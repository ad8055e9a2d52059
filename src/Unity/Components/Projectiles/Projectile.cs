/*
 * Abstract base for a projectile that holds speed, elapsed time, a target position and a done
 * flag. Only subclasses can set Done, and Reset clears it and the time so the projectile can be
 * reused.
 */
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components.Projectiles
{
    public abstract class Projectile : MonoBehaviour
    {
        public float Speed;
        public float Time;
        Vector3 targetPosition;
        bool isDone;

        public abstract void Init();

        public Vector3 TargetPosition {
            get => targetPosition;
            set => targetPosition = value;
        }

        public bool Done {
            get => isDone;
            protected set => isDone = value;
        }

        public virtual void Reset() {
            Done = false;
            Time = 0;
        }
    }
}
