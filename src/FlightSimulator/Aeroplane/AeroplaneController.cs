using System.Collections;
using UnityEngine;

namespace FlightSimulator.Aeroplane
{
    /// <summary>
    /// Flies the plane on its Rigidbody from the inputs given to Move, with the selected plane's table
    /// values: thrust = throttle × max_engine_power; lift up to lift × forward speed² (more with flaps),
    /// used to bend the flight path toward the nose and hold it against gravity, so below
    /// controlFailSpeed (the stall speed) the plane sinks; drag rising with speed², flaps and gear;
    /// control torques growing with airspeed. It also keeps the flight state the instruments read and
    /// reports the touchdown on a landing path to the FlightManager.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class AeroplaneController : MonoBehaviour
    {
        const float FlapLift = 0.35f;           // full flaps give 35% more lift at a speed
        const float PathAlignRate = 1.5f;       // 1/s: how fast the lift turns the flight path toward the nose
        const float SideDamping = 1f;           // 1/s: sideways airflow is taken out at this rate
        const float Weathervane = 4f;           // rad/s² per radian between nose and airflow
        const float GroundAir = 0.1f;           // the share of the sideways airflow's push and turn left on the wheels
        const float GustTurn = 0.02f;           // rad/s² per metre of offset and m/s of gust
        const float PitchRate = 0.6f, RollRate = 1.5f, YawRate = 0.3f;  // rad/s² at full input and effect scale 1
        const float TopSpeedRatio = 3f;         // full thrust meets the drag at this many times the stall speed
        const float TrimAngle = 10f;            // degrees the nose rides above the airflow at the stall speed
        const float SteerAngle = 20f;           // degrees the nose wheel turns at full roll input

        public Transform TR { get; private set; }
        public Rigidbody Rigid_Body { get; private set; }
        /// <summary>[0] front, [1] left main, [2] right main; filled by AeroplaneAnimator.</summary>
        public WheelCollider[] Wheels { get; private set; }
        /// <summary>The cockpit, in the plane's local space.</summary>
        public Vector3 HeadPosition { get; private set; }

        public float RunwayPosY { get; set; }
        public float AileronClamp { get; set; }
        public float RollInput { get; private set; }
        public float PitchInput { get; private set; }
        public float Throttle { get; private set; }
        public float GearBrakes { get; private set; }
        public float FlapInput { get; private set; }
        /// <summary>Radians, positive for a right bank.</summary>
        public float RollAngle { get; private set; }
        /// <summary>Radians, positive for nose down.</summary>
        public float PitchAngle { get; private set; }
        /// <summary>m/s along the nose.</summary>
        public float ForwardSpeed { get; set; }
        /// <summary>m/s, positive climbing.</summary>
        public float VerticalSpeed { get; set; }
        public bool isOnRunway { get; set; }
        /// <summary>World height in metres.</summary>
        public float Altitude { get; private set; }
        /// <summary>Height above the runway (RunwayPosY).</summary>
        public float AbsoluteAltitude { get; private set; }
        public float AboveGroundLevel { get; private set; }

        Global.plane_info info;
        AeroplaneAnimator animator;
        WeatherManager weather;
        float yaw_input;
        float engine_power_scale = 1f;
        float previous_vertical_speed;
        bool frozen;
        bool touching;
        Vector3 gust, gust_offset;


        private void Awake()
        {
            g.plane_controller = this;
            TR = transform;
            Rigid_Body = GetComponent<Rigidbody>();
            Wheels = new WheelCollider[3];
            AileronClamp = 1f;

            if (g.gl != null) {
                info = g.gl.PlaneInfo[g.gl.SelectedPlaneModel];
            } else {
                // Without the tables: a 70 t airliner stalling at 60 m/s.
                info = new Global.plane_info { mass = 70000f, max_engine_power = 240000f, lift = 70000f * 9.81f / 3600f,
                    pitchEffectScale = 1f, rollEffectScale = 1f, controlFailSpeed = 60f };
            }
            Rigid_Body.mass = info.mass;
            Rigid_Body.drag = 0f;
            Rigid_Body.angularDrag = 2f;
            HeadPosition = new Vector3(0f, 4f, info.front_camera_z);
        }


        /// <summary>
        /// Waits a frame so AeroplaneManager has placed the plane, then gives an airborne start its speed.
        /// </summary>
        private IEnumerator Start()
        {
            animator = GetComponentInChildren<AeroplaneAnimator>();
            weather = FindObjectOfType<WeatherManager>();
            yield return null;

            if (!frozen && !FlightManager.IsTakeOff()) {
                SetStartVelocity();
            }
        }


        /// <summary>
        /// Reads the state the last physics step left: speeds, attitude, heights, ground contact, and the
        /// touchdown on a landing path.
        /// </summary>
        private void FixedUpdate()
        {
            if (frozen) {
                return;
            }

            previous_vertical_speed = VerticalSpeed;
            VerticalSpeed = Rigid_Body.velocity.y;
            CalculateRollAndPitchAngles();
            CalculateForwardSpeed();
            CalculateAltitude();

            bool main_gear = IsOnRunwayWheel(1) || IsOnRunwayWheel(2);
            isOnRunway = touching || IsGrounded(0) || IsGrounded(1) || IsGrounded(2);
            touching = false;

            for (int i = 0; i < Wheels.Length; i++) {
                if (Wheels[i] != null) {
                    // Full brake holds about 0.45 g with the weight on three wheels.
                    Wheels[i].brakeTorque = GearBrakes * 0.15f * info.mass * 9.81f * Wheels[i].radius;
                }
            }

            if (main_gear && g.flight_mgr != null && !g.flight_mgr.MissionEnd && !g.flight_mgr.LandingChecked
                && FlightManager.IsLandingPath() && !FlightManager.IsBellyLanding()) {
                if (g.flight_mgr.CheckLanding() && ForwardSpeed < info.controlFailSpeed) {
                    g.flight_mgr.FlightFinish(FlightManager.ResultType.LANDING_SPEED_SLOW);
                }
            }
        }


        /// <summary>
        /// Contacts of the plane's own colliders (wheels included) with solid ground. A body part on the
        /// runway of a landing path is the touchdown of a belly landing, or a landing with the gear up;
        /// a body part on anything else is a crash.
        /// </summary>
        private void OnCollisionEnter(Collision coll)
        {
            touching = true;
            if (frozen || g.flight_mgr == null || g.flight_mgr.MissionEnd) {
                return;
            }
            if (coll.contacts.Length > 0 && coll.contacts[0].thisCollider is WheelCollider) {
                return;
            }

            int tag;
            if (int.TryParse(coll.gameObject.tag, out tag) && tag == g.flight_mgr.RunwayTag) {
                if (FlightManager.IsLandingPath() && !g.flight_mgr.LandingChecked) {
                    if (FlightManager.IsBellyLanding()) {
                        g.flight_mgr.CheckLanding();
                    } else if (!IsLandingGearDown()) {
                        g.flight_mgr.FlightFinish(FlightManager.ResultType.NOT_LANDING_GEAR);
                    }
                }
            } else {
                g.flight_mgr.FlightFinish(FlightManager.ResultType.CRASH);
            }
        }

        private void OnCollisionStay(Collision coll)
        {
            touching = true;
        }


        public void Move(float roll, float pitch, float yaw, float throttle, float brake, float flap)
        {
            RollInput = Mathf.Clamp(roll, -AileronClamp, AileronClamp);
            PitchInput = Mathf.Clamp(pitch, -1f, 1f);
            yaw_input = Mathf.Clamp(yaw, -1f, 1f);
            Throttle = Mathf.Clamp01(throttle);
            GearBrakes = Mathf.Clamp01(brake);
            FlapInput = Mathf.Clamp01(flap);

            if (frozen) {
                return;
            }

            CalculateRollAndPitchAngles();
            CalculateForwardSpeed();

            Vector3 forward = TR.forward;
            // The air moves with the wind and the gust (knots, as FlightInfo shows it).
            Vector3 wind = ((weather != null ? weather.WindSpeed : Vector3.zero) + gust) / GameConstants.Unit.Ms2Knot;
            Vector3 air = Rigid_Body.velocity - wind;
            float air_speed = air.magnitude;
            float forward_air_speed = Mathf.Max(0f, Vector3.Dot(air, forward));
            // Control surfaces and the tail bite with airspeed, fully from the stall speed on.
            float control = Mathf.Clamp01(forward_air_speed / info.controlFailSpeed);
            bool on_ground = IsGrounded(0) || IsGrounded(1) || IsGrounded(2);

            Rigid_Body.AddForce(forward * Throttle * info.max_engine_power * engine_power_scale);

            if (air_speed > 0.5f) {
                Vector3 air_dir = air / air_speed;
                float drag = info.max_engine_power / Mathf.Pow(info.controlFailSpeed * TopSpeedRatio, 2f)
                    * (1f + 0.6f * FlapInput + (IsLandingGearDown() ? 0.3f : 0f));
                Rigid_Body.AddForce(-air_dir * drag * air_speed * air_speed);

                // Lift is perpendicular to the airflow in the plane's up direction. It turns the path
                // toward the nose and holds the path against gravity (more of it in a bank), within what
                // the wing gives at this speed.
                Vector3 lift_dir = Vector3.ProjectOnPlane(TR.up, air_dir).normalized;
                Vector3 vertical = Vector3.ProjectOnPlane(Vector3.up, air_dir).normalized;
                float bank_cos = Vector3.Dot(lift_dir, vertical);
                bank_cos = bank_cos < 0f ? Mathf.Min(bank_cos, -0.3f) : Mathf.Max(bank_cos, 0.3f);
                // The wing needs an angle of attack to hold the weight (TrimAngle at the stall speed, less
                // with speed and flaps): the nose rides that much above the path, and the path turns
                // toward, and the nose into the airflow from, the wing's direction below the nose. On its
                // wheels the wing lifts only as the nose rises to that angle above the runway, so a level
                // plane rests on them, gusts or not.
                float max_lift = info.lift * forward_air_speed * forward_air_speed * (1f + FlapLift * FlapInput) / info.mass;
                float aoa = TrimAngle * Mathf.Clamp01(-Physics.gravity.y / Mathf.Max(max_lift, 0.01f));
                Vector3 wing = Quaternion.AngleAxis(aoa, TR.right) * forward;
                Vector3 path_turn = Vector3.ProjectOnPlane(wing, air_dir) * air_speed * PathAlignRate;
                float hold = -Physics.gravity.y * vertical.y / bank_cos;
                float lift = on_ground ? (Mathf.Max(Vector3.Dot(path_turn, lift_dir), 0f) + hold) * Mathf.Clamp01(forward.y / Mathf.Max(Mathf.Sin(aoa * Mathf.Deg2Rad), 0.01f))
                    : Vector3.Dot(path_turn, lift_dir) + hold;
                Rigid_Body.AddForce(lift_dir * Mathf.Clamp(lift, -0.5f * max_lift, max_lift), ForceMode.Acceleration);

                // Sideways airflow is taken out and the nose turns into the airflow, and a gust turns the
                // plane by where it strikes (on the wheels only sideways and weakly, as the airspeed grows).
                Rigid_Body.AddForce(-TR.right * Vector3.Dot(air, TR.right) * SideDamping * control * (on_ground ? GroundAir : 1f), ForceMode.Acceleration);
                Vector3 vane = Vector3.Cross(wing, air_dir) * Weathervane + Vector3.Cross(gust_offset, gust / GameConstants.Unit.Ms2Knot) * GustTurn;
                Rigid_Body.AddTorque(on_ground ? Vector3.Project(vane, TR.up) * control * GroundAir : vane * Mathf.Max(control, 0.2f), ForceMode.Acceleration);
            }

            Vector3 torque = TR.right * PitchInput * info.pitchEffectScale * PitchRate
                + TR.up * yaw_input * YawRate;
            if (!on_ground) {
                torque -= forward * RollInput * info.rollEffectScale * RollRate;
            }
            // On its wheels the roll input steers the nose wheel.
            if (Wheels[0] != null) {
                Wheels[0].steerAngle = RollInput * SteerAngle;
            }
            Rigid_Body.AddTorque(torque * control, ForceMode.Acceleration);
        }


        /// <summary>
        /// Frozen, the plane is kinematic and still; Move only records the inputs.
        /// </summary>
        public void Freeze(bool freeze = true)
        {
            frozen = freeze;
            Rigid_Body.isKinematic = freeze;
            Rigid_Body.velocity = Vector3.zero;
            Rigid_Body.angularVelocity = Vector3.zero;
        }

        public bool IsStall()
        {
            return !frozen && !isOnRunway && ForwardSpeed < info.controlFailSpeed;
        }

        /// <summary>
        /// The gear objects are shown only when the gear is down and locked.
        /// </summary>
        public bool IsLandingGearDown()
        {
            return animator == null || animator.LandingGearTr.Length == 0 || animator.LandingGearTr[0].gameObject.activeSelf;
        }

        /// <summary>
        /// The vertical speed one fixed step ago, from before the wheels stopped the sink.
        /// </summary>
        public float GetPreviousVerticalSpeed()
        {
            return previous_vertical_speed;
        }

        /// <summary>
        /// One engine out: half the thrust.
        /// </summary>
        public void SetEngineTroubleState()
        {
            engine_power_scale = 0.5f;
        }

        /// <summary>
        /// Along the nose at the mission's plane_speed (m/s) in the first scene of a mission,
        /// otherwise at 1.6 × the stall speed; standing still for a take-off.
        /// </summary>
        public void SetStartVelocity()
        {
            float speed = info.controlFailSpeed * 1.6f;
            if (g.gl != null && !g.gl.FreeFlight && g.gl.CurrentSceneIdx == 0 && g.gl.MissionInfo[g.gl.SelectedMission].plane_speed > 0f) {
                speed = g.gl.MissionInfo[g.gl.SelectedMission].plane_speed;
            }
            Rigid_Body.velocity = FlightManager.IsTakeOff() ? Vector3.zero : TR.forward * speed;
            Rigid_Body.angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// A gust: the vector is an acceleration given for one fixed step.
        /// </summary>
        public void AddInstantExternalForce(Vector3 force)
        {
            Rigid_Body.AddForce(force, ForceMode.Acceleration);
        }

        /// <summary>
        /// Turbulence: WindNoise's gust, a wind velocity in knots (as WindSpeed) held until the next call
        /// and added to the wind the plane flies in, striking at its offset (metres) from the centre.
        /// Zero vectors end it.
        /// </summary>
        public void ApplyExternalForce(Vector3 force, Vector3 offset)
        {
            gust = force;
            gust_offset = offset;
        }

        public void CalculateRollAndPitchAngles()
        {
            Vector3 forward = TR.forward;
            PitchAngle = Mathf.Atan2(-forward.y, new Vector2(forward.x, forward.z).magnitude);
            RollAngle = Mathf.Atan2(-TR.right.y, TR.up.y);
        }

        public void CalculateAltitude()
        {
            Altitude = TR.position.y;
            AbsoluteAltitude = TR.position.y - RunwayPosY;
            RaycastHit hit;
            // Layer mask 1 is the Default layer, which the ground is on and the plane is not.
            AboveGroundLevel = Physics.Raycast(new Ray(TR.position, Vector3.down), out hit, Mathf.Infinity, 1) ? hit.distance : TR.position.y;
        }

        public void CalculateForwardSpeed()
        {
            ForwardSpeed = Mathf.Max(0f, Vector3.Dot(Rigid_Body.velocity, TR.forward));
        }

        bool IsGrounded(int wheel)
        {
            return Wheels[wheel] != null && Wheels[wheel].enabled && Wheels[wheel].isGrounded;
        }

        bool IsOnRunwayWheel(int wheel)
        {
            WheelHit hit;
            int tag;
            return IsGrounded(wheel) && Wheels[wheel].GetGroundHit(out hit)
                && g.flight_mgr != null && int.TryParse(hit.collider.tag, out tag) && tag == g.flight_mgr.RunwayTag;
        }
    }
}
