// Stand-in for the Unity engine (headless): object registry, message dispatch, activation, Invoke and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class Messages
    {
        /// <summary>
        /// Only these nine messages are looked up and sent; Unity also sends others, such as
        /// OnCollisionEnter, OnTriggerEnter or OnApplicationPause, which components never receive
        /// in this stub.
        /// </summary>
        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        public bool Ticks => Start != null || Update != null || FixedUpdate != null || LateUpdate != null;
    }

    internal static class Engine
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        static readonly List<Component> ticking = new List<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object obj, float at)> timedDestroy = new List<(Object, float)>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<GameObject> pendingSync = new List<GameObject>();
        internal static int suspend;
        internal static SceneData building;

        sealed class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static void Reset()
        {
            ticking.Clear(); pendingDestroy.Clear(); timedDestroy.Clear(); invokes.Clear(); pendingSync.Clear();
            suspend = 0; building = null;
        }

        internal static Messages Msgs(Type t)
        {
            lock (cache)
            {
                if (cache.TryGetValue(t, out var m)) return m;
                m = new Messages
                {
                    Awake = FindMethod(t, "Awake"), OnEnable = FindMethod(t, "OnEnable"), Start = FindMethod(t, "Start"),
                    Update = FindMethod(t, "Update"), FixedUpdate = FindMethod(t, "FixedUpdate"), LateUpdate = FindMethod(t, "LateUpdate"),
                    OnDisable = FindMethod(t, "OnDisable"), OnDestroy = FindMethod(t, "OnDestroy"), OnApplicationQuit = FindMethod(t, "OnApplicationQuit"),
                };
                return cache[t] = m;
            }
        }

        // Most derived instance method of that name taking no parameters (or one matching `arg`), any visibility.
        internal static MethodInfo FindMethod(Type t, string name, object arg = null)
        {
            for (; t != null && t != typeof(Component); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg))) return m;
                }
            return null;
        }

        internal static object Call(object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Headless.LogException(e.InnerException ?? e); }
            catch (Exception e) { Headless.LogException(e); }
            return null;
        }

        internal static void Register(Component c) { if (Msgs(c.GetType()).Ticks) ticking.Add(c); }

        // Brings the components of `root` (and its subtree when deep) in line with their active/enabled state:
        // Awake for all newly active, then OnEnable/OnDisable; deactivated objects lose their coroutines.
        internal static void Sync(GameObject root, bool deep)
        {
            if (root.isAsset) return;
            if (suspend > 0) { if (!pendingSync.Contains(root)) pendingSync.Add(root); return; }
            var list = new List<GameObject>();
            Collect(root, deep, list);
            SyncAll(list);
        }
        static void Collect(GameObject g, bool deep, List<GameObject> list)
        {
            list.Add(g);
            if (deep) foreach (var c in g.tr.children) Collect(c.go, true, list);
        }
        static void SyncAll(List<GameObject> list)
        {
            // Every Awake in the batch runs before any OnEnable; Unity calls each component's
            // OnEnable right after its own Awake, so here an OnEnable can find Awake of later
            // components already done.
            foreach (var g in list)
            {
                if (g.destroyed || g.isAsset || !g.activeInHierarchy) continue;
                foreach (var c in g.comps.ToArray())
                    if (!c.awoken && !c.destroyed && c.go == g && g.activeInHierarchy) { c.awoken = true; Call(c, Msgs(c.GetType()).Awake); }
            }
            foreach (var g in list)
            {
                if (g.isAsset) continue;
                foreach (var c in g.comps.ToArray())
                {
                    if (c.destroyed || c.go != g) continue;
                    bool want = c.awoken && c.IsOn && g.activeInHierarchy;
                    if (want && !c.enabledCalled) { c.enabledCalled = true; Call(c, Msgs(c.GetType()).OnEnable); }
                    else if (!want && c.enabledCalled) { c.enabledCalled = false; Call(c, Msgs(c.GetType()).OnDisable); }
                    if (!g.activeInHierarchy && c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }
        internal static void Resume()
        {
            if (--suspend > 0 || pendingSync.Count == 0) return;
            var list = new List<GameObject>();
            foreach (var r in pendingSync.ToArray()) Collect(r, true, list);
            pendingSync.Clear();
            SyncAll(list.Distinct().ToList());
        }

        // ---- scene membership ----
        internal static void AddRoot(GameObject g)
        {
            if (g.isAsset) return;
            var s = g.sceneD != null && g.sceneD.loadedOrBuilding ? g.sceneD : building ?? SceneManager.TargetScene();
            g.tr.SetScene(s, false);
            s.roots.Add(g);
        }
        internal static void RemoveRoot(GameObject g) => g.sceneD?.roots.Remove(g);
        internal static List<GameObject> RootList(GameObject g) => g.sceneD?.roots ?? new List<GameObject>();

        internal static IEnumerable<SceneData> Scenes() => SceneManager.loaded;
        internal static List<GameObject> AllLive()
        {
            var r = new List<GameObject>();
            foreach (var s in Scenes()) foreach (var g in s.roots.ToArray()) Walk(g.tr, r);
            return r;
        }
        static void Walk(Transform t, List<GameObject> r) { if (t.destroyed) return; r.Add(t.go); foreach (var c in t.children) Walk(c, r); }

        internal static GameObject FindActive(string name)
        {
            if (name.Contains('/'))
            {
                var g = FindPath(name.TrimStart('/'));
                return g != null && g.activeInHierarchy ? g : null;
            }
            foreach (var s in Scenes()) foreach (var g in s.roots) { var f = FindIn(g.tr, name); if (f != null) return f; }
            return null;
        }
        static GameObject FindIn(Transform t, string name)
        {
            if (!t.go.activeSelfF) return null;
            if (t.go.name == name) return t.go;
            foreach (var c in t.children) { var f = FindIn(c, name); if (f != null) return f; }
            return null;
        }
        internal static GameObject FindPath(string path)
        {
            int i = path.IndexOf('/');
            string first = i < 0 ? path : path.Substring(0, i);
            foreach (var s in Scenes())
                foreach (var g in s.roots)
                    if (g.name == first)
                    {
                        var t = i < 0 ? g.tr : g.tr.Find(path.Substring(i + 1));
                        if (t != null) return t.go;
                    }
            return null;
        }

        // ---- frame phases ----
        internal static void StartPhase()
        {
            foreach (var c in ticking.ToArray())
                if (!c.started && c.enabledCalled && !c.destroyed)
                {
                    c.started = true;
                    var m = Msgs(c.GetType()).Start;
                    if (m != null && Call(c, m) is IEnumerator ie && c is MonoBehaviour mb) Coroutines.Start(mb, ie, null);
                }
        }
        internal static void Tick(Func<Messages, MethodInfo> pick)
        {
            bool compact = false;
            foreach (var c in ticking.ToArray())
            {
                if (c.destroyed) { compact = true; continue; }
                if (c.started && c.enabledCalled) { var m = pick(Msgs(c.GetType())); if (m != null) Call(c, m); }
            }
            if (compact) ticking.RemoveAll(c => c.destroyed);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat) =>
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Exists(i => i.owner == owner && i.method == method);
        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (Object.Dead(i.owner)) { invokes.Remove(i); continue; }
                if (Time.time < i.at) continue;
                if (i.repeat < 0f) invokes.Remove(i); else i.at += Math.Max(i.repeat, 0.0001f);
                var m = FindMethod(i.owner.GetType(), i.method);
                if (m == null) Debug.LogError($"Trying to Invoke method: {i.owner.GetType().Name}.{i.method} couldn't be called.");
                else Call(i.owner, m);
            }
        }

        // ---- destruction ----
        internal static void Destroy(Object o, float t)
        {
            if (Object.Dead(o)) return;
            if (t > 0f) timedDestroy.Add((o, Time.time + t));
            else if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
        }
        internal static void FlushDestroy()
        {
            foreach (var td in timedDestroy.ToArray()) if (Time.time >= td.at) { timedDestroy.Remove(td); Destroy(td.obj, 0f); }
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray(); pendingDestroy.Clear();
                foreach (var o in list) if (!o.destroyed) DestroyNow(o);
            }
        }
        internal static void DestroyNow(Object o)
        {
            switch (o)
            {
                case GameObject g:
                    var all = new List<GameObject>(); Collect(g, true, all);
                    foreach (var x in all) foreach (var c in x.comps.ToArray()) Disable(c);
                    foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c.awoken) { c.awoken = false; Call(c, Msgs(c.GetType()).OnDestroy); }
                    if (g.tr.parentT != null) g.tr.parentT.children.Remove(g.tr); else RemoveRoot(g);
                    foreach (var x in all) { x.destroyed = true; foreach (var c in x.comps) c.destroyed = true; }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    Disable(c);
                    if (c.awoken) { c.awoken = false; Call(c, Msgs(c.GetType()).OnDestroy); }
                    c.go?.comps.Remove(c);
                    c.destroyed = true;
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }
        static void Disable(Component c)
        {
            if (c.enabledCalled) { c.enabledCalled = false; Call(c, Msgs(c.GetType()).OnDisable); }
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        static bool quitting;
        internal static void Quit()
        {
            Headless.QuitRequested = true;
            if (quitting) return;
            quitting = true;
            foreach (var g in AllLive()) foreach (var c in g.comps.ToArray()) Call(c, Msgs(c.GetType()).OnApplicationQuit);
        }
        internal static void ResetQuit() => quitting = false;
    }
}
