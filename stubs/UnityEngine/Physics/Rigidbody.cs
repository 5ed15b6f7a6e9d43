// Stand-in for UnityEngine.Rigidbody (Unity is not on this machine): a body that Physics.Simulate integrates each fixed step.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic;
        /// <summary>
        /// Unity computes centerOfMass from the colliders unless it is set; here it stays at the
        /// transform's origin until set.
        /// </summary>
        public Vector3 velocity, angularVelocity, centerOfMass;
        Vector3 inertia;
        internal Vector3 accel, angAccel;   // summed this step, as accelerations

        public Rigidbody() { Physics.bodies.Add(this); }

        /// <summary>Diagonal inertia in local axes; unless set, that of a solid box around the body's colliders.</summary>
        public Vector3 inertiaTensor {
            get {
                // Unity recalculates an automatic tensor when colliders change; here the first
                // computed value is kept, and only setting it to zero makes it recompute.
                if (inertia == Vector3.zero) {
                    var size = Physics.LocalSize(this);
                    inertia = mass / 12f * new Vector3(size.y * size.y + size.z * size.z, size.x * size.x + size.z * size.z, size.x * size.x + size.y * size.y);
                }
                return inertia;
            }
            set { inertia = value; }
        }

        internal Vector3 WorldCenterOfMass => transform.TransformPoint(centerOfMass);

        internal Vector3 InverseInertia(Vector3 w)
        {
            var q = transform.rotation;
            var l = Quaternion.Inverse(q) * w;
            var i = inertiaTensor;
            return q * new Vector3(l.x / i.x, l.y / i.y, l.z / i.z);
        }

        internal Vector3 PointVelocity(Vector3 p) => velocity + Vector3.Cross(angularVelocity, p - WorldCenterOfMass);

        internal void ApplyImpulse(Vector3 j, Vector3 p)
        {
            velocity += j / mass;
            angularVelocity += InverseInertia(Vector3.Cross(p - WorldCenterOfMass, j));
        }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            switch (mode) {
                case ForceMode.Force: accel += f / mass; break;
                case ForceMode.Acceleration: accel += f; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }

        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            switch (mode) {
                case ForceMode.Force: angAccel += InverseInertia(t); break;
                case ForceMode.Acceleration: angAccel += t; break;
                case ForceMode.Impulse: angularVelocity += InverseInertia(t); break;
                default: angularVelocity += t; break;
            }
        }

        public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(position - WorldCenterOfMass, f), mode);
        }

        /// <summary>One step of semi-implicit Euler about the centre of mass; drag as Unity's 1 - drag*dt.</summary>
        internal void Integrate(float dt)
        {
            velocity += (accel + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            angularVelocity += angAccel * dt;
            angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            angularVelocity = Vector3.ClampMagnitude(angularVelocity, 7f);
            var tr = transform;
            var com = WorldCenterOfMass;
            float w = angularVelocity.magnitude;
            if (w > 1e-6f) {
                var dq = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w);
                tr.rotation = (dq * tr.rotation).normalized;
                tr.position = com + dq * (tr.position - com);
            }
            tr.position += velocity * dt;
        }
    }
}
