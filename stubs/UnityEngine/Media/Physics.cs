// Stand-in for the Unity engine (headless): colliders, character controller and Physics.Raycast over the enabled colliders
using System;

namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // World-space axis-aligned box (rotation ignored): the object's position and lossyScale times center/size.
        internal virtual void Box(out Vector3 c, out Vector3 half) => Scaled(Vector3.zero, Vector3.one, out c, out half);
        protected void Scaled(Vector3 center, Vector3 size, out Vector3 c, out Vector3 half)
        {
            Vector3 s = transform.lossyScale;
            c = transform.position + Vector3.Scale(center, s);
            half = Vector3.Scale(size, s) / 2;
            half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
        }

        // Distance along the ray to the surface; false when missed or when the origin is inside (as the engine does).
        internal virtual bool Intersect(Ray r, out float dist)
        {
            Box(out Vector3 c, out Vector3 h);
            Vector3 o = r.origin - c, d = r.direction;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            dist = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < -h[i] || o[i] > h[i]) return false; continue; }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (tmax < tmin || tmin < 0) return false;
            dist = tmin;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override void Box(out Vector3 c, out Vector3 half) => Scaled(center, size, out c, out half);
    }

    /// <summary>
    /// Has no mesh shape and is hit as the base unit box scaled by the object's lossyScale. Unity
    /// tests against the mesh itself.
    /// </summary>
    public class MeshCollider : Collider { }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal override bool Intersect(Ray r, out float dist)
        {
            Scaled(center, Vector3.zero, out Vector3 c, out _);
            Vector3 s = transform.lossyScale, o = r.origin - c;
            float rad = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            float b = Vector3.Dot(o, r.direction), cc = o.sqrMagnitude - rad * rad, disc = b * b - cc;
            bool hit = cc > 0 && disc >= 0 && b <= 0;
            dist = hit ? -b - (float)Math.Sqrt(disc) : 0;
            return hit;
        }
    }

    public class CharacterController : Collider
    {
        public float height = 2, radius = 0.5f;
        public Vector3 center = Vector3.zero;
        internal override void Box(out Vector3 c, out Vector3 half) => Scaled(center, new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2), out c, out half);
        /// <summary>
        /// Moves the transform by the whole motion and always reports no contact. Unity stops and
        /// slides the controller against colliders and sets the flags for the sides it touched.
        /// </summary>
        public CollisionFlags Move(Vector3 motion) { transform.position += motion; return CollisionFlags.None; }
    }

    public static class Physics
    {
        const int IgnoreRaycast = 2; // layer number

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var c in Headless.Live<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || c.gameObject.layer == IgnoreRaycast) continue;
                if (c.Intersect(ray, out float d) && d <= best) { best = d; hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) }; }
            }
            return hitInfo.collider != null;
        }
    }
}
