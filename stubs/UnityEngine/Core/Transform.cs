// Stand-in for the Unity engine (headless): Transform hierarchy (local/world pose, parenting, sibling order) and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos, localScl = Vector3.one;
        internal Quaternion localRot = Quaternion.identity;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = Quaternion.Normalize(value); }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = Quaternion.Normalize(parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = localPos + localRot * Vector3.Scale(localScl, p);
            return parentT == null ? q : parentT.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(localRot) * (p - localPos), localScl);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public void Rotate(Vector3 eulers, Space space = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (space == Space.Self) localRotation = localRot * q; else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space space = Space.Self) => Rotate(new Vector3(x, y, z), space);
        public void Rotate(Vector3 axis, float angle, Space space = Space.Self)
        {
            if (space == Space.Self) localRotation = localRot * Quaternion.AngleAxis(angle, axis); else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void LookAt(Vector3 target) => LookAt(target, Vector3.up);
        public void LookAt(Vector3 target, Vector3 worldUp) { var d = target - position; if (d.sqrMagnitude > 1E-10f) rotation = Quaternion.LookRotation(d, worldUp); }
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p != null && p.destroyed) p = null;
            if (p == parentT || (p != null && p.IsChildOf(this))) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            bool wasActive = go.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this); else Engine.RemoveRoot(go);
            parentT = p;
            if (p != null) { p.children.Add(this); if (p.go.sceneD != go.sceneD || p.go.isAsset != go.isAsset) SetScene(p.go.sceneD, p.go.isAsset); }
            else Engine.AddRoot(go);
            if (worldPositionStays)
            {
                localPos = p == null ? wp : p.InverseTransformPoint(wp);
                localRot = Quaternion.Normalize(p == null ? wr : Quaternion.Inverse(p.rotation) * wr);
                localScl = p == null ? ws : Div(ws, p.lossyScale);
            }
            if (wasActive != go.activeInHierarchy) Engine.Sync(go, true);
        }
        internal void SetScene(SceneManagement.SceneData s, bool asset)
        {
            go.sceneD = s; go.isAsset = asset;
            foreach (var c in children) c.SetScene(s, asset);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT == null) { var l = Engine.RootList(go); if (l.Remove(go)) l.Insert(Math.Clamp(index, 0, l.Count), go); return; }
            var ch = parentT.children; ch.Remove(this); ch.Insert(Math.Clamp(index, 0, ch.Count), this);
        }

        // Swaps this Transform for a RectTransform on the same object (AddComponent<RectTransform>).
        internal void ReplaceWith(Transform n)
        {
            n.go = go; n.localPos = localPos; n.localRot = localRot; n.localScl = localScl; n.parentT = parentT;
            n.children.AddRange(children);
            foreach (var c in children) c.parentT = n;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = n;
            go.comps[go.comps.IndexOf(this)] = n; go.tr = n;
            children.Clear(); destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// No layout is computed: anchors, pivot and sizeDelta are plain fields, and
        /// anchoredPosition reads and writes the local x and y directly, while Unity measures
        /// anchoredPosition from the anchor reference point and pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => new Vector2(localPos.x, localPos.y); set => localPos = new Vector3(value.x, value.y, localPos.z); }
    }
}
