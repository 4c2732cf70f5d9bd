// Stand-in for the Unity engine (headless): Instantiate — deep copy of a GameObject tree with reference remapping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> core = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        internal static T Clone<T>(T original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) where T : Object
        {
            if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                // Objects that are neither a GameObject nor a Component get a shallow memberwise
                // copy, so reference fields such as lists stay shared with the original; Unity
                // copies serialized data and gives the clone lists of its own.
                var copy = (Object)memberwise.Invoke(original, null);
                copy.ResetIdentity();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Engine.suspend++;
            try
            {
                var root = CopyTree(src, map);
                Func<Object, Object> remap = o => (object)o != null && map.TryGetValue(o, out var r) ? r : o;
                foreach (var kv in map) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, remap);
                root.name = src.name + "(Clone)";
                if (parent != null && !parent.destroyed)
                {
                    root.tr.parentT = parent; parent.children.Add(root.tr);
                    root.tr.SetScene(parent.go.sceneD, parent.go.isAsset);
                    if (worldStays && pos == null) { root.tr.position = src.tr.position; root.tr.rotation = src.tr.rotation; }
                }
                else
                {
                    Engine.AddRoot(root);
                    if (src.tr.parentT != null) { root.tr.localPos = src.tr.position; root.tr.localRot = src.tr.rotation; root.tr.localScl = src.tr.lossyScale; }
                }
                if (pos != null) { root.tr.position = pos.Value; root.tr.rotation = rot.Value; }
                Engine.Sync(root, true);
            }
            finally { Engine.Resume(); }
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name, s.tr is RectTransform, false) { activeSelfF = s.activeSelfF, tag = s.tag, layer = s.layer };
            map[s] = g; map[s.tr] = g.tr;
            var st = s.tr; var t = g.tr;
            t.localPos = st.localPos; t.localRot = st.localRot; t.localScl = st.localScl;
            if (st is RectTransform sr && t is RectTransform r) { r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.sizeDelta = sr.sizeDelta; r.pivot = sr.pivot; }
            foreach (var c in s.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)n).enabledF = b.enabledF;
                g.Attach(n); map[c] = n;
            }
            foreach (var ch in st.children)
            {
                var cg = CopyTree(ch.go, map);
                cg.tr.parentT = t; t.children.Add(cg.tr);
            }
            return g;
        }

        static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var f)) return f;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !core.Contains(t); t = t.BaseType)
                    foreach (var fi in t.GetFields(Flags)) if (!fi.IsLiteral) list.Add(fi);
                return fieldCache[type] = list.ToArray();
            }
        }

        static void CopyFields(Component src, Component dst, Func<Object, Object> remap)
        {
            // Every instance field declared below the engine base classes is copied, private
            // non-serialized ones included; Unity's Instantiate copies serialized fields only.
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Remap(f.GetValue(src), remap));
        }

        static object Remap(object v, Func<Object, Object> remap)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return remap(o);
                case UnityEventBase e: return e.CloneRemapped(remap);
                case Array a:
                    var c = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < c.Length; i++) c.SetValue(Remap(c.GetValue(i), remap), i);
                    return c;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(Remap(x, remap));
                    return nl;
                default: return v;
            }
        }
    }
}
