// Stand-in for the Unity engine API (only what the game calls); draws and sounds nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopAll = 4
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
        BasedOnRenderers = 1
    }

    public class TrackedReference
    {
        internal TrackedReference() { }

        public static bool operator ==(TrackedReference x, TrackedReference y) { return ReferenceEquals(x, y); }
        public static bool operator !=(TrackedReference x, TrackedReference y) { return !ReferenceEquals(x, y); }
        public static implicit operator bool(TrackedReference exists) { return !ReferenceEquals(exists, null); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
    }

    public sealed class AnimationClip : Object
    {
        internal AnimationClip(string name) { this.name = name; }
    }

    public sealed class AnimationState : TrackedReference
    {
        internal AnimationState() { }

        public bool enabled { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public float normalizedTime { get; set; }
        public float length { get { return 0f; } }
    }

    // No clips exist here: states look up as null and nothing is ever playing.
    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name] { get { return _states.TryGetValue(name, out AnimationState s) ? s : null; } }
        public bool isPlaying { get { return false; } }
        public AnimationCullingType cullingType { get; set; } = AnimationCullingType.BasedOnRenderers;

        public bool Play() { return false; }
        public bool Play(string animation) { return _states.ContainsKey(animation); }
        public bool Play(string animation, PlayMode mode) { return _states.ContainsKey(animation); }
        public bool IsPlaying(string name) { return false; }
        public AnimationClip GetClip(string name) { return null; }
        public void Stop() { }
        public void Rewind() { }
        public void Sample() { }
    }

    public sealed class Animator : Behaviour
    {
    }

    public struct Keyframe
    {
        internal float time, value, inTangent, outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }
    }

    // Hermite curve through its keys, held constant before the first and after the last.
    public sealed class AnimationCurve
    {
        private readonly Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            System.Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
        }

        public float Evaluate(float time)
        {
            if (_keys.Length == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[_keys.Length - 1].time) return _keys[_keys.Length - 1].value;
            int i = 0;
            while (time > _keys[i + 1].time) i++;
            Keyframe a = _keys[i], b = _keys[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }
}
