// Stand-in for the Unity engine API (only what the game calls); draws and sounds nothing.

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name) { this.name = name; }

        public float length { get { return 0f; } }
    }

    // Keeps its settings; a sound ends the moment it starts, so isPlaying stays false.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool isPlaying { get { return false; } }

        public void Play() { time = 0f; }
        public void Stop() { time = 0f; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
