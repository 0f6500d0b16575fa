// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour): identity,
// destruction that reads as null, Instantiate as a deep copy of the hierarchy, and the finds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public string name
        {
            get { return this is Component c && c.gameObject is GameObject g ? g.name : objectName; }
            set { if (this is Component c && c.gameObject is GameObject g) g.name = value; else objectName = value; }
        }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keptAcrossLoads = true;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, position, rotation, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject clone = Clone(original, out T result);
            clone.transform.SetParent(parent, false);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.Wake();
            return result;
        }
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            GameObject clone = Clone(original, out T result);
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            clone.transform.SetParent(parent, false);
            if (instantiateInWorldSpace)
            {
                clone.transform.position = source.transform.position;
                clone.transform.rotation = source.transform.rotation;
            }
            clone.Wake();
            return result;
        }

        static GameObject Clone<T>(T original, out T result) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneHierarchy(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component src) CopyFields(src, (Component)pair.Value, map);
            clone.name = source.name + "(Clone)";
            result = (T)map[original];
            return clone;
        }

        static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType() == typeof(RectTransform) ? new[] { typeof(RectTransform) } : new Type[0]);
            go.activeSelfValue = source.activeSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = go.AddComponentUnwoken(c.GetType());
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Transform child in source.transform.children.ToList())
                CloneHierarchy(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute))) || f.IsDefined(typeof(SerializeField), true);
                    if (!serialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        /// <summary>
        /// Only Unity objects, arrays and generic lists are remapped or copied. Any other reference
        /// value, such as a Gradient or another [Serializable] class instance, ends up shared by
        /// the original and the clone, whereas Unity's Instantiate gives the clone its own copy.
        /// Arrays and lists are new here, but the non-Object items in them are still shared.
        /// </summary>
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in PlayerLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.components)
                    if (c is T t && !c.destroyed) found.Add(t);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;
        [NonSerialized] internal bool keptAcrossLoads;
        [NonSerialized] internal readonly bool isAsset;
        [NonSerialized] internal bool woken;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = PlayerLoop.buildingAsset;
            woken = !isAsset && !PlayerLoop.buildingScene;
            Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(t);
            PlayerLoop.Register(this);
            foreach (Type c in components) if (c != typeof(RectTransform)) AddComponent(c);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return activeSelfValue && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        void Attach(Component c)
        {
            c.gameObjectRef = this;
            components.Add(c);
        }

        internal Component AddComponentUnwoken(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        public Component AddComponent(Type type)
        {
            Component c = AddComponentUnwoken(type);
            // A scene or prefab being built already holds what its components require.
            if (woken)
                foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (Type needed in req.types)
                        if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            if (woken && activeInHierarchy && c is Behaviour b) b.Activate();
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() { return transform.GetComponent<T>(); }
        public T[] GetComponents<T>() { return transform.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (!woken) return;
            if (!wasActive && activeInHierarchy) ActivateTree();
            else if (wasActive && !activeInHierarchy) DeactivateTree();
        }

        // Wakes this object and its children: Awake and OnEnable of each active behaviour, in order.
        internal void Wake()
        {
            foreach (GameObject go in transform.Tree().Select(t => t.gameObject)) go.woken = true;
            if (activeInHierarchy) ActivateTree();
        }

        internal void ActivateTree()
        {
            foreach (Transform t in transform.Tree().ToList())
                if (t.gameObject.activeInHierarchy && !t.destroyed)
                    foreach (Behaviour b in t.gameObject.components.OfType<Behaviour>().ToList()) b.Activate();
        }

        void DeactivateTree()
        {
            foreach (Transform t in transform.Tree().ToList())
                foreach (Behaviour b in t.gameObject.components.OfType<Behaviour>().ToList()) b.Deactivate();
        }

        /// <summary>
        /// Matches the whole name exactly, unlike Unity, which treats a name containing '/' as a
        /// path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return PlayerLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// Tags are not checked against a defined list, so an undefined tag gives null here, unlike
        /// Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return PlayerLoop.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectRef;
        public GameObject gameObject { get { return gameObjectRef; } }
        public Transform transform { get { return gameObjectRef.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>()
        {
            foreach (Component c in gameObject.components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public T[] GetComponents<T>() { return gameObject.components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>()
        {
            return transform.Tree().Where(t => t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.Where(c => !c.destroyed).OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] internal bool awoken, started, onEnableCalled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                if (value) Lifecycle.Call(this, "OnEnable"); else OnBecameDisabled();
                onEnableCalled = value;
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }

        internal void Activate()
        {
            if (destroyed) return;
            if (!awoken) { awoken = true; Lifecycle.Call(this, "Awake"); }
            if (m_Enabled && !onEnableCalled && gameObject.activeInHierarchy) { onEnableCalled = true; Lifecycle.Call(this, "OnEnable"); }
        }

        internal void Deactivate()
        {
            if (!onEnableCalled) return;
            onEnableCalled = false;
            OnBecameDisabled();
            if (this is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        void OnBecameDisabled() { Lifecycle.Call(this, "OnDisable"); }
    }
}
