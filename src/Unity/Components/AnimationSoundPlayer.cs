using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// Plays the sound that goes with a unit animation on the AudioSource beside it. A sound
    /// belongs to the animation of the same name ("tank@attack"); animations without one stay
    /// silent.
    /// </summary>
    public class AnimationSoundPlayer : MonoBehaviour
    {
        public List<AudioClip> Sounds = new List<AudioClip>();

        public void PlayAnimationSound(AnimationClip animationClip, bool loop)
        {
            if (animationClip != null)
                PlayAnimationSound(animationClip.name, loop);
        }

        public void PlayAnimationSound(string animationName, bool loop)
        {
            AudioClip sound = Sounds.Find(each => each != null && each.name == animationName);
            if (sound == null)
                return;

            audio.Stop();
            audio.clip = sound;
            audio.loop = loop;
            audio.volume = SoundManagerComponent.GetVolumeByCategory(animationName.EndsWith("@attack")
                ? SoundManagerComponent.AudioCategories.SFX_Combat
                : SoundManagerComponent.AudioCategories.SFX_Movement);
            audio.Play();
        }

        /// <summary>
        /// Fades the animation's sound out over the given seconds, if it is the one playing.
        /// </summary>
        public void StopAnimationSound(AnimationClip animationClip, float fadeTime)
        {
            if (animationClip != null && audio.clip != null && audio.clip.name == animationClip.name)
                StartCoroutine(FadeOut(audio.clip, fadeTime));
        }

        private IEnumerator FadeOut(AudioClip clip, float fadeTime)
        {
            float startVolume = audio.volume;
            for (float t = 0; t < fadeTime && audio.clip == clip; t += Time.deltaTime)
            {
                audio.volume = startVolume * (1 - t / fadeTime);
                yield return 0;
            }
            if (audio.clip == clip)
                audio.Stop();
        }
    }
}
