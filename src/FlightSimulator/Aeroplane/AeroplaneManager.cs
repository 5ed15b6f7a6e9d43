/*
 * Creates the chosen aircraft model under this object and sets its starting pose for the current
 * flight mode. Awake instantiates the model prefab named by g.gl, or a fixed default when g.gl is
 * null, and places the two trail anchors as mirror images across the local x axis. Start is a
 * coroutine that Unity runs after Awake. It picks the world pose: the takeoff runway, a random
 * point in the air for free flight, a per-mission approach to the landing runway, or the start of
 * g.spline. For takeoffs it then lowers the aircraft until its first landing-gear wheel rests on
 * the ground, and it ends by calling g.flight_mgr.InitAltitudeSoundPlayed a few frames later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FlightSimulator.Aeroplane
{
    /// <summary>
    /// The model becomes a child of this object, and every position and rotation set in Start is
    /// applied to this object's own transform, so the model and the trail anchors move with it.
    /// </summary>
    public class AeroplaneManager : MonoBehaviour
    {
        public CameraManager camera_mgr;
        /// <summary>
        /// When g.gl is not null, initAirplane writes trails[0] and trails[1], so the array needs
        /// at least two entries. Start does not use this field; it looks up TrailRenderers under a
        /// child named "Trails" instead.
        /// </summary>
        public Transform[] trails;


        /// <summary>
        /// The model is chosen and instantiated here, before Start, so its AeroplaneAnimator and
        /// WheelCollider children already exist when Start's takeoff branch searches for them.
        /// </summary>
        private void Awake()
        {
            string airplane_model;
            // With no g.gl the fixed name "A320neo" is used, so a prefab at Resources path
            // "Airplane/A320neo" must exist for this path.
            if (null == g.gl) {
                airplane_model = "A320neo";
            } else {
                // SelectedPlaneModel indexes PlaneInfo. The same entry later supplies trail_pos in
                // initAirplane and height in initTransform, so all three reads describe one model.
                airplane_model = g.gl.PlaneInfo[g.gl.SelectedPlaneModel].name;
            }

            initAirplane(airplane_model);
        }


        /// <summary>
        /// Runs as a coroutine so that frame waits can follow the placement: the pose is set first,
        /// then the takeoff ground snap a frame later, then the altitude sound setup.
        /// </summary>
        private IEnumerator Start ()
        {
            // Nothing in initTransform waits, so the whole pose is in place before the first
            // yield.
            initTransform();

            // The ground snap below runs on the frame after the pose was set.
            yield return null;
            if (FlightManager.IsTakeOff())
            {
                var ani = GetComponentInChildren<AeroplaneAnimator>();
                // Without an animator the coroutine ends here, so neither the trail reset below
                // nor InitAltitudeSoundPlayed runs on this path.
                if (ani == null) {
                    yield break;
                }

                // This local hides the trails field and holds every TrailRenderer under the child
                // named "Trails". The result of Find is used directly, so that child must exist.
                var trails = transform.Find("Trails").GetComponentsInChildren<TrailRenderer>();
                foreach (var tr in trails) {
                    // A negative trail time keeps no trail points while the aircraft is moved
                    // down, so the jump is not drawn as a streak. The time is set back to 1 one
                    // frame later.
                    tr.time = -1;
                }

                // The first entry of LandingGearTr is the only wheel measured, and the whole
                // aircraft is shifted until that wheel touches.
                var wheel_pivot = ani.LandingGearTr[0];
                var ray = new Ray(transform.position, Vector3.down);
                RaycastHit hit;
                // The downward ray tests layer mask 1, which is layer 0 only, with no distance
                // limit. On a hit, the height is the distance to that surface. With no hit,
                // transform.position.y is used, which treats the ground as lying at y = 0.
                var above_ground_level = Physics.Raycast(ray, out hit, Mathf.Infinity, 1) ? hit.distance : transform.position.y;
                var wheel_collider = wheel_pivot.GetComponentInChildren<WheelCollider>();
                // Lowers the root by the height plus the pivot's and collider's local y offsets
                // minus the wheel radius, which puts the wheel bottom on the hit point. Example:
                // height 3, pivot y -1.5, collider y -0.2, radius 0.5. The wheel bottom sits 2.2
                // below the root and the ground 3 below, so the root moves down 3 - 1.5 - 0.2 -
                // 0.5 = 0.8. A negative result raises the aircraft instead. The local offsets are
                // read as distances straight down from the root.
                transform.position -= Vector3.up * (above_ground_level + wheel_pivot.localPosition.y
                                                    + wheel_collider.transform.localPosition.y - wheel_collider.radius);
                // One frame passes after the move while the trail time is still negative.
                yield return null;

                foreach (var tr in trails) {
                    // TrailRenderer.time is in seconds, so each trail now keeps points for one
                    // second again.
                    tr.time = 1;
                }
            }

            // Every path that reaches here waits once more. The call below therefore comes two
            // frames after initTransform when not taking off, and three frames after it on
            // takeoff.
            yield return null;
            g.flight_mgr.InitAltitudeSoundPlayed();
        }


        /// <summary>
        /// Loads the prefab "Airplane/&lt;name&gt;" from Resources, instantiates it and parents it
        /// under this object. When g.gl exists, it also positions the trail anchors for that model.
        /// </summary>
        void initAirplane(string airplane_name)
        {
            // Resources.Load returns null for an unknown path, and Instantiate then throws, so the
            // name must match a prefab exactly.
            var airplane = Instantiate<Transform>(Resources.Load<Transform>("Airplane/" + airplane_name));
            // Passing false keeps the prefab's own local position, rotation and scale relative to
            // this object, so the model lines up with the root wherever the root currently is.
            airplane.SetParent(transform, false);

            if (null != g.gl)
            {
                var x = g.gl.PlaneInfo[g.gl.SelectedPlaneModel].trail_pos;
                trails[0].localPosition = x;
                // The second anchor mirrors the first across the local x axis. For example,
                // trail_pos (12, 1, -3) puts trails[0] at (12, 1, -3) and trails[1] at (-12, 1,
                // -3).
                trails[1].localPosition = new Vector3(-x.x, x.y, x.z);
            }
        }

        /// <summary>
        /// Picks one start pose with this priority: free flight first, then a takeoff or landing
        /// mission, then the start of g.spline. If none of these applies, the transform keeps the
        /// pose it already had.
        /// </summary>
        private void initTransform()
        {
            // In free flight only the takeoff flag matters; any other free-flight mode starts in
            // the air at a random spot.
            if (g.gl.FreeFlight)
            {
                if (FlightManager.IsTakeOff())
                {
                    // Places the root above the runway marker by the model's height from PlaneInfo
                    // and copies the marker's rotation. Start's takeoff branch later corrects the
                    // height against the actual ground.
                    transform.position = g.tr_runway_takeoff.position + Vector3.up * g.gl.PlaneInfo[g.gl.SelectedPlaneModel].height;
                    transform.rotation = g.tr_runway_takeoff.rotation;
                }
                else
                {
                    var position = Vector3.zero;
                    var euler = Vector3.zero;
                    
                    // The scene named "Lukla" gets its own spawn box; Equals here is an exact,
                    // case-sensitive match.
                    if (SceneManager.GetActiveScene().name.Equals("Lukla"))
                    {
                        // These Random.Range calls take integer arguments, so each result is a
                        // whole number and the upper bound is excluded: x falls in [-30000, 29999]
                        // and z in [-30000, -10001].
                        position.x = Random.Range(-30000, 30000);
                        position.z = Random.Range(-30000, -10000);
                        // The height is drawn as a whole number in [20000, 20999] and divided by
                        // GameConstants.Unit.Meter2Feet before it is used as y.
                        position.y = Random.Range(20000, 21000) / GameConstants.Unit.Meter2Feet;
                    }
                    else
                    {
                        // One draw is assigned to both x and z, so the spawn point always lies on
                        // the x = z diagonal. For example, a draw of 1200 gives (1200, y, 1200).
                        position.x = position.z = Random.Range(-30000, 30000);
                        position.y = Random.Range(6000, 10000) / GameConstants.Unit.Meter2Feet;
                    }

                    // The heading is a whole number of degrees in [0, 359] around world y. Pitch
                    // and roll stay 0, so the aircraft starts level.
                    euler.y = Random.Range(0, 360);

                    transform.position = position;
                    transform.eulerAngles = euler;
                }
            }
            else if (FlightManager.IsTakeOffOrLanding())
            {
                // A mission takeoff uses the same placement as a free-flight takeoff.
                if (FlightManager.IsTakeOff())
                {
                    transform.position = g.tr_runway_takeoff.position + Vector3.up * g.gl.PlaneInfo[g.gl.SelectedPlaneModel].height;
                    transform.rotation = g.tr_runway_takeoff.rotation;
                }
                else if (FlightManager.IsLanding())
                {
                    // Landing missions take their pose from the per-mission table in
                    // initLandingMissionStartPosition.
                    initLandingMissionStartPosition();
                }
            }
            else if (null != g.spline)
            {
                // Only reached when neither free flight nor a takeoff or landing mission applies;
                // the aircraft then starts at the first point of the spline.
                InitSplineStartPosition();

                if (g.gl.SelectedMission == GameConstants.Mission.BombInPlane)
                {
                    var pos = transform.position;
                    // Backs off 800 units against the spline's starting direction and keeps the
                    // heading set by InitSplineStartPosition. For example, start (0, 300, 0) with
                    // direction (0, 0, 1) becomes (0, 300, -800) before y is overwritten.
                    pos -= g.spline.GetDirection(0f) * 800;
                    // The height is then fixed at 670.56, whatever the spline's own height at its
                    // start.
                    pos.y = 670.56f;
                    transform.position = pos;
                }
            }
        }

        /// <summary>
        /// Puts the aircraft at parameter 0 of g.spline, facing along the path's direction there.
        /// LookRotation uses world up, so roll is 0. The method requires g.spline to be set.
        /// </summary>
        public void InitSplineStartPosition()
        {
            transform.position = g.spline.GetPoint(0f);
            transform.rotation = Quaternion.LookRotation(g.spline.GetDirection(0f));
        }


        /// <summary>
        /// Each case builds the pose in three steps. It turns the runway's forward vector by a
        /// first yaw, then places the aircraft that many units back along the turned vector from
        /// the runway marker, raised by an altitude divided by Meter2Feet. It then turns the vector
        /// by a second yaw and faces along the result. The aircraft ends up on a line at the first
        /// yaw from the runway axis, heading at the sum of both yaws from the runway heading.
        /// </summary>
        private void initLandingMissionStartPosition()
        {
            var pos = Vector3.zero;
            var euler = Vector3.zero;

            // Quaternion.Euler(0, a, 0) * v turns v by a degrees about world y, with positive
            // angles turning clockwise when seen from above.
            var airplane_dir = g.tr_runway_landing.forward;

            // Missions with no case leave pos and euler at zero, so the aircraft is put at the
            // world origin, level and facing world +z.
            switch (g.gl.SelectedMission)
            {
                case GameConstants.Mission.BasicLanding1:
                    // The distance is 40000 scaled by 0.305, which is 12200 units straight back
                    // along the runway axis. With no turn, the aircraft faces the runway heading.
                    pos = g.tr_runway_landing.position - airplane_dir * 40000 * 0.305f
                        + Vector3.up * 1500f / GameConstants.Unit.Meter2Feet;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case 6:
                    // Worked example: the first turn of -4 degrees puts the aircraft 17400 units
                    // back on a line turned 4 degrees from the runway axis. The second turn of -6
                    // degrees then gives a heading 10 degrees from the runway heading, on the same
                    // side.
                    airplane_dir = Quaternion.Euler(0, -4, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 17400f
                        + Vector3.up * 4500f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -6, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case 7:
                    airplane_dir = Quaternion.Euler(0, 8, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 18560f
                        + Vector3.up * 4500f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 12, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case 8:
                    airplane_dir = Quaternion.Euler(0, -15, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 18560f
                        + Vector3.up * 4800f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -30, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case 9:
                    airplane_dir = Quaternion.Euler(0, 30, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 18560f
                        + Vector3.up * 6000f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 60, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.IntermediateLanding3:
                    airplane_dir = Quaternion.Euler(0, -70, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 8700f
                        + Vector3.up * 6000f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -110, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case 11:
                    // The turns here are 135 and then -45 degrees, so the aircraft ends up heading
                    // 90 degrees from the runway heading, perpendicular to it.
                    airplane_dir = Quaternion.Euler(0, 135, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 11600f
                        + Vector3.up * 8500f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -45, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case 12:
                    airplane_dir = Quaternion.Euler(0, -80, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 5800f
                        + Vector3.up * 7000f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 20, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case 13:
                    // A 180-degree turn reverses the vector, so subtracting it places the aircraft
                    // 10000 units ahead of the runway marker along the runway's forward direction.
                    // With no second turn, it faces opposite to the runway heading.
                    airplane_dir = Quaternion.Euler(0, 180, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 10000f
                        + Vector3.up * 10000f / GameConstants.Unit.Meter2Feet;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.RegularFlight1:
                    pos = g.tr_runway_landing.position - airplane_dir * 18000f
                        + Vector3.up * 6000f / GameConstants.Unit.Meter2Feet;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case 16:
                    // Both turns are -45 degrees, giving a line at -45 degrees and a heading of
                    // -90 degrees from the runway heading.
                    airplane_dir = Quaternion.Euler(0, -45, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 5800f
                        + Vector3.up * 8300f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -45, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.PrecisionLanding1:
                    airplane_dir = Quaternion.Euler(0, -25, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 14000f
                        + Vector3.up * 3500f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -30, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.AileronProblem:
                    airplane_dir = Quaternion.Euler(0, 45, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 2000f
                        + Vector3.up * 4500f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 135, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case 20:
                    airplane_dir = Quaternion.Euler(0, -20, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 7540f
                        + Vector3.up * 1600f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -70, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.ObstacleOnRunway:
                    pos = g.tr_runway_landing.position - airplane_dir * 10500f
                        + Vector3.up * 2800f / GameConstants.Unit.Meter2Feet;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case 22:
                    airplane_dir = Quaternion.Euler(0, -20, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 18000f
                        + Vector3.up * 3000f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 20, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.RegularFlight2:
                    airplane_dir = Quaternion.Euler(0, -160, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 30000f
                        + Vector3.up * 10500f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -10, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.Turbulence1:
                    pos = g.tr_runway_landing.position - airplane_dir * 10450f
                        + Vector3.up * 2800f / GameConstants.Unit.Meter2Feet;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.LowFuel:
                    pos = g.tr_runway_landing.position - airplane_dir * 4000f
                        + Vector3.up * 9300f / GameConstants.Unit.Meter2Feet;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.AlpineLanding:
                    airplane_dir = Quaternion.Euler(0, 20, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 17376f
                        + Vector3.up *5200f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 15, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.LandingAtCenter1:
                    airplane_dir = Quaternion.Euler(0, -40, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 14000f
                        + Vector3.up * 5200f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -110, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.EngineTrouble1:
                    airplane_dir = Quaternion.Euler(0, 25, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 18000f
                        + Vector3.up * 4700f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -25, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.PrecisionLanding2:
                    airplane_dir = Quaternion.Euler(0, 5, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 10500f
                        + Vector3.up * 2800f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 5, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.OnScheduleLanding1:
                    airplane_dir = Quaternion.Euler(0, 30, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 14000f
                        + Vector3.up * 3000f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 60, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.ShortestLanding:
                    airplane_dir = Quaternion.Euler(0, 10, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 10500f
                    + Vector3.up * 2800f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 20, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.RegularFlight3:
                    // This case mirrors RegularFlight2: turns of +160 and +10 degrees instead of
                    // -160 and -10, with the same distance and altitude. The start is therefore
                    // the mirror image across the runway axis, heading 170 degrees from the runway
                    // heading.
                    airplane_dir = Quaternion.Euler(0, 160, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 30000f
                    + Vector3.up * 10500f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 10, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.Turbulence2:
                    airplane_dir = Quaternion.Euler(0, 130, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 30000f
                    + Vector3.up * 8000f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 20, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.LandingAtCenter2:
                    airplane_dir = Quaternion.Euler(0, -100, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 18000f
                    + Vector3.up * 9200f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 30, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case 37:
                    airplane_dir = Quaternion.Euler(0, 30, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 18000f
                    + Vector3.up * 7200f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 90, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.RegularFlight4:
                    // Turns of 185 and then -5 degrees add up to 180, so the aircraft faces
                    // exactly opposite to the runway heading while sitting 5 degrees off the
                    // extended axis.
                    airplane_dir = Quaternion.Euler(0, 185, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 30000f
                    + Vector3.up * 9300f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -5, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.EngineTrouble2:
                    airplane_dir = Quaternion.Euler(0, -30, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 12000f
                    + Vector3.up * 4300f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -60, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                // The altitude literals in this case and several later ones are integers.
                // Multiplying Vector3.up by an int converts it to float, so these cases compute
                // the same way as the float ones.
                case GameConstants.Mission.OnScheduleLanding2:
                    airplane_dir = Quaternion.Euler(0, -30, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 14000f
                    + Vector3.up * 3000 / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -60, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.LandingGearTrouble:
                    airplane_dir = Quaternion.Euler(0, -20, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 12540f
                    + Vector3.up * 3200 / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -50, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.RegularFlight5:
                    airplane_dir = Quaternion.Euler(0, 190, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 18000f
                    + Vector3.up * 8700 / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -10, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.Turbulence3:
                    airplane_dir = Quaternion.Euler(0, -20, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 10450f
                    + Vector3.up * 2800f / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -70, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.OnScheduleLanding3:
                    pos = g.tr_runway_landing.position - airplane_dir * 14000f
                    + Vector3.up * 2500f / GameConstants.Unit.Meter2Feet;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.RegularFlight6:
                    airplane_dir = Quaternion.Euler(0, 70, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 24000f
                    + Vector3.up * 8700 / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 20, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.LandingAtCenter3:
                    airplane_dir = Quaternion.Euler(0, 14, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 12500f
                    + Vector3.up * 3200 / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 30, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case 48:
                    // Case 48 and ReLandingCuzOfGust share a first turn of -120 degrees but differ
                    // in distance, altitude and second turn, ending with headings of -170 and -100
                    // degrees from the runway heading.
                    airplane_dir = Quaternion.Euler(0, -120, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 12500f
                    + Vector3.up * 6500 / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, -50, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
                case GameConstants.Mission.ReLandingCuzOfGust:
                    airplane_dir = Quaternion.Euler(0, -120, 0) * airplane_dir;
                    pos = g.tr_runway_landing.position - airplane_dir * 9100f
                 + Vector3.up * 7000 / GameConstants.Unit.Meter2Feet;
                    airplane_dir = Quaternion.Euler(0, 20, 0) * airplane_dir;
                    euler = Quaternion.LookRotation(airplane_dir).eulerAngles;
                    break;
            }

            // The Euler angles come from LookRotation. When the runway's forward vector is level,
            // their pitch and roll parts are 0, so the aircraft starts level.
            transform.position = pos;
            transform.eulerAngles = euler;
        }
    }
}
