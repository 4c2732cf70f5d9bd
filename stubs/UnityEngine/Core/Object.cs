// Stand-in for the Unity engine (headless): Object, GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal bool destroyed;
        int id = NewId();
        static int NewId() => System.Threading.Interlocked.Increment(ref nextId);
        string objName = "";
        public virtual string name { get => objName; set => objName = value ?? ""; }
        internal void ResetIdentity() { id = NewId(); destroyed = false; }

        internal static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) { bool da = Dead(a), db = Dead(b); return da || db ? da && db : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => destroyed ? "null" : $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Cloner.Clone(original, parent, true, position, rotation);

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object { foreach (var o in FindObjectsOfType<T>(includeInactive)) return o; return null; }
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var r = new List<T>();
            foreach (var go in Engine.AllLive())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (go is T g) r.Add(g);
                foreach (var c in go.comps) if (c is T t) r.Add(t);
            }
            return r.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool activeSelfF = true, isAsset;
        internal SceneData sceneD;
        string tagF = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components) : this(name, components != null && Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t)), true)
        {
            if (components != null) foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool rect, bool register)
        {
            this.name = name;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this; comps.Add(tr);
            if (register) Engine.AddRoot(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfF;
        public bool activeInHierarchy => activeSelfF && !destroyed && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        /// <summary>
        /// Any non-empty string is stored as the tag in this stub, unlike Unity, which throws for a
        /// tag not defined in the project; null or empty becomes "Untagged" here.
        /// </summary>
        public string tag { get => tagF; set => tagF = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        /// <summary>
        /// Any int is kept as the layer here, unlike Unity, which rejects values outside 0 to 31
        /// with an error.
        /// </summary>
        public int layer { get; set; }
        public Scene scene => new Scene(sceneD);

        public void SetActive(bool value)
        {
            if (activeSelfF == value || destroyed) return;
            activeSelfF = value;
            Engine.Sync(this, true);
        }

        public static GameObject Find(string name) => Engine.FindActive(name);

        // Calls the method of that name (taking the value, or nothing) on every script of the object.
        public void SendMessage(string methodName, object value)
        {
            bool found = false;
            foreach (var c in comps.ToArray())
                if (c is MonoBehaviour && !c.destroyed && Engine.FindMethod(c.GetType(), methodName, value) is MethodInfo m)
                {
                    found = true;
                    Engine.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            if (!found) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var r = new List<T>(); foreach (var c in comps) if (c is T t) r.Add(t); return r.ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in comps) if (c is T t) results.Add(t); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { foreach (var t in GetComponentsInChildren<T>(includeInactive)) return t; return default; }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var r = new List<T>(); Collect(this, includeInactive, r); return r.ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); Collect(this, includeInactive, results); }
        static void Collect<T>(GameObject g, bool inactive, List<T> r)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.comps) if (c is T t) r.Add(t);
            foreach (var ch in g.tr.children) Collect(ch.go, inactive, r);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) tr.ReplaceWith(new RectTransform());
                return tr;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var comp = (Component)Activator.CreateInstance(type, true);
            Attach(comp);
            Engine.Sync(this, false);
            return comp;
        }
        internal void Attach(Component c) { c.go = this; comps.Add(c); Engine.Register(c); }

    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledCalled, started;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        internal virtual bool IsOn => true;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => go.GetComponents(results);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => go.GetComponentsInChildren(includeInactive, results);
    }

    public class Behaviour : Component
    {
        internal bool enabledF = true;
        public bool enabled
        {
            get => enabledF;
            set { if (enabledF == value) return; enabledF = value; if (go != null && !destroyed) Engine.Sync(go, false); }
        }
        public bool isActiveAndEnabled => enabledCalled;
        internal override bool IsOn => enabledF;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> routines = new List<Coroutine>();
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            var ie = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Coroutines.Start(this, ie, methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in routines.ToArray()) if (c.routine == routine) Coroutines.Stop(c); }
        public void StopCoroutine(string methodName) { foreach (var c in routines.ToArray()) if (c.methodName == methodName) Coroutines.Stop(c); }
        public void StopAllCoroutines() { foreach (var c in routines.ToArray()) Coroutines.Stop(c); }

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
    }
}
