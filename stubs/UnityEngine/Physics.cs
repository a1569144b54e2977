// Part of the stand-in for the old game engine: its physics (rigidbodies, sphere and box colliders,
// overlap and ray queries, trigger messages), written from what the game scripts call; it is not
// the real engine. Bodies only move by their velocity (no gravity, no collision response); shapes
// are world spheres and axis-aligned boxes; rotation is ignored.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void Sleep() => velocity = Vector3.zero;
    }

    public class Collider : Component
    {
        static int lastId;
        internal readonly int id = ++lastId;
        public bool isTrigger;

        /// <summary>The collider's shape in world space (the host-side bounds).</summary>
        internal virtual Physics.Shape World() => new Physics.Shape { collider = this, centre = transform.position };

        /// <summary>World centre: the object's position plus the local centre scaled by the object's scale.</summary>
        internal Vector3 WorldCentre(Vector3 localCentre, Vector3 scale) =>
            transform.position + new Vector3(localCentre.x * scale.x, localCentre.y * scale.y, localCentre.z * scale.z);

        /// <summary>The product of localScale up the parent chain, made positive.</summary>
        internal Vector3 WorldScale()
        {
            Vector3 s = Vector3.one;
            for (var t = transform; t != null; t = t.parentRef)
                s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Physics.Shape World()
        {
            var s = WorldScale();
            return new Physics.Shape
            {
                collider = this, centre = WorldCentre(center, s),
                radius = radius * Math.Max(s.x, Math.Max(s.y, s.z))
            };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal override Physics.Shape World()
        {
            var s = WorldScale();
            return new Physics.Shape
            {
                collider = this, box = true, centre = WorldCentre(center, s),
                half = new Vector3(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2, Math.Abs(size.z * s.z) / 2)
            };
        }
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        /// <summary>Everything but layer 2 ("Ignore Raycast"), the default mask of Raycast.</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>A collider in world space: a sphere (centre, radius) or an axis-aligned box (centre, half size).</summary>
        internal struct Shape
        {
            public Collider collider;
            public bool box;
            public Vector3 centre, half;
            public float radius;
        }

        struct Pair { public Collider a, b; }

        struct Found { public Collider collider; public float surface, centre; public int index; }

        static Dictionary<long, Pair> touching = new Dictionary<long, Pair>(), next = new Dictionary<long, Pair>();
        static Shape[] shapes = new Shape[256];
        static int[] kinds = new int[256], order = new int[256];
        static float[] minX = new float[256];
        static readonly List<(int, int)> hits = new List<(int, int)>();
        static readonly List<Found> found = new List<Found>();
        static readonly List<(GameObject to, string method, Collider other)> messages = new List<(GameObject, string, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) =>
            Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) =>
            Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);

        /// <summary>The nearest collider (triggers included) the ray enters within distance; a collider the ray starts inside is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default;
            Vector3 dir = ray.direction.normalized;
            if (dir.sqrMagnitude < 0.5f) return false;
            float best = distance;
            bool hit = false;
            foreach (var go in Engine.Live)
            {
                if (!Usable(go, layerMask)) continue;
                foreach (var comp in go.components)
                {
                    if (!(comp is Collider c) || c.destroyed) continue;
                    var s = c.World();
                    float t = s.box ? RayBox(ray.origin, dir, s) : RaySphere(ray.origin, dir, s);
                    if (t >= 0 && t <= best)
                    {
                        best = t;
                        hit = true;
                        hitInfo = new RaycastHit { collider = c, distance = t, point = ray.origin + dir * t };
                    }
                }
            }
            return hit;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) => OverlapSphere(position, radius, AllLayers);

        /// <summary>Colliders (triggers included) touching the sphere, nearest surface first, then nearest centre.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            found.Clear();
            foreach (var go in Engine.Live)
            {
                if (!Usable(go, layerMask)) continue;
                foreach (var comp in go.components)
                {
                    if (!(comp is Collider c) || c.destroyed) continue;
                    var s = c.World();
                    float d = s.box ? (float)Math.Sqrt(SqrDistanceToBox(position, s)) : Math.Max(0, (s.centre - position).magnitude - s.radius);
                    if (d <= radius)
                        found.Add(new Found { collider = c, surface = d, centre = (s.centre - position).magnitude, index = found.Count });
                }
            }
            found.Sort((p, q) => p.surface != q.surface ? p.surface.CompareTo(q.surface)
                : p.centre != q.centre ? p.centre.CompareTo(q.centre) : p.index.CompareTo(q.index));
            var result = new Collider[found.Count];
            for (int i = 0; i < result.Length; i++) result[i] = found[i].collider;
            found.Clear();
            return result;
        }

        /// <summary>
        /// Once a frame: moves every body by velocity * deltaTime, then sends OnTriggerExit (pairs that
        /// stopped touching), then OnTriggerEnter / OnTriggerStay to both objects of each touching pair
        /// where one collider is a trigger and one object has a Rigidbody.
        /// </summary>
        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var go in Engine.Live)
            {
                if (!go.active || go.destroyed) continue;
                foreach (var comp in go.components)
                    if (comp is Rigidbody rb && !rb.destroyed && rb.velocity.sqrMagnitude > 0)
                        go.transform.position += rb.velocity * dt;
            }

            // Gather the shapes in Live order, then sweep along x: only shapes whose x extents
            // overlap are tested, and the touching pairs are sorted back into Live order.
            int n = 0;
            foreach (var go in Engine.Live)
            {
                if (!go.active || go.destroyed) continue;
                foreach (var comp in go.components)
                {
                    if (!(comp is Collider c) || c.destroyed) continue;
                    if (n == shapes.Length)
                    {
                        Array.Resize(ref shapes, n * 2); Array.Resize(ref kinds, n * 2);
                        Array.Resize(ref minX, n * 2); Array.Resize(ref order, n * 2);
                    }
                    var s = c.World();
                    float ext = s.box ? s.half.x : s.radius;
                    shapes[n] = s;
                    kinds[n] = (c.isTrigger ? 1 : 0) | (HasBody(go) ? 2 : 0);
                    minX[n] = s.centre.x - ext;
                    order[n] = n++;
                }
            }
            Array.Sort(minX, order, 0, n);

            hits.Clear();
            for (int p = 0; p < n; p++)
            {
                int i = order[p], ka = kinds[i];
                ref Shape a = ref shapes[i];
                float maxX = a.centre.x + (a.box ? a.half.x : a.radius);
                for (int q = p + 1; q < n && minX[q] <= maxX; q++)
                {
                    int j = order[q];
                    // a pair counts when one side is a trigger (1) and one side has a body (2)
                    if ((ka | kinds[j]) != 3) continue;
                    ref Shape b = ref shapes[j];
                    if (!ReferenceEquals(a.collider.gameObjectRef, b.collider.gameObjectRef) && Touch(in a, in b))
                        hits.Add(i < j ? (i, j) : (j, i));
                }
            }
            hits.Sort();

            next.Clear();
            messages.Clear();
            foreach (var (i, j) in hits)
            {
                Collider a = shapes[i].collider, b = shapes[j].collider;
                var pair = a.id < b.id ? new Pair { a = a, b = b } : new Pair { a = b, b = a };
                long key = Key(pair.a, pair.b);
                next[key] = pair;
                string method = touching.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter";
                messages.Add((a.gameObjectRef, method, b));
                messages.Add((b.gameObjectRef, method, a));
            }
            Array.Clear(shapes, 0, n);
            int stayAndEnter = messages.Count;
            foreach (var kv in touching)
                if (!next.ContainsKey(kv.Key) && Alive(kv.Value.a) && Alive(kv.Value.b))
                {
                    messages.Add((kv.Value.a.gameObjectRef, "OnTriggerExit", kv.Value.b));
                    messages.Add((kv.Value.b.gameObjectRef, "OnTriggerExit", kv.Value.a));
                }
            (touching, next) = (next, touching);
            next.Clear();

            // Exits first, so a pair that still touches has the last word on the same frame.
            var list = messages.ToArray();
            messages.Clear();
            for (int i = stayAndEnter; i < list.Length; i++) Deliver(list[i]);
            for (int i = 0; i < stayAndEnter; i++) Deliver(list[i]);
        }

        /// <summary>Drops the pairs of a destroyed object (and its children) without messages.</summary>
        internal static void Forget(GameObject go)
        {
            List<long> gone = null;
            foreach (var kv in touching)
                if (Dead(kv.Value.a, go) || Dead(kv.Value.b, go)) (gone ??= new List<long>()).Add(kv.Key);
            if (gone != null) foreach (var k in gone) touching.Remove(k);
        }

        internal static void Reset()
        {
            touching.Clear();
            next.Clear();
            Array.Clear(shapes);
            hits.Clear();
            messages.Clear();
            found.Clear();
        }

        static void Deliver((GameObject to, string method, Collider other) m)
        {
            if (!m.to.destroyed && !m.other.destroyed) Engine.Send(m.to, m.method, new object[] { m.other });
        }

        static long Key(Collider a, Collider b) => ((long)a.id << 32) | (uint)b.id;

        static bool Usable(GameObject go, int layerMask) =>
            go.active && !go.destroyed && (layerMask & (1 << go.layer)) != 0;

        static bool Alive(Collider c) => !c.destroyed && !c.gameObjectRef.destroyed && c.gameObjectRef.active;

        static bool Dead(Collider c, GameObject go) => c.destroyed || ReferenceEquals(c.gameObjectRef, go) || c.gameObjectRef.destroyed;

        /// <summary>True when the object or one of its parents has a Rigidbody.</summary>
        static bool HasBody(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parentRef)
                foreach (var comp in t.gameObjectRef.components)
                    if (comp is Rigidbody && !comp.destroyed) return true;
            return false;
        }

        static bool Touch(in Shape a, in Shape b)
        {
            if (a.box && b.box)
                return Math.Abs(a.centre.x - b.centre.x) <= a.half.x + b.half.x
                    && Math.Abs(a.centre.y - b.centre.y) <= a.half.y + b.half.y
                    && Math.Abs(a.centre.z - b.centre.z) <= a.half.z + b.half.z;
            if (a.box) return SqrDistanceToBox(b.centre, a) <= b.radius * b.radius;
            if (b.box) return SqrDistanceToBox(a.centre, b) <= a.radius * a.radius;
            float r = a.radius + b.radius, dx = a.centre.x - b.centre.x, dy = a.centre.y - b.centre.y, dz = a.centre.z - b.centre.z;
            return dx * dx + dy * dy + dz * dz <= r * r;
        }

        static float SqrDistanceToBox(Vector3 p, in Shape box)
        {
            float dx = Math.Max(0, Math.Abs(p.x - box.centre.x) - box.half.x);
            float dy = Math.Max(0, Math.Abs(p.y - box.centre.y) - box.half.y);
            float dz = Math.Max(0, Math.Abs(p.z - box.centre.z) - box.half.z);
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>Distance along the unit direction to where the ray enters the sphere; -1 for none.</summary>
        static float RaySphere(Vector3 o, Vector3 d, in Shape s)
        {
            Vector3 oc = o - s.centre;
            float b = Vector3.Dot(oc, d), c = oc.sqrMagnitude - s.radius * s.radius;
            if (c <= 0) return -1;
            float disc = b * b - c;
            if (b > 0 || disc < 0) return -1;
            return -b - (float)Math.Sqrt(disc);
        }

        /// <summary>Distance along the unit direction to where the ray enters the box; -1 for none.</summary>
        static float RayBox(Vector3 o, Vector3 d, in Shape s)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            if (!Slab(o.x, d.x, s.centre.x - s.half.x, s.centre.x + s.half.x, ref near, ref far)) return -1;
            if (!Slab(o.y, d.y, s.centre.y - s.half.y, s.centre.y + s.half.y, ref near, ref far)) return -1;
            if (!Slab(o.z, d.z, s.centre.z - s.half.z, s.centre.z + s.half.z, ref near, ref far)) return -1;
            return near >= 0 && near <= far ? near : -1;
        }

        static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > near) near = t1;
            if (t2 < far) far = t2;
            return near <= far;
        }
    }
}
