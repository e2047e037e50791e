/*
 * Stand-in for the Unity engine (not Unity itself): plain physics for the scripts. Box and sphere
 * colliders as world-aligned shapes, rigidbodies moved by velocity, gravity and forces and pushed
 * out of solid colliders, trigger and collision messages, ray and line casts, layers, and the
 * camera frustum test. No general solver: only what these scripts need.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal override void OnAttach() { Physics.Add(this); }

        public Rigidbody attachedRigidbody { get { return gameObject.GetRigidbodyInParents(); } }

        /// <summary> The world-aligned box around the collider. </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool Live
        {
            get { return enabled && !destroyed && gameObject.InScene && gameObject.activeInHierarchy; }
        }

        /// <summary> Distance along the ray to where it enters this collider, or -1. </summary>
        internal virtual float RayDistance(Ray ray, out Vector3 normal)
        {
            return RayBox(bounds, ray, out normal);
        }

        internal static float RayBox(Bounds b, Ray ray, out Vector3 normal)
        {
            normal = Vector3.zero;
            if (b.Contains(ray.origin)) return -1f;
            float tmin = 0f, tmax = float.MaxValue;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = Get(ray.origin, i), d = Get(ray.direction, i), lo = Get(b.min, i), hi = Get(b.max, i);
                if (Math.Abs(d) < 1E-08f)
                {
                    if (o < lo || o > hi) return -1f;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return -1f;
            }
            if (axis < 0) return -1f;
            normal = Set(Vector3.zero, axis, sign);
            return tmin;
        }

        internal static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
        internal static Vector3 Set(Vector3 v, int axis, float value)
        {
            if (axis == 0) v.x = value; else if (axis == 1) v.y = value; else v.z = value;
            return v;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Quaternion rot = transform.rotation;
                Vector3 e = size * 0.5f;
                // The rotated half-axes are summed per world axis, so a turned box is hit by rays
                // and overlaps others as this enclosing world-aligned box. Unity uses the turned
                // box itself. The transform's scale is also not applied to size here, while Unity
                // scales it.
                Vector3 ax = rot * new Vector3(e.x, 0, 0), ay = rot * new Vector3(0, e.y, 0), az = rot * new Vector3(0, 0, e.z);
                Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(transform.position + rot * center, ext * 2f);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        /// <summary>
        /// The radius is used as set, without the object's scale, whereas Unity grows a sphere
        /// collider by the largest axis of its transform's scale.
        /// </summary>
        public float radius = 0.5f;

        internal Vector3 worldCenter { get { return transform.position + transform.rotation * center; } }

        public override Bounds bounds { get { return new Bounds(worldCenter, Vector3.one * (radius * 2f)); } }

        internal override float RayDistance(Ray ray, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 oc = ray.origin - worldCenter;
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - radius * radius;
            if (c <= 0f) return -1f;
            float disc = b * b - c;
            if (disc < 0f || b > 0f) return -1f;
            float t = -b - (float)Math.Sqrt(disc);
            normal = (ray.GetPoint(t) - worldCenter).normalized;
            return t;
        }
    }

    /// <summary>
    /// An empty component here: it holds no settings and joins no bodies, where Unity's hinge joint
    /// constrains its Rigidbody to turn about an axis.
    /// </summary>
    public class HingeJoint : Component { }

    /// <summary>
    /// Only velocity, mass, gravity and forces are kept in this stub. There is no drag, rotation or
    /// angular velocity, which Unity's Rigidbody has.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        private Vector3 m_Force, m_Impulse;

        internal override void OnAttach() { Physics.Add(this); }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Force += force / mass; break;
                case ForceMode.Acceleration: m_Force += force; break;
                case ForceMode.Impulse: m_Impulse += force / mass; break;
                default: m_Impulse += force; break;
            }
        }

        internal void Integrate(float dt)
        {
            velocity += m_Force * dt + m_Impulse;
            m_Force = Vector3.zero;
            m_Impulse = Vector3.zero;
            if (useGravity) velocity += Physics.gravity * dt;
            transform.position += velocity * dt;
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                Rigidbody rb = collider.attachedRigidbody;
                return rb != null ? rb.transform : collider.transform;
            }
        }
    }

    public struct LayerMask
    {
        private static readonly string[] s_Names = new string[32];
        private int m_Mask;

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        /// <summary> The player program names the project's layers (8 and up), as the project settings do. </summary>
        public static void SetLayerName(int layer, string name) { s_Names[layer] = name; }

        public static string LayerToName(int layer) { return s_Names[layer] ?? ""; }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(s_Names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        /// <summary> Friction of a body resting on a solid collider (Unity's default material). </summary>
        private const float Friction = 0.6f;

        private static readonly int[] s_Ignored = new int[32];
        private static readonly List<Collider> s_Colliders = new List<Collider>();
        private static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        private static HashSet<Pair> s_Triggers = new HashSet<Pair>();
        private static HashSet<Pair> s_Contacts = new HashSet<Pair>();

        private struct Pair : IEquatable<Pair>
        {
            public Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
            public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
            public override int GetHashCode()
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a) * 31
                    + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b);
            }
        }

        /// <summary> The layer collision matrix of the project settings, which the player program sets. </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                s_Ignored[layer1] |= 1 << layer2;
                s_Ignored[layer2] |= 1 << layer1;
            }
            else
            {
                s_Ignored[layer1] &= ~(1 << layer2);
                s_Ignored[layer2] &= ~(1 << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return (s_Ignored[layer1] & (1 << layer2)) != 0;
        }

        private static bool Interact(Collider a, Collider b)
        {
            return !GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);
        }

        internal static void Add(Collider c) { s_Colliders.Add(c); }
        internal static void Add(Rigidbody rb) { s_Bodies.Add(rb); }

        internal static void Clear()
        {
            s_Colliders.Clear();
            s_Bodies.Clear();
            s_Triggers.Clear();
            s_Contacts.Clear();
        }

        private static List<Collider> LiveColliders()
        {
            s_Colliders.RemoveAll(c => c.destroyed);
            return s_Colliders.FindAll(c => c.Live);
        }

        /// <summary> One fixed step: move bodies, push them out of solid colliders, then send messages. </summary>
        internal static void Simulate(float dt)
        {
            s_Bodies.RemoveAll(b => b.destroyed);
            List<Collider> live = LiveColliders();
            // Each collider's Rigidbody, looked up once for the step.
            Dictionary<Collider, Rigidbody> bodyOf = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in live) bodyOf[c] = c.attachedRigidbody;
            HashSet<Pair> contacts = new HashSet<Pair>();
            foreach (Rigidbody rb in s_Bodies.ToArray())
            {
                if (rb.isKinematic || !rb.gameObject.InScene || !rb.gameObject.activeInHierarchy) continue;
                rb.Integrate(dt);
                foreach (Collider own in live)
                {
                    if (own.isTrigger || bodyOf[own] != rb) continue;
                    foreach (Collider other in live)
                    {
                        if (other.isTrigger || bodyOf[other] == rb || !Interact(own, other)) continue;
                        Vector3 push;
                        if (!Overlap(own, other, out push)) continue;
                        // Only this body's position and velocity change here. No momentum passes
                        // to the other body and masses play no part, unlike Unity, which resolves
                        // a contact between two bodies by their masses.
                        rb.transform.position += push;
                        Vector3 n = push.normalized;
                        float into = Vector3.Dot(rb.velocity, n);
                        if (into < 0f) rb.velocity -= n * into;
                        // Friction in this stub is a fixed slowing of 0.6 times gravity, applied
                        // only on surfaces facing upward, with no materials or bounce. Unity
                        // combines both colliders' physic materials on every contact.
                        if (n.y > 0.5f) ApplyFriction(rb, dt);
                        contacts.Add(new Pair(own, other));
                    }
                }
            }
            // Only OnCollisionEnter is sent, for pairs new this step. OnCollisionStay and
            // OnCollisionExit, which Unity also sends, never are here.
            foreach (Pair p in contacts)
                if (!s_Contacts.Contains(p))
                {
                    SendCollision(p.a, p.b);
                    SendCollision(p.b, p.a);
                }
            s_Contacts = contacts;
            UpdateTriggers(live, bodyOf);
        }

        private static void ApplyFriction(Rigidbody rb, float dt)
        {
            Vector3 flat = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
            float speed = flat.magnitude;
            if (speed < 1E-05f) return;
            float slowed = Math.Max(0f, speed - Friction * -gravity.y * dt);
            rb.velocity = new Vector3(flat.x / speed * slowed, rb.velocity.y, flat.z / speed * slowed);
        }

        private static void UpdateTriggers(List<Collider> live, Dictionary<Collider, Rigidbody> bodyOf)
        {
            HashSet<Pair> now = new HashSet<Pair>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = bodyOf[a], rbb = bodyOf[b];
                    if ((ra == null && rbb == null) || ra == rbb || !Interact(a, b)) continue;
                    Vector3 push;
                    if (Overlap(a, b, out push)) now.Add(new Pair(a, b));
                }
            foreach (Pair p in now)
                SendTrigger(p, s_Triggers.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (Pair p in s_Triggers)
                if (!now.Contains(p) && p.a.Live && p.b.Live) SendTrigger(p, "OnTriggerExit");
            s_Triggers = now;
        }

        private static void SendTrigger(Pair p, string message)
        {
            if (!p.a.Live || !p.b.Live) return;
            SendTo(p.a, message, p.b);
            if (p.a.Live && p.b.Live) SendTo(p.b, message, p.a);
        }

        private static void SendCollision(Collider self, Collider other)
        {
            if (!self.Live || !other.Live) return;
            SendTo(self, "OnCollisionEnter", new Collision { collider = other });
        }

        /// <summary> To the collider's object, and to its Rigidbody's object when that is another. </summary>
        private static void SendTo(Collider self, string message, object arg)
        {
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject go in targets)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) Messages.Send(c, message, arg);
        }

        /// <summary> Whether a and b overlap, and the shortest move that takes a out of b. </summary>
        private static bool Overlap(Collider a, Collider b, out Vector3 push)
        {
            push = Vector3.zero;
            Bounds ba = a.bounds, bb = b.bounds;
            if (!ba.Intersects(bb)) return false;
            SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
            if (sa != null && sb != null)
            {
                Vector3 d = sa.worldCenter - sb.worldCenter;
                float depth = sa.radius + sb.radius - d.magnitude;
                if (depth <= 0f) return false;
                push = (d.sqrMagnitude > 1E-10f ? d.normalized : Vector3.up) * depth;
                return true;
            }
            if (sa != null || sb != null)
            {
                SphereCollider s = sa ?? sb;
                Bounds box = sa != null ? bb : ba;
                Vector3 closest = box.ClosestPoint(s.worldCenter);
                Vector3 d = s.worldCenter - closest;
                if (d.sqrMagnitude >= s.radius * s.radius) return false;
                if (d.sqrMagnitude > 1E-10f)
                {
                    push = d.normalized * (s.radius - d.magnitude);
                    if (sb != null) push = -push;
                    return true;
                }
            }
            // Boxes (or a sphere's centre inside a box): out along the axis of least depth.
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float up = Collider.Get(bb.max, i) - Collider.Get(ba.min, i);
                float down = Collider.Get(ba.max, i) - Collider.Get(bb.min, i);
                if (up <= 0f || down <= 0f) return false;
                float depth = Math.Min(up, down);
                if (depth < best)
                {
                    best = depth;
                    push = Collider.Set(Vector3.zero, i, up < down ? up : -down);
                }
            }
            return true;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        /// <summary> The nearest live collider on the mask that the ray enters within maxDistance. </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 normal;
                float t = c.RayDistance(ray, out normal);
                if (t < 0f || t > nearest) continue;
                nearest = t;
                found = true;
                hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = normal, distance = t, collider = c };
            }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return Raycast(new Ray(start, end - start), out hitInfo, Vector3.Distance(start, end), layerMask);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect = 16f / 9f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        /// <summary>
        /// Screen size and aspect are fixed fields in this stub, while Unity takes them from the
        /// display or the camera's render target.
        /// </summary>
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;

        /// <summary> The first enabled camera on an active object tagged MainCamera. </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary> A ray from the near plane through a screen point (pixels, origin bottom left). </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float t = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (2f * position.x / pixelWidth - 1f) * t * aspect;
            float y = (2f * position.y / pixelHeight - 1f) * t;
            Vector3 dir = transform.rotation * new Vector3(x, y, 1f).normalized;
            // The origin lies nearClipPlane along the normalized direction. Rays away from the
            // centre therefore start a little short of the near plane, since their forward part is
            // below 1, whereas Unity starts them on the plane.
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
    }

    public static class GeometryUtility
    {
        /// <summary> Left, right, bottom, top, near and far planes, normals pointing inside. </summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 pos = t.position, f = t.forward, r = t.right, u = t.up;
            float v = camera.fieldOfView * 0.5f * Mathf.Deg2Rad;
            float h = (float)Math.Atan(Math.Tan(v) * camera.aspect);
            float ch = (float)Math.Cos(h), sh = (float)Math.Sin(h), cv = (float)Math.Cos(v), sv = (float)Math.Sin(v);
            return new Plane[]
            {
                new Plane(r * ch + f * sh, pos),
                new Plane(-r * ch + f * sh, pos),
                new Plane(u * cv + f * sv, pos),
                new Plane(-u * cv + f * sv, pos),
                new Plane(f, pos + f * camera.nearClipPlane),
                new Plane(-f, pos + f * camera.farClipPlane)
            };
        }

        /// <summary> True unless the box lies wholly outside one of the planes. </summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane p in planes)
            {
                Vector3 far = new Vector3(p.normal.x >= 0 ? bounds.max.x : bounds.min.x,
                    p.normal.y >= 0 ? bounds.max.y : bounds.min.y, p.normal.z >= 0 ? bounds.max.z : bounds.min.z);
                if (p.GetDistanceToPoint(far) < 0f) return false;
            }
            return true;
        }
    }
}
