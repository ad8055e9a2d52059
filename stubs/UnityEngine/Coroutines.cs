// Stand-in for the Unity engine API (only what the game calls); draws and sounds nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        internal int lastFrame;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _waitingOn;
        private float _resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        // Whether what the last yield waits for has come: a frame, game time, a WWW, another coroutine.
        internal bool Ready()
        {
            if (_waitingOn is WaitForSeconds) return Time.time >= _resumeAt;
            if (_waitingOn is WWW www) return www.isDone;
            if (_waitingOn is Coroutine other) return other.done;
            return true;
        }

        // Runs the routine up to its next yield; a yielded IEnumerator runs nested until it ends.
        internal void Advance()
        {
            lastFrame = Time.frameCount;
            while (!done)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e.ToString());
                    done = true;
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) done = true;
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _waitingOn = yielded;
                if (yielded is WaitForSeconds wait) _resumeAt = Time.time + wait.seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
