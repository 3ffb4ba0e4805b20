// Stand-in for Unity's Collider, SphereCollider and BoxCollider (engine stand-in for running the game's scripts under .NET).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Collider also offers Raycast and ClosestPointOnBounds, which this stub lacks.
    /// </summary>
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                GetBox(out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        /// <summary>
        /// Internal here, while Unity's ClosestPoint is public; as in Unity, a point inside the
        /// shape comes back unchanged.
        /// </summary>
        internal abstract Vector3 ClosestPoint(Vector3 p);

        // World-space axis-aligned box enclosing the shape.
        internal abstract void GetBox(out Vector3 min, out Vector3 max);

        // Entry of the ray (unit dir) into the shape grown by `grow`; inside = the origin starts in it.
        internal abstract bool Cast(Vector3 o, Vector3 d, float grow, out float t, out Vector3 normal, out bool inside);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = WorldCenter;
            Vector3 d = p - c;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
        }

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            float r = WorldRadius;
            min = WorldCenter - new Vector3(r, r, r);
            max = WorldCenter + new Vector3(r, r, r);
        }

        internal override bool Cast(Vector3 o, Vector3 d, float grow, out float t, out Vector3 normal, out bool inside)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius + grow;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d);
            float q = m.sqrMagnitude - r * r;
            inside = q <= 0f;
            t = 0f;
            normal = -d;
            if (inside)
            {
                return true;
            }
            float disc = b * b - q;
            if (b > 0f || disc < 0f)
            {
                return false;
            }
            t = -b - (float)Math.Sqrt(disc);
            normal = (o + d * t - c).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // The oriented box in world space: centre, unit axes and half extents.
        void World(out Vector3 c, out Vector3[] axes, out float[] half)
        {
            c = transform.TransformPoint(center);
            Quaternion r = transform.rotation;
            axes = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
            Vector3 h = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            half = new[] { Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z) };
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            World(out Vector3 c, out Vector3[] axes, out float[] half);
            Vector3 result = c;
            for (int i = 0; i < 3; i++)
            {
                result += axes[i] * Math.Clamp(Vector3.Dot(p - c, axes[i]), -half[i], half[i]);
            }
            return result;
        }

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            World(out Vector3 c, out Vector3[] axes, out float[] half);
            Vector3 e = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                e += new Vector3(Math.Abs(axes[i].x), Math.Abs(axes[i].y), Math.Abs(axes[i].z)) * half[i];
            }
            min = c - e;
            max = c + e;
        }

        internal override bool Cast(Vector3 o, Vector3 d, float grow, out float t, out Vector3 normal, out bool inside)
        {
            World(out Vector3 c, out Vector3[] axes, out float[] half);
            float tmin = float.NegativeInfinity;
            float tmax = float.PositiveInfinity;
            normal = -d;
            t = 0f;
            inside = false;
            for (int i = 0; i < 3; i++)
            {
                float po = Vector3.Dot(o - c, axes[i]);
                float pd = Vector3.Dot(d, axes[i]);
                float h = half[i] + grow;
                if (Math.Abs(pd) < 1e-9f)
                {
                    if (Math.Abs(po) > h)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h - po) / pd;
                float t2 = (h - po) / pd;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    normal = axes[i] * (pd > 0f ? -1f : 1f);
                }
                tmax = Math.Min(tmax, t2);
            }
            if (tmin > tmax || tmax < 0f)
            {
                return false;
            }
            inside = tmin <= 0f;
            t = inside ? 0f : tmin;
            if (inside)
            {
                normal = -d;
            }
            return true;
        }
    }
}
