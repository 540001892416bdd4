// Stand-in for Unity's physics and navigation, kept plain: axis-aligned box and sphere colliders, raycasts,
// rigidbodies moved by their velocity (no gravity) and parted from the solid colliders they run into, agents
// walking straight to their destination, and trigger and collision messages for overlapping colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        internal virtual float Radius { get { return -1; } }
        internal Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.gameObject.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // The size ignores rotation, so a rotated box keeps the bounds of its unrotated
                // size, whereas Unity's bounds enclose the rotated box.
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override float Radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public override Bounds bounds { get { float r = Radius; return new Bounds(transform.TransformPoint(center), new Vector3(2 * r, 2 * r, 2 * r)); } }
    }

    public class Collision
    {
        /// <summary>
        /// Only the other collider is given, unlike Unity's Collision, which also carries contact
        /// points, relative velocity and the other rigidbody.
        /// </summary>
        public Collider collider { get; internal set; }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// No mass and no gravity: a body keeps its velocity until drag or a contact changes it,
        /// whereas Unity's bodies fall under gravity by default.
        /// </summary>
        public Vector3 velocity;
        public bool isKinematic;
        public float drag;
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, acceleration = 8;
        Vector3? destination;
        /// <summary>
        /// No navigation mesh or path search here, so every destination is accepted.
        /// </summary>
        public bool SetDestination(Vector3 target) { destination = target; return true; }
        internal void Walk(float dt)
        {
            if (destination == null) return;
            Vector3 p = transform.position, d = destination.Value;
            // The agent goes straight at full speed, keeping its own height, and ignores
            // acceleration, obstacles and other agents, unlike Unity's agent, which follows a path
            // over the navigation mesh.
            transform.position = Vector3.MoveTowards(p, new Vector3(d.x, p.y, d.z), speed * dt);
        }
    }

    public class NavMeshObstacle : Behaviour { }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        static Dictionary<Tuple<Collider, Collider>, bool> contacts = new Dictionary<Tuple<Collider, Collider>, bool>();

        static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject g in Engine.Live())
                if (g.activeInHierarchy) foreach (Collider c in g.GetComponents<Collider>()) if (c.enabled) list.Add(c);
            return list;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
        /// <summary>The nearest hit within maxDistance on the mask's layers, triggers included; colliders that
        /// hold the origin are skipped.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return false;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t; Vector3 n;
                if (c.Radius >= 0 ? !RaySphere(c, origin, d, out t, out n) : !RayBox(c.bounds, origin, d, out t, out n)) continue;
                if (t > maxDistance || (found && t >= hitInfo.distance)) continue;
                found = true;
                hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
            }
            return found;
        }

        static bool RayBox(Bounds b, Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            t = 0; normal = Vector3.zero;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, mn = { b.min.x, b.min.y, b.min.z }, mx = { b.max.x, b.max.y, b.max.z };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0; float sign = 0;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                if (oo[i] < mn[i] - 1e-4f || oo[i] > mx[i] + 1e-4f) inside = false;
                if (Math.Abs(dd[i]) < 1e-9f) { if (oo[i] < mn[i] || oo[i] > mx[i]) return false; continue; }
                float t1 = (mn[i] - oo[i]) / dd[i], t2 = (mx[i] - oo[i]) / dd[i];
                float s = -1;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1; }
                if (t1 > near) { near = t1; axis = i; sign = s; }
                far = Math.Min(far, t2);
            }
            if (inside || near > far || near < 0) return false;
            t = near;
            normal = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
            return true;
        }

        static bool RaySphere(Collider c, Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            t = 0; normal = Vector3.zero;
            Vector3 center = c.bounds.center, oc = o - center;
            float r = c.Radius, b = Vector3.Dot(oc, d), q = Vector3.Dot(oc, oc) - r * r;
            if (q <= 0) return false;
            float disc = b * b - q;
            if (disc < 0 || b > 0) return false;
            t = -b - (float)Math.Sqrt(disc);
            normal = (o + d * t - center).normalized;
            return true;
        }

        /// <summary>Whether the two overlap, with the normal from a toward b and the depth that parts them.</summary>
        static bool Overlap(Collider a, Collider b, out Vector3 normal, out float depth)
        {
            if (a.Radius >= 0 && b.Radius >= 0)
            {
                Vector3 d = b.bounds.center - a.bounds.center;
                normal = d == Vector3.zero ? new Vector3(1, 0, 0) : d.normalized;
                depth = a.Radius + b.Radius - d.magnitude;
                return depth > 0;
            }
            if (a.Radius >= 0 || b.Radius >= 0)
            {
                Collider s = a.Radius >= 0 ? a : b;
                Bounds box = (s == a ? b : a).bounds;
                Vector3 c = s.bounds.center;
                Vector3 p = new Vector3(Math.Max(box.min.x, Math.Min(c.x, box.max.x)), Math.Max(box.min.y, Math.Min(c.y, box.max.y)), Math.Max(box.min.z, Math.Min(c.z, box.max.z)));
                // A centre inside the box parts along the box's nearest face, as the sphere's bounds would.
                if (c == p) Overlap(box, s.bounds, out normal, out depth);
                else { normal = (c - p).normalized; depth = s.Radius - Vector3.Distance(p, c); }
                if (s == a) normal = -normal;
                return depth > 0;
            }
            Overlap(a.bounds, b.bounds, out normal, out depth);
            return depth > 0;
        }

        static void Overlap(Bounds x, Bounds y, out Vector3 normal, out float depth)
        {
            float[] over = { Math.Min(x.max.x, y.max.x) - Math.Max(x.min.x, y.min.x), Math.Min(x.max.y, y.max.y) - Math.Max(x.min.y, y.min.y), Math.Min(x.max.z, y.max.z) - Math.Max(x.min.z, y.min.z) };
            int i = over[0] <= over[1] && over[0] <= over[2] ? 0 : over[1] <= over[2] ? 1 : 2;
            Vector3 d = y.center - x.center;
            depth = over[i];
            normal = i == 0 ? new Vector3(d.x >= 0 ? 1 : -1, 0, 0) : i == 1 ? new Vector3(0, d.y >= 0 ? 1 : -1, 0) : new Vector3(0, 0, d.z >= 0 ? 1 : -1);
        }

        /// <summary>
        /// Parts a solid contact: a moving body is pushed out of a static or kinematic collider and loses its speed
        /// into it; two moving bodies part evenly and go on at one speed along the normal, as equal masses that do
        /// not bounce.
        /// </summary>
        static void Respond(Rigidbody ra, Rigidbody rb, Vector3 n, float depth)
        {
            bool a = ra != null && !ra.isKinematic, b = rb != null && !rb.isKinematic;
            if (!a && !b) return;
            if (!a) { Respond(rb, ra, -n, depth); return; }
            if (b)
            {
                ra.transform.position = ra.transform.position - n * (depth / 2);
                rb.transform.position = rb.transform.position + n * (depth / 2);
                float push = Vector3.Dot(ra.velocity - rb.velocity, n);
                if (push > 0) { ra.velocity = ra.velocity - n * (push / 2); rb.velocity = rb.velocity + n * (push / 2); }
                return;
            }
            ra.transform.position = ra.transform.position - n * depth;
            float into = Vector3.Dot(ra.velocity, n);
            if (into > 0) ra.velocity = ra.velocity - n * into;
        }

        /// <summary>One physics step: moves bodies and agents, parts solid contacts, then sends the contact messages.</summary>
        internal static void Step(float dt)
        {
            foreach (GameObject g in Engine.Live())
            {
                if (!g.activeInHierarchy) continue;
                Rigidbody r = g.GetComponent<Rigidbody>();
                if (r != null && !r.isKinematic)
                {
                    g.transform.position = g.transform.position + r.velocity * dt;
                    r.velocity = r.velocity * (1f / (1f + r.drag * dt));
                }
                NavMeshAgent a = g.GetComponent<NavMeshAgent>();
                if (a != null && a.enabled) a.Walk(dt);
            }
            List<Collider> all = Colliders();
            Dictionary<Tuple<Collider, Collider>, bool> now = new Dictionary<Tuple<Collider, Collider>, bool>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    Vector3 n; float depth;
                    if ((ra == null && rb == null) || ra == rb || !Overlap(a, b, out n, out depth)) continue;
                    now[Tuple.Create(a, b)] = a.isTrigger || b.isTrigger;
                    if (!a.isTrigger && !b.isTrigger) Respond(ra, rb, n, depth);
                }
            foreach (var pair in now)
            {
                bool wasTrigger, was = contacts.TryGetValue(pair.Key, out wasTrigger) && wasTrigger == pair.Value;
                // Triggers get only enter and exit here; Unity also sends OnTriggerStay on each
                // step while they overlap.
                if (pair.Value) { if (!was) Contact("OnTriggerEnter", pair.Key, true); }
                else Contact(was ? "OnCollisionStay" : "OnCollisionEnter", pair.Key, false);
            }
            foreach (var pair in contacts)
            {
                if (now.ContainsKey(pair.Key) || !pair.Key.Item1 || !pair.Key.Item2) continue;
                Contact(pair.Value ? "OnTriggerExit" : "OnCollisionExit", pair.Key, pair.Value);
            }
            contacts = now;
        }

        static void Contact(string message, Tuple<Collider, Collider> pair, bool trigger)
        {
            Send(pair.Item1, message, trigger ? (object)pair.Item2 : new Collision { collider = pair.Item2 });
            Send(pair.Item2, message, trigger ? (object)pair.Item1 : new Collision { collider = pair.Item1 });
        }
        static void Send(Collider to, string message, object arg)
        {
            if (!to.gameObject.activeInHierarchy) return;
            foreach (Behaviour b in to.gameObject.GetComponents<Behaviour>())
                if (b.live && b is MonoBehaviour) Engine.Call(b, message, new[] { arg });
        }
    }
}
