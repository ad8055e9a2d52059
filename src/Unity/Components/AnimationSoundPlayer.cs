using System;

namespace GalsaNia.BW.Game.Unity.Components
{
    public class AnimationSoundPlayer : UnityEngine.MonoBehaviour
    {
        public void PlayAnimationSound(UnityEngine.AnimationClip animationClip, bool loop) { throw new NotImplementedException(); }
        public void PlayAnimationSound(string animationName, bool loop) { throw new NotImplementedException(); }

        public void StopAnimationSound(UnityEngine.AnimationClip animationClip, float v) { throw new NotImplementedException(); }
    }
}
