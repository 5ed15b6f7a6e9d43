// Stand-in for UnityEngine's colliders (Unity is not on this machine): each shape is a box in world space
// built from its transform; a WheelCollider touches the ground by a ray of its radius.
namespace UnityEngine
{
    public class PhysicMaterial : Object { }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;

        protected Collider() { Physics.colliders.Add(this); }

        /// <summary>The Rigidbody on this object or the nearest parent, as in Unity.</summary>
        public Rigidbody attachedRigidbody {
            get {
                for (var t = transform; t != null; t = t.parent) {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>Local centre and half size of the shape's box; false for shapes that are no box.</summary>
        internal virtual bool LocalBox(out Vector3 center, out Vector3 half) { center = half = Vector3.zero; return false; }

        internal bool WorldBox(out Physics.Box box)
        {
            box = default;
            if (!LocalBox(out var c, out var h)) return false;
            var tr = transform;
            box.c = tr.TransformPoint(c);
            box.a0 = tr.TransformPoint(c + new Vector3(h.x, 0, 0)) - box.c;
            box.a1 = tr.TransformPoint(c + new Vector3(0, h.y, 0)) - box.c;
            box.a2 = tr.TransformPoint(c + new Vector3(0, 0, h.z)) - box.c;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override bool LocalBox(out Vector3 c, out Vector3 h) { c = center; h = size * 0.5f; return true; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;   // 0 x, 1 y, 2 z
        internal override bool LocalBox(out Vector3 c, out Vector3 h)
        {
            c = center;
            h = Vector3.one * radius;
            h[direction] = Mathf.Max(radius, height * 0.5f);
            return true;
        }
    }

    /// <summary>The mesh is missing art, so the collider is the unit box of its transform (scale it to size).</summary>
    public class MeshCollider : Collider
    {
        internal override bool LocalBox(out Vector3 c, out Vector3 h) { c = Vector3.zero; h = Vector3.one * 0.5f; return true; }
    }

    public struct WheelHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float force;
    }

    /// <summary>A wheel without suspension travel: it is grounded when a ray down its transform from its centre
    /// meets a collider within its radius; Physics.Simulate then holds the body up at that point, with side
    /// grip, rolling resistance and brakeTorque as friction.</summary>
    public class WheelCollider : Collider
    {
        public float radius = 0.5f;
        public float brakeTorque;
        public float steerAngle;    // degrees about the wheel's up: turns the rolling direction
        internal bool grounded;
        internal WheelHit hit;

        public bool isGrounded => grounded;

        public bool GetGroundHit(out WheelHit wheelHit)
        {
            wheelHit = hit;
            return grounded;
        }
    }
}
