// Stand-in for the Unity engine API (only what the game calls); draws and sounds nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name = "";

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.gameObjectRef, null) ? c.gameObjectRef.name : _name; }
            set
            {
                if (this is Component c && !ReferenceEquals(c.gameObjectRef, null)) c.gameObjectRef.name = value;
                else _name = value ?? "";
            }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            Object o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            // An object that is neither a GameObject nor a Component gets its flag set at once, so
            // it compares equal to null straight away. Unity instead delays the actual destruction
            // until after the current Update loop.
            if (obj is GameObject go) Engine.DestroyGameObject(go);
            else if (obj is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
            else if (obj is Component c) Engine.DestroyComponent(c);
            else obj.destroyed = true;
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, where this call marks the target so that it survives
        /// the loading of a new scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return Engine.CloneGameObject(go);
            if (original is Component c)
            {
                int index = c.gameObjectRef.components.IndexOf(c);
                GameObject clone = Engine.CloneGameObject(c.gameObjectRef);
                return clone.components[index];
            }
            Object copy = original.ShallowCopy();
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                Engine.CallMessage(copy, "Awake");
                Engine.CallMessage(copy, "OnEnable");
            }
            return copy;
        }

        public static Object FindObjectOfType(Type type) { return Engine.FindObjectOfType(type); }

        // Copy used by Instantiate; types holding collections copy them too.
        internal virtual Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject { get { return gameObjectRef; } }
        public Transform transform { get { return gameObjectRef == null ? null : gameObjectRef.transform; } }

        public string tag
        {
            get { return gameObjectRef.tag; }
            set { gameObjectRef.tag = value; }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public T GetComponent<T>() where T : Component { return gameObjectRef.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return gameObjectRef.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return gameObjectRef.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
        public bool CompareTag(string tag) { return gameObjectRef.CompareTag(tag); }

        // Calls the named method (private ones too) on every MonoBehaviour of the GameObject.
        public void SendMessage(string methodName, object value) { Engine.SendMessage(gameObjectRef, methodName, value); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && !destroyed && gameObjectRef != null && gameObjectRef.activeInHierarchy && mb.awoken)
                    Engine.CallMessage(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            Engine.CallMessage(instance, "Awake");
            Engine.CallMessage(instance, "OnEnable");
            return instance;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        private string _tag = "Untagged";
        private Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            Engine.Register(this);
            if (withTransform) AddComponentInternal(typeof(Transform));
        }

        public Transform transform
        {
            get
            {
                if (ReferenceEquals(_transform, null) || _transform.destroyed) _transform = (Transform)components.Find(c => c is Transform);
                return _transform;
            }
        }

        public GameObject gameObject { get { return this; } }

        public string tag
        {
            get { return _tag; }
            // This stub stores any string and turns null into "Untagged", while Unity rejects a
            // tag that is not defined in the project's tag list.
            set { _tag = value ?? "Untagged"; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelf) return false;
                Transform p = transform == null ? null : transform.parentRef;
                return ReferenceEquals(p, null) || p.gameObjectRef.activeInHierarchy;
            }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool before = activeInHierarchy;
            activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after) Engine.ActivationChanged(this, after);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponentInternal(typeof(T)); }

        internal Component AddComponentInternal(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = this;
            components.Add(c);
            Engine.Register(c);
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.Awaken(mb);
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            if (!activeInHierarchy) return null;
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.children)
            {
                T found = child.gameObjectRef.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> result = new List<T>();
            Collect(this, result, includeInactive);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> result, bool includeInactive) where T : Component
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (!c.destroyed && c is T t) result.Add(t);
            foreach (Transform child in go.transform.children) Collect(child.gameObjectRef, result, includeInactive);
        }

        /// <summary>
        /// This stub does a plain string comparison, while Unity also reports an error when the tag
        /// is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return _tag == tag; }

        public static GameObject FindGameObjectWithTag(string tag) { return Engine.FindGameObjectWithTag(tag); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue = Vector3.zero;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;

        public Transform parent
        {
            get { return parentRef; }
            set
            {
                if (ReferenceEquals(value, parentRef)) return;
                for (Transform p = value; !ReferenceEquals(p, null); p = p.parentRef)
                    if (ReferenceEquals(p, this)) return;
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                if (!ReferenceEquals(parentRef, null)) parentRef.children.Remove(this);
                parentRef = value;
                if (!ReferenceEquals(value, null)) value.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
                Vector3 ps = ReferenceEquals(parentRef, null) ? Vector3.one : parentRef.lossyScale;
                localScaleValue = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = Quaternion.Normalize(value); }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(parentRef, null) ? localPositionValue : parentRef.TransformPoint(localPositionValue); }
            set { localPositionValue = ReferenceEquals(parentRef, null) ? value : parentRef.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(parentRef, null) ? localRotationValue : parentRef.rotation * localRotationValue; }
            set { localRotation = ReferenceEquals(parentRef, null) ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        /// <summary>
        /// Internal in this stub, whereas Unity exposes lossyScale to scripts as a public read-only
        /// property.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return ReferenceEquals(parentRef, null) ? localScaleValue : Vector3.Scale(parentRef.lossyScale, localScaleValue); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public int childCount { get { return children.Count; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);
                return ReferenceEquals(parentRef, null) ? local : parentRef.localToWorldMatrix * local;
            }
        }

        public Transform GetChild(int index) { return children[index]; }

        // A child by name; "a/b" walks down the path.
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                    if (child.name == part) { next = child; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = localRotationValue * Vector3.Scale(localScaleValue, position) + localPositionValue;
            return ReferenceEquals(parentRef, null) ? p : parentRef.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = ReferenceEquals(parentRef, null) ? position : parentRef.InverseTransformPoint(position);
            p = Quaternion.Inverse(localRotationValue) * (p - localPositionValue);
            return new Vector3(Div(p.x, localScaleValue.x), Div(p.y, localScaleValue.y), Div(p.z, localScaleValue.z));
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.World ? translation : TransformDirection(translation));
        }

        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRotationValue * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        // The old call: angle in radians, about a world axis through the transform's position.
        public void RotateAround(Vector3 axis, float angle)
        {
            rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
    }
}
