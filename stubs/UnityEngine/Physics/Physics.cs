// Stand-in for UnityEngine.Physics (Unity is not on this machine): plain rigid-body physics over box-shaped
// colliders, run by the core once per fixed step through Simulate.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    /// <summary>Handed to OnCollision*: the other collider and its object.</summary>
    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;
        public GameObject gameObject => collider.gameObject;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;   // all but "Ignore Raycast"
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<Collider> colliders = new List<Collider>();

        /// <summary>A box: centre and three half-axis vectors in world space.</summary>
        internal struct Box
        {
            public Vector3 c, a0, a1, a2;
            public Vector3 Axis(int i) => i == 0 ? a0 : i == 1 ? a1 : a2;
        }

        class Contact
        {
            public Rigidbody rb;
            public Vector3 p, n, t1, t2;
            public float pen, jn, j1, j2, mu1, mu2, brake;
            public WheelCollider wheel;
        }

        static HashSet<(Collider, Collider)> triggersPrev = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> collisionsPrev = new HashSet<(Collider, Collider)>();

        static bool Live(Component c) => c != null && c.gameObject != null && c.gameObject.activeInHierarchy
            && (!(c is Collider col) || col.enabled);

        /// <summary>
        /// Unity's raycasts by default also hit triggers and test each collider's true shape; this
        /// stub passes over triggers and tests every collider as its box, and offers only this
        /// overload, with no QueryTriggerInteraction argument.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction.normalized, maxDistance, layerMask, null, out hitInfo);
        }

        /// <summary>Nearest solid collider the ray enters (triggers, wheels and colliders holding the origin are passed by).</summary>
        static bool Cast(Vector3 o, Vector3 d, float max, int mask, Rigidbody skip, out RaycastHit hit)
        {
            hit = default;
            bool found = false;
            foreach (var c in colliders.ToArray()) {
                if (!Live(c) || c.isTrigger || (mask & (1 << c.gameObject.layer)) == 0 || !c.WorldBox(out var b)) continue;
                if (skip != null && c.attachedRigidbody == skip) continue;
                float tmin = 0f, tmax = max;
                Vector3 n = Vector3.zero;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++) {
                    var a = b.Axis(i);
                    float aa = a.sqrMagnitude;
                    if (aa < 1e-12f) { miss = true; break; }
                    float oi = Vector3.Dot(o - b.c, a) / aa, di = Vector3.Dot(d, a) / aa;
                    if (Mathf.Abs(di) < 1e-12f) { miss = oi < -1f || oi > 1f; continue; }
                    float t0 = (-1f - oi) / di, t1 = (1f - oi) / di;
                    var ni = -a * Mathf.Sign(di);
                    if (t0 > t1) { float s = t0; t0 = t1; t1 = s; }
                    if (t0 > tmin) { tmin = t0; n = ni; }
                    tmax = Mathf.Min(tmax, t1);
                    miss = tmin > tmax;
                }
                if (miss || n == Vector3.zero || (found && tmin >= hit.distance)) continue;
                found = true;
                hit = new RaycastHit { point = o + d * tmin, normal = n.normalized, distance = tmin, collider = c };
            }
            return found;
        }

        /// <summary>Separating-axis test of two boxes.</summary>
        internal static bool Overlap(Box a, Box b)
        {
            var d = b.c - a.c;
            if (d.magnitude > a.a0.magnitude + a.a1.magnitude + a.a2.magnitude + b.a0.magnitude + b.a1.magnitude + b.a2.magnitude) return false;
            bool Separated(Vector3 ax)
            {
                if (ax.sqrMagnitude < 1e-9f) return false;
                var l = ax.normalized;
                float r = 0f;
                for (int i = 0; i < 3; i++) r += Mathf.Abs(Vector3.Dot(a.Axis(i), l)) + Mathf.Abs(Vector3.Dot(b.Axis(i), l));
                return Mathf.Abs(Vector3.Dot(d, l)) > r;
            }
            for (int i = 0; i < 3; i++) {
                if (Separated(a.Axis(i)) || Separated(b.Axis(i))) return false;
                for (int j = 0; j < 3; j++)
                    if (Separated(Vector3.Cross(a.Axis(i), b.Axis(j)))) return false;
            }
            return true;
        }

        /// <summary>Size of the box around a body's solid colliders, in its own axes (for the inertia).</summary>
        internal static Vector3 LocalSize(Rigidbody rb)
        {
            Vector3 min = Vector3.one * float.MaxValue, max = -min;
            foreach (var c in colliders.ToArray()) {
                if (c == null || c.gameObject == null || c.isTrigger || c.attachedRigidbody != rb || !c.WorldBox(out var b)) continue;
                for (int k = 0; k < 8; k++) {
                    var p = rb.transform.InverseTransformPoint(Corner(b, k));
                    min = Vector3.Min(min, p); max = Vector3.Max(max, p);
                }
            }
            return min.x > max.x ? Vector3.one : Vector3.Max(max - min, Vector3.one * 0.1f);
        }

        static Vector3 Corner(Box b, int k) => b.c + b.a0 * ((k & 1) == 0 ? -1 : 1) + b.a1 * ((k & 2) == 0 ? -1 : 1) + b.a2 * ((k & 4) == 0 ? -1 : 1);

        /// <summary>One fixed step: integrate every awake body, stop bodies at solid colliders without a
        /// Rigidbody (point contacts: wheels by their rays, box corners inside boxes), then send
        /// OnCollision*/OnTrigger* to the objects involved and to the Rigidbody's object.</summary>
        public static void Simulate(float step)
        {
            // Unlike Unity, bodies never collide with one another here, kinematic or not: a box
            // contact needs a collider without a Rigidbody.
            if (step <= 0f) return;
            bodies.RemoveAll(b => b == null || b.gameObject == null);
            colliders.RemoveAll(c => c == null || c.gameObject == null);

            foreach (var rb in bodies.ToArray()) {
                if (Live(rb) && !rb.isKinematic) rb.Integrate(step);
                rb.accel = rb.angAccel = Vector3.zero;
            }

            var live = colliders.FindAll(c => Live(c));
            var owner = new Dictionary<Collider, Rigidbody>();
            foreach (var c in live) owner[c] = c.attachedRigidbody;
            bool Dynamic(Rigidbody rb) => rb != null && Live(rb) && !rb.isKinematic;

            var contacts = new List<Contact>();
            var collisions = new Dictionary<(Collider, Collider), List<ContactPoint>>();

            // wheels: ray down the wheel, as long as its radius
            foreach (var c in live) {
                if (!(c is WheelCollider w)) continue;
                var rb = owner[c];
                var down = -w.transform.up;
                w.grounded = Cast(w.transform.position, down, w.radius + 0.05f, DefaultRaycastLayers, rb, out var hit)
                    && owner.TryGetValue(hit.collider, out var other) && other == null;
                w.hit = w.grounded ? new WheelHit { collider = hit.collider, point = hit.point, normal = hit.normal } : default;
                if (!w.grounded) continue;
                collisions[(w, hit.collider)] = new List<ContactPoint> { new ContactPoint { point = hit.point, normal = hit.normal, thisCollider = w, otherCollider = hit.collider } };
                if (!Dynamic(rb)) continue;
                // A fixed side grip of 0.9 and rolling resistance of 0.015 stand in for the
                // suspension spring and friction curves of Unity's WheelCollider.
                var side = Vector3.ProjectOnPlane(Quaternion.AngleAxis(w.steerAngle, w.transform.up) * w.transform.right, hit.normal).normalized;
                contacts.Add(new Contact { rb = rb, wheel = w, p = hit.point, n = hit.normal, pen = w.radius - hit.distance,
                    t1 = side, t2 = Vector3.Cross(side, hit.normal), mu1 = 0.9f, mu2 = 0.015f, brake = w.brakeTorque / Mathf.Max(w.radius, 0.01f) * step });
            }

            // solid boxes of moving bodies against solid colliders without a Rigidbody
            foreach (var a in live) {
                var rb = owner[a];
                if (a.isTrigger || a is WheelCollider || !Dynamic(rb) || !a.WorldBox(out var ba)) continue;
                foreach (var b in live) {
                    if (b.isTrigger || b is WheelCollider || owner[b] != null || !b.WorldBox(out var bb) || !Overlap(ba, bb)) continue;
                    var points = collisions[(a, b)] = new List<ContactPoint>();
                    // Only corners of the moving box that lie inside the other box make contacts,
                    // so two boxes crossing edge to edge overlap with no contact, where Unity
                    // would still push them apart.
                    for (int k = 0; k < 8; k++) {
                        var p = Corner(ba, k);
                        float pen = float.MaxValue;
                        Vector3 n = Vector3.zero;
                        for (int i = 0; i < 3; i++) {
                            var ax = bb.Axis(i);
                            float len = ax.magnitude;
                            if (len < 1e-6f) { pen = -1f; break; }
                            float u = Vector3.Dot(p - bb.c, ax) / (len * len);
                            float d = (1f - Mathf.Abs(u)) * len;
                            if (d < pen) { pen = d; n = ax / len * Mathf.Sign(u); }
                        }
                        if (pen <= 0f) continue;
                        var vt = Vector3.ProjectOnPlane(rb.PointVelocity(p), n);
                        // Friction is fixed at 0.4 and the colliders' materials are never read,
                        // where Unity combines their PhysicMaterial friction and bounciness.
                        contacts.Add(new Contact { rb = rb, p = p, n = n, pen = pen, t1 = vt.normalized, mu1 = 0.4f });
                        points.Add(new ContactPoint { point = p, normal = n, thisCollider = a, otherCollider = b });
                    }
                }
            }

            Solve(contacts, step);

            // push each body out along its contact normals
            foreach (var group in GroupBy(contacts)) {
                var corr = Vector3.zero;
                group.Sort((x, y) => y.pen.CompareTo(x.pen));
                foreach (var k in group) {
                    float need = k.pen - Vector3.Dot(corr, k.n);
                    if (need > 0f) corr += k.n * need;
                }
                group[0].rb.transform.position += corr;
            }
            foreach (var k in contacts)
                if (k.wheel != null) k.wheel.hit.force = k.jn / step;

            // collision messages: the moving side first, then the collider it met
            foreach (var kv in collisions) {
                var (a, b) = kv.Key;
                if (!Live(a) || !Live(b)) continue;
                var rb = owner[a];
                var rel = rb != null ? rb.velocity : Vector3.zero;
                var back = kv.Value.ConvertAll(c => new ContactPoint { point = c.point, normal = -c.normal, thisCollider = b, otherCollider = a });
                string msg = collisionsPrev.Contains(kv.Key) ? "OnCollisionStay" : "OnCollisionEnter";
                Send(a, msg, new Collision { collider = b, relativeVelocity = rel, contacts = kv.Value.ToArray() }, rb);
                Send(b, msg, new Collision { collider = a, rigidbody = rb, relativeVelocity = -rel, contacts = back.ToArray() }, null);
            }
            foreach (var (a, b) in collisionsPrev) {
                if (collisions.ContainsKey((a, b)) || !Live(a) || !Live(b)) continue;
                var rb = a.attachedRigidbody;
                Send(a, "OnCollisionExit", new Collision { collider = b, contacts = new ContactPoint[0] }, rb);
                Send(b, "OnCollisionExit", new Collision { collider = a, rigidbody = rb, contacts = new ContactPoint[0] }, null);
            }
            collisionsPrev = new HashSet<(Collider, Collider)>(collisions.Keys);

            // triggers: a trigger meets any collider of another body, or a body meets a trigger; tested one
            // pair at a time, so that what a handler moves is seen by the pairs after it
            var triggers = new HashSet<(Collider, Collider)>();
            // Unity finds every trigger overlap during the simulation before any handler runs, so
            // this pair-by-pair order is a difference from Unity.
            for (int i = 0; i < live.Count; i++) {
                var a = live[i];
                var ra = owner[a];
                if (ra == null || a is WheelCollider) continue;
                for (int j = 0; j < live.Count; j++) {
                    var b = live[j];
                    var rbB = owner[b];
                    if (j == i || b is WheelCollider || !(a.isTrigger || b.isTrigger) || rbB == ra || (rbB != null && j < i)) continue;
                    if (!Live(a) || !Live(b) || !a.WorldBox(out var ba) || !b.WorldBox(out var bb) || !Overlap(ba, bb)) continue;
                    triggers.Add((a, b));
                    string msg = triggersPrev.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                    // the side without a Rigidbody (runway box, gate) hears first
                    Send(b, msg, a, rbB);
                    Send(a, msg, b, ra);
                }
            }
            foreach (var (a, b) in triggersPrev) {
                if (triggers.Contains((a, b)) || !Live(a) || !Live(b)) continue;
                Send(b, "OnTriggerExit", a, b.attachedRigidbody);
                Send(a, "OnTriggerExit", b, a.attachedRigidbody);
            }
            triggersPrev = triggers;
        }

        static void Send(Collider c, string msg, object arg, Rigidbody rb)
        {
            if (c == null || c.gameObject == null) return;
            c.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != null && rb.gameObject != c.gameObject)
                rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }

        static List<List<Contact>> GroupBy(List<Contact> contacts)
        {
            var d = new Dictionary<Rigidbody, List<Contact>>();
            foreach (var k in contacts) {
                if (!d.TryGetValue(k.rb, out var l)) d[k.rb] = l = new List<Contact>();
                l.Add(k);
            }
            return new List<List<Contact>>(d.Values);
        }

        /// <summary>Sequential impulses: no restitution; friction bounded by mu times the normal impulse
        /// (a wheel's rolling direction also by its brake).</summary>
        static void Solve(List<Contact> contacts, float step)
        {
            for (int it = 0; it < 8; it++) {
                for (int i = 0; i < contacts.Count; i++) {
                    var k = contacts[it % 2 == 0 ? i : contacts.Count - 1 - i];   // both ways round, so no contact is favoured
                    var rb = k.rb;
                    float vn = Vector3.Dot(rb.PointVelocity(k.p), k.n) + Mathf.Max(-k.pen, 0f) / step;   // a wheel short of the ground may close the gap
                    float jn = Mathf.Max(k.jn - vn * EffectiveMass(rb, k.p, k.n), 0f);
                    rb.ApplyImpulse(k.n * (jn - k.jn), k.p);
                    k.jn = jn;
                    k.j1 = Friction(rb, k.p, k.t1, k.j1, k.mu1 * k.jn);
                    if (k.wheel != null)
                        k.j2 = Friction(rb, k.p, k.t2, k.j2, Mathf.Min(0.8f * k.jn, k.mu2 * k.jn + k.brake));
                }
            }
        }

        static float Friction(Rigidbody rb, Vector3 p, Vector3 t, float j, float limit)
        {
            if (t.sqrMagnitude < 0.5f) return j;
            float vt = Vector3.Dot(rb.PointVelocity(p), t);
            float jt = Mathf.Clamp(j - vt * EffectiveMass(rb, p, t), -limit, limit);
            rb.ApplyImpulse(t * (jt - j), p);
            return jt;
        }

        static float EffectiveMass(Rigidbody rb, Vector3 p, Vector3 n)
        {
            var r = p - rb.WorldCenterOfMass;
            return 1f / (1f / rb.mass + Vector3.Dot(n, Vector3.Cross(rb.InverseInertia(Vector3.Cross(r, n)), r)));
        }
    }
}
