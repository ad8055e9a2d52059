/*
 * Plays one clip repeatedly with a pause between plays, at a volume taken from the "Music" list
 * setting. InitializeComponent registers that setting, subscribes to its changes and finds or adds
 * an AudioSource. UpdateComponent runs a repeat timer down while nothing plays and calls playMusic
 * when it reaches zero. The change handler stops playback at "0%", zeroes the timer so the next
 * update starts a play, or applies the new volume to a clip that is already playing.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Game;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    [AddComponentMenu("GalsaNia/Battleworlds/Components/Background Music Component")]
    public class BackgroundMusicComponent : GameComponent
    {
        /// <summary>
        /// A label's index times 0.1 is the volume, e.g. "70%" is index 7, giving 0.7.
        /// </summary>
        private static List<string> volume = new List<string> { "0%", "10%", "20%", "30%", "40%", "50%", "60%", "70%", "80%", "90%", "100%" };

        public AudioClip MusicClip;
        public AudioSource AudioSource;
        public float RepeatDelay;

        private string _musicVolume;

        public override bool InitializeComponent()
        {
            if (!base.InitializeComponent())
                return false;
            GameApp.Settings.InitList("Music", "Game", volume, "50%").Changed += BackgroundMusicComponent_Changed;
            _musicVolume = GameApp.Settings.GetList("Music").Value;

            if (AudioSource == null)
                AudioSource = gameObject.audio;

            if (AudioSource == null)
            {
                AudioSource = gameObject.AddComponent<AudioSource>();
                AudioSource.playOnAwake = false;
            }

            return true;
        }

        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();

            if (AudioSource.isPlaying)
                AudioSource.Stop();

            GameApp.Settings.GetList("Music").Changed -= BackgroundMusicComponent_Changed;
        }

        private float _repeatTimer = 0f;
        private bool _musicDisabled = false;

        public override void UpdateComponent(float deltaTime)
        {
            base.UpdateComponent(deltaTime);

            // At "0%" the timer is frozen as well as playback.
            if (_musicVolume == "0%")
                return;

            // The timer only runs while silent, so RepeatDelay is the gap after a clip ends. Its
            // initial 0 makes the first update play at once.
            if (!AudioSource.isPlaying)
                _repeatTimer -= deltaTime;

            if (!AudioSource.isPlaying && _repeatTimer <= 0)
                playMusic();
        }

        private void playMusic()
        {
            if (_musicVolume == "0%" || _musicDisabled)
                return;

            AudioSource.clip = MusicClip;
            AudioSource.volume = volume.IndexOf(_musicVolume) * 0.1f;
            AudioSource.Play();

            _repeatTimer = RepeatDelay;
        }

        public void EnableMusic()
        {
            _musicDisabled = false;
        }

        /// <summary>
        /// EnableMusic only clears the flag, and playback resumes once the repeat timer has run
        /// out.
        /// </summary>
        public void DisableMusic()
        {
            _musicDisabled = true;

            if (AudioSource.isPlaying)
                AudioSource.Stop();
        }

        private void BackgroundMusicComponent_Changed(object sender, ValueChangedEventArgs<string> e)
        {
            _musicVolume = e.NewValue;

            if (AudioSource.isPlaying && _musicVolume == "0%")
                AudioSource.Stop();

            if (!AudioSource.isPlaying && _musicVolume != "0%")
            {
                // A zero timer makes the next UpdateComponent start the clip.
                _repeatTimer = 0;
            }

            if (AudioSource.isPlaying && e.OldValue != e.NewValue && e.NewValue != "0%")
            {
                AudioSource.volume = volume.IndexOf(_musicVolume) * 0.1f;
            }
        }
    }
}
