// Stand-in for the Unity engine API (only what the game calls); draws and sounds nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    // The host's call into the stand-in: RunFrame runs a frame as the engine's player loop does.
    public static class Engine
    {
        private static readonly List<GameObject> GameObjects = new List<GameObject>();
        private static readonly List<Component> Components = new List<Component>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        private static readonly Dictionary<(Type, string), MethodInfo> MessageCache = new Dictionary<(Type, string), MethodInfo>();
        private static long _invokeSequence;

        private sealed class PendingInvoke
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public long Sequence;
        }

        // Advances Time, then Start (once), Update, due Invokes, coroutines and LateUpdate; closes the
        // frame's input.
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            GameObjects.RemoveAll(g => g.destroyed);
            Components.RemoveAll(c => c.destroyed);
            Behaviours.RemoveAll(b => b.destroyed);

            MonoBehaviour[] frame = Behaviours.ToArray();
            foreach (MonoBehaviour b in frame)
            {
                if (!b.started && b.awoken && IsActiveAndEnabled(b))
                {
                    b.started = true;
                    object result = CallMessage(b, "Start");
                    if (result is IEnumerator routine) StartCoroutine(b, routine);
                }
            }
            foreach (MonoBehaviour b in frame)
                if (b.started && IsActiveAndEnabled(b)) CallMessage(b, "Update");

            RunInvokes();
            StepCoroutines();

            foreach (MonoBehaviour b in frame)
                if (b.started && IsActiveAndEnabled(b)) CallMessage(b, "LateUpdate");
            Input.EndFrame();
        }

        private static bool IsActiveAndEnabled(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObjectRef != null && b.gameObjectRef.activeInHierarchy;
        }

        // ---- registry ----

        internal static void Register(GameObject go) { GameObjects.Add(go); }

        internal static void Register(Component c)
        {
            Components.Add(c);
            if (c is MonoBehaviour mb) Behaviours.Add(mb);
        }

        // A prefab loaded as an asset is no scene object: it gets no messages and is not found.
        internal static void Unregister(GameObject go)
        {
            GameObjects.Remove(go);
            foreach (Component c in go.components)
            {
                Components.Remove(c);
                if (c is MonoBehaviour mb) Behaviours.Remove(mb);
            }
            foreach (Transform child in go.transform.children) Unregister(child.gameObjectRef);
        }

        internal static Object FindObjectOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                foreach (GameObject go in GameObjects)
                    if (!go.destroyed && go.activeInHierarchy) return go;
                return null;
            }
            foreach (Component c in Components)
                if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObjectRef.activeInHierarchy) return c;
            return null;
        }

        internal static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in GameObjects)
                if (!go.destroyed && go.activeInHierarchy && go.CompareTag(tag)) return go;
            return null;
        }

        internal static Camera MainCamera()
        {
            foreach (Component c in Components)
                if (c is Camera cam && !cam.destroyed && cam.enabled && cam.gameObjectRef.activeInHierarchy && cam.CompareTag("MainCamera"))
                    return cam;
            return null;
        }

        // ---- life cycle ----

        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            CallMessage(mb, "Awake");
            if (!mb.destroyed && mb.enabled && mb.gameObjectRef.activeInHierarchy) CallMessage(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (nowActive)
                {
                    if (!mb.awoken) Awaken(mb);
                    else if (mb.enabled) CallMessage(mb, "OnEnable");
                }
                else
                {
                    if (mb.awoken && mb.enabled) CallMessage(mb, "OnDisable");
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObjectRef.activeSelf) ActivationChanged(child.gameObjectRef, nowActive);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            Transform t = go.transform;
            if (t != null)
            {
                foreach (Transform child in t.children.ToArray()) DestroyGameObject(child.gameObjectRef);
            }
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
            if (!ReferenceEquals(t, null) && !ReferenceEquals(t.parentRef, null)) t.parentRef.children.Remove(t);
            go.destroyed = true;
        }

        internal static void DestroyComponent(Component c) { DestroyComponent(c, c.gameObjectRef.activeInHierarchy); }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (active && mb.enabled) CallMessage(mb, "OnDisable");
                CallMessage(mb, "OnDestroy");
                StopCoroutines(mb);
            }
            c.destroyed = true;
            if (!(c is Transform)) c.gameObjectRef.components.Remove(c);
        }

        // ---- Instantiate ----

        internal static GameObject CloneGameObject(GameObject original)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clones = new List<Component>();
            GameObject root = CloneTree(original, null, map, clones);
            root.name = original.name + "(Clone)";
            Transform src = original.transform, dst = root.transform;
            dst.localPositionValue = src.position;
            dst.localRotationValue = src.rotation;
            dst.localScaleValue = src.localScaleValue;
            foreach (Component c in clones) RemapFields(c, map);
            foreach (Component c in clones)
                if (c is MonoBehaviour mb && !mb.destroyed && mb.gameObjectRef.activeInHierarchy) Awaken(mb);
            return root;
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> clones)
        {
            GameObject go = new GameObject(src.name, false);
            go.tag = src.tag;
            go.activeSelf = src.activeSelf;
            map[src] = go;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Component copy = (Component)c.ShallowCopy();
                copy.gameObjectRef = go;
                if (copy is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
                if (copy is Transform t)
                {
                    t.children = new List<Transform>();
                    t.parentRef = parent;
                    if (!ReferenceEquals(parent, null)) parent.children.Add(t);
                }
                go.components.Add(copy);
                Register(copy);
                map[c] = copy;
                clones.Add(copy);
            }
            foreach (Transform child in src.transform.children) CloneTree(child.gameObjectRef, go.transform, map, clones);
            return go;
        }

        // References into the cloned hierarchy point at the clones (fields, arrays and lists).
        private static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    if (value == null) continue;
                    if (value is Object o)
                    {
                        if (map.TryGetValue(o, out Object n)) f.SetValue(c, n);
                    }
                    else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object n)) copy.SetValue(n, i);
                        f.SetValue(c, copy);
                    }
                    else if (value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)
                             && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
                    {
                        IList list = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object e in (IList)value)
                            list.Add(e is Object eo && map.TryGetValue(eo, out Object n) ? n : e);
                        f.SetValue(c, list);
                    }
                }
            }
        }

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name + "/" + parameterCount);
            lock (MessageCache)
            {
                if (MessageCache.TryGetValue(key, out MethodInfo cached)) return cached;
                MethodInfo found = null;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition) { found = m; break; }
                    }
                }
                MessageCache[key] = found;
                return found;
            }
        }

        // Calls a parameterless message by name (private ones too); returns what it returns.
        internal static object CallMessage(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 0);
            if (m == null) return null;
            return Call(m, target, null);
        }

        private static object Call(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException != null ? e.InnerException.ToString() : e.ToString());
                return null;
            }
        }

        internal static void SendMessage(GameObject go, string methodName, object value)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    MethodInfo m = FindMethod(mb.GetType(), methodName, 1);
                    if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                    {
                        Call(m, mb, new[] { value });
                        received = true;
                        continue;
                    }
                    m = FindMethod(mb.GetType(), methodName, 0);
                    if (m != null)
                    {
                        Call(m, mb, null);
                        received = true;
                    }
                }
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float time)
        {
            Invokes.Add(new PendingInvoke { Owner = owner, Method = methodName, Due = Time.time + time, Sequence = _invokeSequence++ });
        }

        private static void RunInvokes()
        {
            List<PendingInvoke> due = Invokes.FindAll(i => i.Due <= Time.time);
            if (due.Count == 0) return;
            Invokes.RemoveAll(i => i.Due <= Time.time);
            due.Sort((a, b) => a.Due != b.Due ? a.Due.CompareTo(b.Due) : a.Sequence.CompareTo(b.Sequence));
            foreach (PendingInvoke i in due)
            {
                if (Object.IsNull(i.Owner)) continue;
                MethodInfo m = FindMethod(i.Owner.GetType(), i.Method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
                else Call(m, i.Owner, null);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (owner.gameObjectRef == null || !owner.gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            co.Advance();
            if (!co.done) Coroutines.Add(co);
            return co;
        }

        private static void StepCoroutines()
        {
            Coroutine[] running = Coroutines.ToArray();
            foreach (Coroutine co in running)
            {
                if (co.done) continue;
                if (Object.IsNull(co.owner) || !co.owner.gameObjectRef.activeInHierarchy) { co.done = true; continue; }
                if (co.lastFrame != Time.frameCount && co.Ready()) co.Advance();
            }
            Coroutines.RemoveAll(c => c.done);
        }

        private static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in Coroutines)
                if (ReferenceEquals(co.owner, owner)) co.done = true;
        }
    }

    public static class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)Clock.Elapsed.TotalSeconds; } }
        public static float timeSinceLevelLoad { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            timeSinceLevelLoad += dt;
            frameCount++;
        }
    }
}
