/*
 * Base for unit animation jobs that drive the legacy Animation component of the unit's game
 * object. The constructor caches the controller's transform, that object's Animation and an
 * AnimationSoundPlayer found under the object's parent. Start makes the animation run even when
 * off screen, and Finish returns culling to renderer based, so a subclass override that skips the
 * base leaves culling as it was.
 */
using UnityEngine;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Unity.Components;

namespace GalsaNia.BW.Game.Unity.Units
{
    public abstract class LegacyAnimationJob : AnimationJob
    {
        Animation _anim;
        Transform _transform;
        AnimationSoundPlayer _animationSoundPlayer;

        protected Animation animation {
            get => _anim;
            private set => _anim = value;
        }
        protected Transform transform {
            get => _transform;
            private set => _transform = value;
        }
        protected AnimationSoundPlayer animationSoundPlayer {
            get => _animationSoundPlayer;
            private set => _animationSoundPlayer = value;
        }

        public LegacyAnimationJob(UnitController controller) : base ()
        {
            GameObject _go = controller.GetUnitGameObject();
            transform = controller.transform;
            animation = _go.animation;

            // GetComponentInChildren returns null when no such player exists under the parent, so
            // subclasses can see a null animationSoundPlayer.
            animationSoundPlayer = _go.transform.parent.GetComponentInChildren<AnimationSoundPlayer>();
        }

        public override void Start(UnitController controller)
        {
            if (animation != null)
                animation.cullingType = AnimationCullingType.AlwaysAnimate;
        }

        public override void Finish()
        {
            if (animation != null)
                animation.cullingType = AnimationCullingType.BasedOnRenderers;
        }
    }
}
