// Stand-in for Unity's Physics, Ray, RaycastHit, QueryTriggerInteraction and LayerMask (engine stand-in for running the game's scripts under .NET).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct Ray
    {
        Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            dir = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get { return dir; }
            set { dir = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return origin + dir * distance;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public struct LayerMask
    {
        // Built-in layers; any other name gets the next free user layer (8 up) when first asked.
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int mask)
        {
            return new LayerMask { value = mask };
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            // An unknown name gets the next free user layer here, from 8 up (for example, the
            // first new name gets 8 and the next gets 9); Unity returns -1 for any layer not
            // defined in its settings.
            if (!layers.TryGetValue(layerName, out int layer))
            {
                layer = 8;
                while (layers.ContainsValue(layer))
                {
                    layer++;
                }
                if (layer > 31)
                {
                    return -1;
                }
                layers[layerName] = layer;
            }
            return layer;
        }

        public static string LayerToName(int layer)
        {
            foreach (KeyValuePair<string, int> kv in layers)
            {
                if (kv.Value == layer)
                {
                    return kv.Key;
                }
            }
            return "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;

        // Overlapping pairs (at least one a trigger) found on the last fixed step.
        static List<(Collider a, Collider b)> pairs = new List<(Collider, Collider)>();

        internal static void ResetState()
        {
            pairs.Clear();
        }

        static bool Usable(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            // Only Ignore excludes triggers here, so UseGlobal acts like Collide, as if Unity's
            // Physics.queriesHitTriggers were always true; Unity reads that setting for UseGlobal.
            return Eligible(c) && (layerMask & (1 << c.go.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore);
        }

        static bool Eligible(Collider c)
        {
            return !c.destroyed && c.enabled && c.go.IsLive;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            Vector3 d = ray.direction;
            if (d.sqrMagnitude == 0f)
            {
                return false;
            }
            foreach (Collider c in EngineHost.Live<Collider>())
            {
                if (Usable(c, layerMask, queryTriggerInteraction)
                    && c.Cast(ray.origin, d, 0f, out float t, out Vector3 normal, out bool inside)
                    && !inside && t <= maxDistance && (!found || t < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(t), normal = normal, distance = t };
                }
            }
            return found;
        }

        // Every collider the swept sphere touches; those overlapping at the start come with distance 0.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            foreach (Collider c in EngineHost.Live<Collider>())
            {
                if (!Usable(c, layerMask, queryTriggerInteraction) || !c.Cast(origin, d, radius, out float t, out Vector3 normal, out bool inside))
                {
                    continue;
                }
                if (inside)
                {
                    hits.Add(new RaycastHit { collider = c, point = Vector3.zero, normal = -d, distance = 0f });
                }
                else if (t <= maxDistance)
                {
                    Vector3 at = origin + d * t;
                    hits.Add(new RaycastHit { collider = c, point = c.ClosestPoint(at), normal = normal, distance = t });
                }
            }
            return hits.ToArray();
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (b is SphereCollider)
            {
                (a, b) = (b, a);
            }
            if (a is SphereCollider s)
            {
                Vector3 c = s.WorldCenter;
                float r = s.WorldRadius;
                return (b.ClosestPoint(c) - c).sqrMagnitude <= r * r;
            }
            a.GetBox(out Vector3 amin, out Vector3 amax);
            b.GetBox(out Vector3 bmin, out Vector3 bmax);
            // Two non-sphere colliders meet here when their min/max boxes meet, while Unity tests
            // their real shapes, such as a rotated box or a capsule.
            return BoxesMeet(amin, amax, bmin, bmax);
        }

        static bool BoxesMeet(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
        {
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
        }

        // The fixed step: move rigidbodies, then send trigger enter/exit for pairs that began or ended.
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in EngineHost.Live<Rigidbody>())
            {
                rb.Integrate(dt);
            }
            var cols = new List<Collider>();
            foreach (Collider c in EngineHost.Live<Collider>())
            {
                if (c.enabled)
                {
                    cols.Add(c);
                }
            }
            int n = cols.Count;
            var min = new Vector3[n];
            var max = new Vector3[n];
            var bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                cols[i].GetBox(out min[i], out max[i]);
                bodies[i] = cols[i].attachedRigidbody;
            }
            // Sweep along x: only boxes whose x ranges meet are tested further.
            int[] order = Enumerable.Range(0, n).OrderBy(i => min[i].x).ToArray();
            var now = new List<(Collider, Collider)>();
            var nowKeys = new HashSet<long>();
            for (int p = 0; p < n; p++)
            {
                int i = order[p];
                for (int q = p + 1; q < n && min[order[q]].x <= max[i].x; q++)
                {
                    int j = order[q];
                    // A pair with no Rigidbody on either collider still counts here, so two static
                    // colliders can trigger each other; Unity sends trigger messages only when at
                    // least one of the two has a Rigidbody.
                    if ((!cols[i].isTrigger && !cols[j].isTrigger) || !BoxesMeet(min[i], max[i], min[j], max[j])
                        || (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) || !Overlap(cols[i], cols[j]))
                    {
                        continue;
                    }
                    Collider a = cols[Math.Min(i, j)];
                    Collider b = cols[Math.Max(i, j)];
                    now.Add((a, b));
                    nowKeys.Add(Key(a, b));
                }
            }
            List<(Collider a, Collider b)> old = pairs;
            var oldKeys = new HashSet<long>();
            pairs = now;
            foreach ((Collider a, Collider b) in old)
            {
                oldKeys.Add(Key(a, b));
                // A pair whose collider went away (disabled, destroyed, inactive) is dropped without a message.
                if (!nowKeys.Contains(Key(a, b)) && Eligible(a) && Eligible(b) && (a.isTrigger || b.isTrigger))
                {
                    Notify(a, b, "OnTriggerExit");
                }
            }
            // Only OnTriggerEnter and OnTriggerExit are sent here; unlike Unity, there is no
            // OnTriggerStay on each step and no OnCollision message for contacts between solid
            // colliders.
            foreach ((Collider a, Collider b) in now)
            {
                if (!oldKeys.Contains(Key(a, b)) && Eligible(a) && Eligible(b))
                {
                    Notify(a, b, "OnTriggerEnter");
                }
            }
        }

        static long Key(Collider a, Collider b)
        {
            return ((long)Math.Min(a.id, b.id) << 32) | (uint)Math.Max(a.id, b.id);
        }

        static void Notify(Collider a, Collider b, string message)
        {
            Deliver(a, b, message);
            Deliver(b, a, message);
        }

        // The message goes to the scripts on the collider's object and on its rigidbody's object.
        static void Deliver(Collider self, Collider other, string message)
        {
            if (!Eligible(self) || !Eligible(other))
            {
                return;
            }
            Rigidbody rb = self.attachedRigidbody;
            foreach (Component c in self.go.components.ToArray())
            {
                EngineHost.Send(c, message, other);
            }
            if (rb != null && !ReferenceEquals(rb.go, self.go))
            {
                foreach (Component c in rb.go.components.ToArray())
                {
                    EngineHost.Send(c, message, other);
                }
            }
        }
    }
}
