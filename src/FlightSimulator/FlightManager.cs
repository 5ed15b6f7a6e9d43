/*
 * Runs one flight session. On wake it reads the selected mission or the free-flight settings from
 * g.gl to set the clock, lighting, skybox, fog, weather effects, flight limits and mission
 * hazards. Each frame it checks range, scene transition, cautions, the runway arrow, path guidance
 * and altitude callouts. Two coroutines drive the mission: CountLeftTime ticks left_time once a
 * second, and HalfSecondTimer samples the plane's place on the spline, adds penalty points and
 * detects the end of the flight. Every ending goes through FlightFinish, which latches MissionEnd,
 * stops the timers and Update, shows a result view and shuts down the HUD and controls.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;
using FlightSimulator.Aeroplane;

namespace FlightSimulator
{
	public class FlightManager : MonoBehaviour
	{
		/// <summary>
		/// Seconds left on the mission clock, static so UpdateScore can log it with each penalty.
		/// CountLeftTime lowers it until it reaches end_time, so it goes below zero whenever
		/// end_time is negative.
		/// </summary>
		public static int left_time;
		public Transform plane_tr;
		public CameraManager camera_mgr;
		public FlightInfo flight_info;
		public WaypointManager waypoint_mgr;
		/// <summary>
		/// Index 0 is the main light and index 1 gets a fifth of its intensity in
		/// initSceneLighting, so missions need at least two entries.
		/// </summary>
		public Light[] directional_light;

		AeroplaneController plane_controller;
		AeroplaneAudio plane_audio;
		AeroplaneAiControl ai_control;
		BezierSpline spline;
		MissionManger mission_mgr;
		ResultVC result_vc;
		Transform prefab_engine_fire;
		RunwayArrow runway_arrow;
		GameObject obj_explosion;
		RainParticle rain_particle;

		/// <summary>
		/// Curve parameter of the spline point nearest the plane, refreshed every half second.
		/// Values above 0.94 count as the end of the path, and CalcScore only scores between 0 and
		/// 0.94.
		/// </summary>
		float spline_closest_time;
		float flight_range_limit;
		float flight_height_limit;
		/// <summary>
		/// Seconds spent without a break outside the horizontal box or above the ceiling. It is
		/// reset to zero on return, and going past 10 ends the flight.
		/// </summary>
		float count_out_of_range;
		bool fuel_dumped;
		/// <summary>
		/// Value left_time must count down to before TIME_OUT. It is zero normally and negative for
		/// on-schedule landings, so the clock runs past zero. Each on-schedule landing check lowers
		/// it by another 60.
		/// </summary>
		int end_time;

		/// <summary>
		/// Altitude callout thresholds, highest first. CheckAltitudeSound relies on this order to
		/// announce the highest line crossed, and the index is also the sound index passed to
		/// PlaySound_feet.
		/// </summary>
		int[] altitude_sound_line;
		/// <summary>
		/// Per threshold, true means no callout is due.
		/// </summary>
		bool[] altitude_sound_played;
		/// <summary>
		/// Set while a callout clip plays, so a line crossed during that time is marked played
		/// without sound.
		/// </summary>
		bool altitude_sound_playing;

		ResultType result_type;

		/// <summary>
		/// Penalty tally shared statically across the session. UpdateScore adds weighted points and
		/// GetTotalScore sums and caps them.
		/// </summary>
		public static score Score;
		/// <summary>
		/// Warning flags set here each frame and by mission events. Because this is a struct field,
		/// its members are changed in place.
		/// </summary>
		public caution Caution;

		public int RunwayTag { get; private set; }

		/// <summary>
		/// Set once by FlightFinish and never cleared here, so it blocks every later result.
		/// </summary>
		public bool MissionEnd { get; private set; }

		public float FlightHeightLimit { get { return flight_height_limit; } }

		public bool IsReplayMode { get; private set; }

		/// <summary>
		/// Set by CheckLanding. Afterwards, leaving the runway range ends the flight and the
		/// ExceedSpeed check stops.
		/// </summary>
		public bool LandingChecked { get; private set; }

		public float NextSceneAltitude { get; private set; }

		public int EndTime { get { return end_time; } set { end_time = value; } }

		/// <summary>
		/// True unless a non-free-flight mission is Tutorial or OnlyFlight. Free flight
		/// always counts as take-off or landing.
		/// </summary>
		public static bool IsTakeOffOrLanding() {
			// Without global state the mission cannot be classified, so this and most predicates
			// below report false.
			if(g.gl == null) {
				return false;
			}
			if(!g.gl.FreeFlight) {
				if(g.gl.MissionInfo[g.gl.SelectedMission].type == Global.mission_info.MissionType.Tutorial
					|| g.gl.MissionInfo[g.gl.SelectedMission].type == Global.mission_info.MissionType.OnlyFlight) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only-flight is the complement of IsTakeOffOrLanding: a Tutorial or OnlyFlight mission
		/// outside free flight.
		/// </summary>
		public static bool IsOnlyFlight() {
			if(g.gl == null) {
				return false;
			}
			return !IsTakeOffOrLanding();
		}

		/// <summary>
		/// Take-off means scene index 0: always in free flight, and in a mission only when its
		/// takeoff flag is set. Otherwise scene 0 counts as landing.
		/// </summary>
		public static bool IsTakeOff() {
			if(g.gl == null) {
				return false;
			}
			if(g.gl.FreeFlight) {
				if(g.gl.CurrentSceneIdx == 0) {
					return true;
				}
				return false;
			}
			if(g.gl.CurrentSceneIdx == 0 && g.gl.MissionInfo[g.gl.SelectedMission].takeoff) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Landing is everything that is not take-off, including the second scene of any flight.
		/// </summary>
		public static bool IsLanding() {
			if(g.gl == null) {
				return false;
			}
			return !IsTakeOff();
		}

		/// <summary>
		/// Free flight treats scene 1 as the landing leg. Missions ask the waypoint manager for the
		/// current path type instead, which can switch mid-flight after ChangePath.
		/// </summary>
		public static bool IsLandingPath() {
			if(g.gl.FreeFlight) {
				if(g.gl.CurrentSceneIdx == 1) {
					return true;
				}
				return false;
			}
			if(g.waypoint_mgr.CurrentPathType() == WaypointManager.PathType.Landing) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Circling missions fly one path, then PassWaypoint switches them to a second path once
		/// the first path's last waypoint is passed.
		/// </summary>
		public static bool IsFlightCircling() {
			if(g.gl == null) {
				return false;
			}
			if(g.gl.SelectedMission == GameConstants.Mission.BasicTOL || g.gl.SelectedMission == GameConstants.Mission.EmergencyPatient) {
				return true;
			}
			return false;
		}

		public static bool IsPrecisionLanding() {
			if(g.gl == null) {
				return false;
			}
			if(g.gl.SelectedMission == GameConstants.Mission.PrecisionLanding1 || g.gl.SelectedMission == GameConstants.Mission.PrecisionLanding2) {
				return true;
			}
			return false;
		}

		public static bool IsLandingAtCenter() {
			if(g.gl == null) {
				return false;
			}
			if(g.gl.SelectedMission == GameConstants.Mission.LandingAtCenter1 || g.gl.SelectedMission == GameConstants.Mission.LandingAtCenter2 || g.gl.SelectedMission == GameConstants.Mission.LandingAtCenter3) {
				return true;
			}
			return false;
		}

		public static bool IsOnScheduleLanding() {
			if(g.gl == null) {
				return false;
			}
			if(g.gl.SelectedMission == GameConstants.Mission.OnScheduleLanding1 || g.gl.SelectedMission == GameConstants.Mission.OnScheduleLanding2 || g.gl.SelectedMission == GameConstants.Mission.OnScheduleLanding3) {
				return true;
			}
			return false;
		}

		public static bool IsCurvedTakeoff() {
			if(g.gl == null) {
				return false;
			}
			if(g.gl.SelectedMission == GameConstants.Mission.Takeoff2 || g.gl.SelectedMission == GameConstants.Mission.RegularFlight2 || g.gl.SelectedMission == GameConstants.Mission.RegularFlight3 || g.gl.SelectedMission == GameConstants.Mission.RegularFlight4 || g.gl.SelectedMission == GameConstants.Mission.RegularFlight5 || g.gl.SelectedMission == GameConstants.Mission.RegularFlight6) {
				return true;
			}
			return false;
		}

		public static bool IsEngineTrouble() {
			if(g.gl == null) {
				return false;
			}
			if(g.gl.SelectedMission == GameConstants.Mission.EngineTrouble1 || g.gl.SelectedMission == GameConstants.Mission.EngineTrouble2) {
				return true;
			}
			return false;
		}

		public static bool IsBellyLanding() {
			if(g.gl == null) {
				return false;
			}
			if(g.gl.SelectedMission == GameConstants.Mission.LandingGearTrouble) {
				return true;
			}
			return false;
		}

		public static bool IsTurbulence() {
			if(g.gl == null) {
				return false;
			}
			if(g.gl.SelectedMission == GameConstants.Mission.Turbulence1 || g.gl.SelectedMission == GameConstants.Mission.Turbulence2 || g.gl.SelectedMission == GameConstants.Mission.Turbulence3) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Alpine is decided by the first scene name alone, and free flight is never alpine.
		/// </summary>
		public static bool IsAlpineFlight() {
			if(g.gl == null || g.gl.FreeFlight) {
				return false;
			}
			if(g.gl.MissionInfo[g.gl.SelectedMission].scene_name0.Equals("Himalaya") || g.gl.MissionInfo[g.gl.SelectedMission].scene_name0.Equals("GrandCanyon")) {
				return true;
			}
			return false;
		}

		public static bool IsOnlyTakeoff() {
			if(g.gl == null) {
				return false;
			}
			if(g.gl.SelectedMission == GameConstants.Mission.Takeoff1 || g.gl.SelectedMission == GameConstants.Mission.Takeoff2) {
				return true;
			}
			return false;
		}

		public static bool IsTutorialFlight() {
			if(g.gl == null) {
				return false;
			}
			if(!g.gl.FreeFlight && g.gl.MissionInfo[g.gl.SelectedMission].type == Global.mission_info.MissionType.Tutorial) {
				return true;
			}
			return false;
		}

		public static bool IsRegularFlight() {
			if(g.gl == null) {
				return false;
			}
			if(!g.gl.FreeFlight && g.gl.MissionInfo[g.gl.SelectedMission].type == Global.mission_info.MissionType.RegularFlight) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Delayed-start missions begin with user control, engine audio and Update disabled and the
		/// plane frozen, until StartTimer runs.
		/// </summary>
		public static bool IsDelayStartMission() {
			if(g.gl == null) {
				return false;
			}
			if(g.gl.SelectedMission == GameConstants.Mission.TutorialFlight2 || g.gl.SelectedMission == GameConstants.Mission.TutorialFlight3 || g.gl.SelectedMission == GameConstants.Mission.Takeoff1) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Registers itself in g and caches the plane's controller and audio, which
		/// initFlightVariables already needs. The init calls then read the mission data in this
		/// order. When g.gl is null, a scene is loaded additively after them.
		/// </summary>
		private void Awake() {
			g.flight_mgr = this;
			plane_controller = plane_tr.GetComponent<AeroplaneController>();
			plane_audio = plane_tr.GetComponent<AeroplaneAudio>();
			altitude_sound_line = new int[]{ 3000, 2000, 1000, 500, 400, 300, 200, 100, 50, 40, 30, 20, 10 };
			altitude_sound_played = new bool[altitude_sound_line.Length];
			// All callouts start disarmed, and none play until InitAltitudeSoundPlayed rearms
			// them.
			for(int i = 0; i < altitude_sound_played.Length; i++) {
				altitude_sound_played[i] = true;
			}

			initFlightVariables();
			initSceneLighting();
			initMapData();
			initMissionObjects();
			initRunwayArrow();
			CheckMissionCaution();

			if(g.gl == null) {
				SceneManager.LoadScene("jeju", LoadSceneMode.Additive);
			}
		}

		/// <summary>
		/// Runs as a coroutine so it can wait a frame after adding MissionManger before starting
		/// the timers. It reads g.spline here, after all Awake calls have run.
		/// </summary>
		IEnumerator Start() {
			spline = g.spline;
			this.enabled = false;

			if(IsDelayStartMission()) {
				plane_controller.GetComponent<AeroplaneUserControl2Axis>().enabled = false;
				plane_audio.enabled = false;
			}
			else {
				this.enabled = true;
			}

			if(g.gl.FreeFlight) {
				Debug.Log("Free Flight");

				if(g.gl.CurrentSceneIdx == 0) {
					mission_mgr = gameObject.AddComponent<MissionManger>();
				}
				// Gives the new MissionManger a frame to run its own Start before anything below
				// uses it.
				yield return null;
			}
			else {
				mission_mgr = gameObject.AddComponent<MissionManger>();
				yield return null;

				// Missions with index 4 or above score and detect completion through
				// HalfSecondTimer. Free flight never starts this timer.
				if(g.gl.SelectedMission >= 4) {
					StartCoroutine("HalfSecondTimer");
				}
			}
			// The clock and gameplay recording run for free flight and for missions with index 4
			// or above.
			if(g.gl.FreeFlight || g.gl.SelectedMission >= 4) {
				StartCoroutine("CountLeftTime");
				RecordGameplay.SP.StartRecording();
			}
			if(IsDelayStartMission()) {
				plane_controller.Freeze();
			}
		}

		/// <summary>
		/// Runs only while the component is enabled. FlightFinish disables it, so every per-frame
		/// check stops once a result is decided.
		/// </summary>
		void Update() {
			LimitFlightRange();
			CheckNextFlightScene();
			CheckCaution();
			UpdateRunwayArrow();
			UpdateIndicateDirection();
			CheckAltitudeSound();

			if(g.gl.FreeFlight) {
				CheckFreeFlight();
			}
		}

		/// <summary>
		/// Resets per-flight static state, since the waypoint index and left_time are static and
		/// outlive scene loads. The clock is set only in scene 0, so the second scene keeps the
		/// seconds left from the first. Example: OnScheduleLanding2 sets end_time to -15, letting
		/// the countdown run 15 s past zero.
		/// </summary>
		private void initFlightVariables() {
			WaypointUnit.current_waypoint = -1;
			WheelTrigger.in_runway_range = IsTakeOff();
			flight_info.InitFlightInfo(IsTakeOff());
			// Tire skid is muted for take-off and unmuted in ChangePath once a landing path
			// starts.
			if(IsTakeOff()) {
				plane_audio.TireSkidMute = true;
			}
			end_time = 0;

			if(g.gl == null) {
				left_time = 300;
			}
			else {
				if(g.gl.CurrentSceneIdx == 0) {
					if(g.gl.FreeFlight) {
						left_time = 1800;
					}
					else {
						left_time = g.gl.MissionInfo[g.gl.SelectedMission].time_limit;
					}
				}
				if(IsOnScheduleLanding()) {
					if(g.gl.SelectedMission == GameConstants.Mission.OnScheduleLanding1) {
						end_time = -20;
					}
					else if(g.gl.SelectedMission == GameConstants.Mission.OnScheduleLanding2) {
						end_time = -15;
					}
					else if(g.gl.SelectedMission == GameConstants.Mission.OnScheduleLanding3) {
						end_time = -10;
					}
				}
			}
		}

		/// <summary>
		/// Chooses a skybox index from 0 to 6 and fog distances, from mission data or free-flight
		/// weather, then loads the matching skybox material and fog color. In missions the first
		/// matching case wins: sunset, then rain, then the alpine scene, else the airport's own
		/// skybox. A sunset mission therefore gets no storm even when it has rain.
		/// </summary>
		private void initSceneLighting() {
			RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
			RenderSettings.ambientLight = new Color(0.21176471f, 0.22745098f, 0.25882354f);
			RenderSettings.ambientIntensity = 1;
			RenderSettings.reflectionIntensity = 0.2f;

			int skybox_idx = 0;
			bool use_fog = false;

			if(g.gl != null && !g.gl.FreeFlight) {
				// Example: a light value of 0.5 gives 0.95 for the main light and 0.19 for the
				// second.
				float neg_intensity = Mathf.Lerp(0.7f, 1.2f, g.gl.MissionInfo[g.gl.SelectedMission].light);
				directional_light[0].intensity = neg_intensity;
				directional_light[1].intensity = neg_intensity * 0.2f;

				if(g.gl.MissionInfo[g.gl.SelectedMission].day == Global.mission_info.DayType.Sunset) {		// Sunset
					skybox_idx = 6;
					Color orange_color = new Color(0.9f, 0.4f, 0.1f, 1f);
					directional_light[0].color = directional_light[1].color = orange_color;
				}
				else if(g.gl.MissionInfo[g.gl.SelectedMission].rain_strength > float.Epsilon) {		// ThunderStorm
					skybox_idx = 5;
					use_fog = true;
				}
				else if(IsAlpineFlight()) {
					if(g.gl.MissionInfo[g.gl.SelectedMission].scene_name0.Equals("Himalaya")) {
						skybox_idx = 0;
					}
					else if(g.gl.MissionInfo[g.gl.SelectedMission].scene_name0.Equals("GrandCanyon")) {
						skybox_idx = 1;
					}
				}
				else {
					int airport_idx = 0;
					if(g.gl.CurrentSceneIdx == 0) {
						airport_idx = g.gl.MissionInfo[g.gl.SelectedMission].airport0;
					}
					else {
						airport_idx = g.gl.MissionInfo[g.gl.SelectedMission].airport1;
					}
					skybox_idx = g.gl.AirportInfo[airport_idx].skybox;
				}
				// Stronger fog pulls both distances closer: strength 0 gives 5000 to 40000, and
				// strength 1 gives 500 to 20000.
				RenderSettings.fogStartDistance = Mathf.Lerp(5000f, 500f, g.gl.MissionInfo[g.gl.SelectedMission].fog_strength);
				RenderSettings.fogEndDistance = Mathf.Lerp(40000f, 20000f, g.gl.MissionInfo[g.gl.SelectedMission].fog_strength);
			}
			else {	// 자유비행이면
				// Cloud level selects the skybox directly, and level 5 also brings the storm
				// effects.
				skybox_idx = Mathf.Clamp(g.gl.WeatherSetting.cloud, 0, 5);
				RenderSettings.fogStartDistance = 15000f;
				RenderSettings.fogEndDistance = 40000f;

				if(g.gl.WeatherSetting.cloud == 5) {		// if thunderstorm
					use_fog = true;
				}
			}

			Color fog_color;
			// Fog color follows the chosen skybox index; any other index falls to the default
			// color.
			switch(skybox_idx) {
				case 0: fog_color = new Color(0.6039216f, 0.7294118f, 0.8666667f);
					break;
				case 1: fog_color = new Color(0.73333335f, 0.79607844f, 0.84313726f);
					break;
				case 2: fog_color = new Color(0.59607846f, 0.6745098f, 0.8f);
					break;
				case 3: fog_color = new Color(0.7411765f, 0.78431374f, 0.85882354f);
					break;
				case 4: fog_color = new Color(0.7921569f, 0.8392157f, 0.9254902f);
					break;
				case 5: fog_color = new Color(0.74509805f, 0.7647059f, 0.7764706f);
					break;
				case 6: fog_color = new Color(0.43137255f, 0.32156864f, 0.3019608f);
					break;
				default: fog_color = new Color(0.9137255f, 0.9764706f, 1f);	// default
					break;
			}
			RenderSettings.fog = true;
			RenderSettings.fogColor = fog_color;
			RenderSettings.fogMode = FogMode.Linear;

			Skybox skybox = camera_mgr.GetComponent<Skybox>();
			if(skybox != null) {
				// Maps skybox index 0 to 6 onto resource folder numbers, and the path repeats the
				// number. For example, index 0 loads Skybox/Skybox26/Skybox26.
				int[] idx_skybox = { 26, 24, 49, 30, 31, 44, 20 };
				skybox.material = Resources.Load<Material>(string.Format("Skybox/Skybox{0}/Skybox{0}", idx_skybox[skybox_idx]));
			}

			// use_fog selects the rain and thunderstorm effects. Fog itself is enabled for every
			// flight above.
			if(use_fog) {
				Transform rain_fx = Instantiate(Resources.Load<Transform>(GlobalConstants.PREFAB_PARTICLE + "Weather/Rain"));
				rain_particle = rain_fx.GetComponent<RainParticle>();
				// TutorialFlight3 gets rain only, paused until StartTimer plays it. Other stormy
				// flights also add the thunderstorm prefab.
				if(g.gl.SelectedMission == GameConstants.Mission.TutorialFlight3) {
					rain_particle.SetStrength(g.gl.MissionInfo[g.gl.SelectedMission].rain_strength);
					rain_particle.PauseParticle();
				}
				else {
					Instantiate(Resources.Load<Transform>(GlobalConstants.PREFAB_PARTICLE + "Weather/ThunderStorm"));
				}
			}
		}

		/// <summary>
		/// Sets three values by the current scene name: the horizontal box (x and z each within
		/// plus or minus flight_range_limit), the height ceiling, and the altitude that triggers
		/// the next scene. Then it marks the landing runway.
		/// </summary>
		private void initMapData() {
			string scene_name = string.Empty;
			if(g.gl.FreeFlight) {
				// Free flight indexes the selected airport pair by the current scene index.
				scene_name = g.gl.AirportInfo[g.gl.SelectedAirport[g.gl.CurrentSceneIdx]].scene_name;
			}
			else {
				if(g.gl.CurrentSceneIdx == 0) {
					scene_name = g.gl.MissionInfo[g.gl.SelectedMission].scene_name0;
				}
				else {
					scene_name = g.gl.MissionInfo[g.gl.SelectedMission].scene_name1;
				}
			}
			if(scene_name.Equals("GrandCanyon")) {
				flight_range_limit = 18000f;
			}
			else if(scene_name.Equals("Himalaya")) {
				flight_range_limit = 32000f;
			}
			else {
				flight_range_limit = 35000f;
			}

			NextSceneAltitude = 1981.2f;
			// BombInPlane uses its own low ceiling whatever the scene. Staying above it for 10 s
			// ends in EXPLOSION rather than OUT_OF_RANGE.
			if(g.gl.SelectedMission == GameConstants.Mission.BombInPlane) {
				flight_height_limit = 548.64f;
			}
			else {
				if(scene_name.Equals("Himalaya")) {
					flight_height_limit = 5500f;
				}
				else if(scene_name.Equals("Lukla")){
					flight_height_limit = 6705.6f;
					NextSceneAltitude = 5791.2f;
				}
				else {
					flight_height_limit = 3657.5999f;
				}
			}

			count_out_of_range = 0;
			// The object tagged "1" gets RunwayCollision added at runtime, and RunwayTag records
			// that tag.
			GameObject runway_landing = GameObject.FindGameObjectWithTag("1");
			if(runway_landing != null) {
				runway_landing.AddComponent<RunwayCollision>();
			}
			RunwayTag = 1;
		}

		/// <summary>
		/// Engine-trouble missions load the fire prefab now and place it from a coroutine, which
		/// later switches the plane into its trouble state.
		/// </summary>
		private void initMissionObjects() {
			if(g.gl != null && !g.gl.FreeFlight) {
				if(g.gl.SelectedMission == GameConstants.Mission.LandingGearTrouble) {
					CreateBellyLandingParticle();
				}
				else if(IsEngineTrouble()) {
					prefab_engine_fire = Resources.Load<Transform>(string.Concat(GlobalConstants.PREFAB_PARTICLE, "EngineFire/EngineFire"));
					StartCoroutine(CreateEngineFire());
				}
			}
		}

		/// <summary>
		/// The arrow exists only for landing or circling missions that have a runway leg. Circling
		/// flights first get it positioned when ChangePath runs.
		/// </summary>
		private void initRunwayArrow() {
			if(IsLanding() || IsFlightCircling()) {
				if(!IsOnlyFlight()) {
					runway_arrow = gameObject.AddComponent<RunwayArrow>();
					if(IsLanding()) {
						runway_arrow.PositionRunwayArrow();
					}
				}
			}
		}

		/// <summary>
		/// Starts both timers and re-enables Update for a mission that Start left held, and plays
		/// rain that initSceneLighting paused.
		/// </summary>
		public void StartTimer() {
			this.enabled = true;
			StartCoroutine("HalfSecondTimer");
			StartCoroutine("CountLeftTime");
			if(rain_particle != null) {
				rain_particle.PlayParticle();
			}
		}

		/// <summary>
		/// AileronProblem fails its ailerons 20 s in, while LowFuel shows its caution from the
		/// start.
		/// </summary>
		private void CheckMissionCaution() {
			if(g.gl != null && !g.gl.FreeFlight) {
				if(g.gl.SelectedMission == GameConstants.Mission.AileronProblem) {
					StartCoroutine(DelayAileronProblem());
				}
				else if(g.gl.SelectedMission == GameConstants.Mission.LowFuel) {
					Caution.LowFuel = true;
				}
			}
		}

		private void CheckCaution() {
			Caution.Stall = plane_controller.IsStall();
			// Vertical speed below -6 raises the caution.
			Caution.VerticalSpeed = plane_controller.VerticalSpeed < -6f;

			if(WheelTrigger.in_runway_range) {
				Caution.CheckLandingGear = false;
			}
			else {
				// Warns when descending below 304.8 on the landing path with the gear up, or when
				// climbing above 91.44 on the take-off path with the gear still down. Inside the
				// runway range the warning is always off.
				if(waypoint_mgr.CurrentPathType() == WaypointManager.PathType.Landing && plane_controller.AbsoluteAltitude < 304.8f) {
					if(!plane_controller.IsLandingGearDown() && plane_controller.VerticalSpeed < 0f) {
						Caution.CheckLandingGear = true;
					}
					else {
						Caution.CheckLandingGear = false;
					}
				}
				else if(waypoint_mgr.CurrentPathType() == WaypointManager.PathType.Takeoff && plane_controller.AbsoluteAltitude > 91.44f) {
					if(plane_controller.IsLandingGearDown() && plane_controller.VerticalSpeed > 0f) {
						Caution.CheckLandingGear = true;
					}
					else {
						Caution.CheckLandingGear = false;
					}
				}
				else {
					Caution.CheckLandingGear = false;
				}
			}

			Caution.ExceedSpeed = false;
			if(waypoint_mgr.CurrentPathType() == WaypointManager.PathType.Landing
			 && WaypointUnit.current_waypoint == 0
			 && !LandingChecked) {
				// The allowed speed shrinks along the first landing segment, from landing speed
				// plus 100 at spline start to plus 0 at its end. For example, at 0.5 the limit is
				// landing speed plus 50.
				float speed = g.gl.GetLandingSpeed(g.gl.SelectedPlaneModel) + Mathf.Lerp(100f, 0f, spline_closest_time);
				if(plane_controller.ForwardSpeed * GameConstants.Unit.Ms2Knot > speed) {
					Caution.ExceedSpeed = true;
				}
			}
		}

		/// <summary>
		/// Switches the scene to replay: HUD, camera and waypoints enter replay mode and the plane
		/// stops simulating. AI control, the runway arrow and any explosion are removed.
		/// </summary>
		public void SetReplayMode() {
			flight_info.gameObject.SetActive(true);
			flight_info.SetReplayMode();
			camera_mgr.SetReplayMode();
			waypoint_mgr.SetReplayMode();
			plane_controller.Freeze();

			AeroplaneControlSurfaceAnimator plane_control_surface = plane_tr.GetComponentInChildren<AeroplaneControlSurfaceAnimator>();
			if(plane_control_surface != null) {
				plane_control_surface.enabled = false;
			}
			AeroplaneAnimator plane_animator = plane_tr.GetComponentInChildren<AeroplaneAnimator>();
			if(plane_animator != null) {
				plane_animator.SetReplayMode();
			}
			if(mission_mgr != null) {
				mission_mgr.SetReplayMode();
			}
			if(ai_control != null) {
				Destroy(ai_control);
			}

			if(runway_arrow != null) {
				runway_arrow.SetArrowActive(false);
			}
			if(obj_explosion != null) {
				Destroy(obj_explosion);
			}

			// AutoFlight was started by name, so it can be stopped by name here.
			StopCoroutine("AutoFlight");
			StartCoroutine(ResetTrail());
			IsReplayMode = true;
		}

		private IEnumerator ResetTrail() {
			yield return null;
			TrailRenderer[] trails = plane_tr.GetComponentsInChildren<TrailRenderer>();
			foreach(TrailRenderer trail in trails) {
				trail.time = 1f;
			}
		}

		/// <summary>
		/// Once per second it refreshes the display, then decrements while above end_time, and
		/// reaching end_time ends with TIME_OUT. Example: with end_time -20 and left_time 0, it
		/// counts down to -20 and times out on the next tick.
		/// </summary>
		private IEnumerator CountLeftTime() {
			while(true) {
				flight_info.UpdateLeftTime();

				if(left_time > end_time) {
					left_time -= 1;
				}
				else {
					FlightFinish(ResultType.TIME_OUT);
					break;
				}
				yield return new WaitForSeconds(1f);
			}
		}

		private IEnumerator HalfSecondTimer() {
			while(true) {
				yield return new WaitForSeconds(0.5f);

				if(spline != null && WaypointUnit.current_waypoint >= 0) {
					// The spline parameter is only sampled once a waypoint has been entered, so it
					// stays 0 before that.
					spline_closest_time = spline.ClosestTimeOnBezier(plane_tr.position);
				}

				CalcScore();
				CheckMission();

				// Tutorial, take-off and only-flight missions succeed when the last waypoint is
				// passed. All other types must come to rest on the runway near the path end.
				if(g.gl.MissionInfo[g.gl.SelectedMission].type == Global.mission_info.MissionType.Tutorial
				  || g.gl.MissionInfo[g.gl.SelectedMission].type == Global.mission_info.MissionType.TakeOff
				  || g.gl.MissionInfo[g.gl.SelectedMission].type == Global.mission_info.MissionType.OnlyFlight) {

					if(waypoint_mgr.WaypointEnd) {
						FlightFinish(ResultType.SUCCESS);
						break;
					}
				}
				else {
					// Near the end means a spline parameter over 0.94, speed under 1 and wheels on
					// the runway. CheckResult then decides between success and skip.
					if(spline_closest_time > 0.94f && plane_controller.ForwardSpeed < 1f && plane_controller.isOnRunway) {
						CheckResult();
						break;
					}
				}
			}
		}

		private void CalcScore() {
			if(WaypointUnit.current_waypoint >= 0 && spline_closest_time > 0f && spline_closest_time < 0.94f && IsTakeOffOrLanding()) {
				float distance = Vector3.Distance(plane_tr.position, spline.GetPoint(spline_closest_time));
				if(distance > 30f) {
					// Path deviation beyond 30 costs one point per unit. For example, 45 away
					// gives 15, weighted to 105 by UpdateScore.
					int minus_score = (int)((distance - 30f) * 1f);
					if(minus_score > 0) {
						UpdateScore(ScoreType.Flight, minus_score);
					}
				}
			}

			if(plane_controller.isOnRunway) {
				float distance = WheelTrigger.GetDistanceFromCenter(plane_tr.position);
				if(distance > 3f) {
					// The cast truncates before multiplying: 5.7 from the centerline gives
					// (int)2.7 = 2, times 3 = 6.
					int minus_score = (int)(distance - 3f) * 3;
					if(minus_score > 0) {
						UpdateScore(ScoreType.Taxi, minus_score);
					}
				}
			}

			// Scaled vertical speed below -100 costs a flat 50 points on every half-second tick.
			float vs = plane_controller.VerticalSpeed * 16.666f;
			if(vs < -100f) {
				UpdateScore(ScoreType.Flight, 50);
			}

			Score.Total = GetTotalScore();
			// Total is a penalty sum capped at DefaultScore, so reaching the cap ends the flight
			// as ZERO_SCORE.
			if(Score.Total >= Global.DefaultScore) {
				FlightFinish(ResultType.ZERO_SCORE);
			}
		}

		/// <summary>
		/// Adds score times 7 to the bucket for type, and all three Landing_ types share the
		/// Landing bucket. Free flight keeps no score. The score list receives the unweighted value
		/// together with the current clock.
		/// </summary>
		public static void UpdateScore(ScoreType type, int score) {
			if(g.gl.FreeFlight) {
				return;
			}

			int scoreweight = score * 7;
			switch(type) {
				case ScoreType.Flight:
					Score.Flight += scoreweight;
					break;
				case ScoreType.Landing_CenterLine:
				case ScoreType.Landing_LandingSpeed:
				case ScoreType.Landing_VerticalSpeed:
					Score.Landing += scoreweight;
					break;
				case ScoreType.Taxi:
					Score.Taxi += scoreweight;
					break;
				case ScoreType.Waypoint:
					Score.Waypoint += scoreweight;
					break;
				case ScoreType.Addition:
					Score.Addition += scoreweight;
					break;
			}

			g.score_list_scroll.AddScore(type, left_time, score);
		}

		/// <summary>
		/// Judges a touchdown. Hard mission limits such as nose gear, precision line, center
		/// distance and schedule fail at once with false. Speed, centerline and vertical-speed
		/// penalties are then always added. The last checks fail in priority order and set the
		/// return value.
		/// </summary>
		public bool CheckLanding() {
			bool is_clear = true;
			LandingChecked = true;
			FlightDisplay flight_display = flight_info.GetComponentInChildren<FlightDisplay>();
			if(flight_display != null) {
				flight_display.SetTargetDirectionActive(false);
			}

			// Belly landing은 엔진 꺼진 채 내려왔으니 front gear도 체크하지 않음
			if(!IsBellyLanding()) {
				// A nose-first touchdown only fails free flight and missions with index 25 and
				// above.
				if(g.gl.FreeFlight || g.gl.SelectedMission >= 25) {
					if(plane_controller.TR.forward.y < 0f) {
						FlightFinish(ResultType.FRONT_GEAR_LANDING);
						return false;
					}
				}
			}

			if(IsPrecisionLanding()) {
				// Measures from the midpoint between wheels 1 and 2.
				Vector3 main_gear_center_position = Vector3.Lerp(plane_controller.Wheels[1].transform.position, plane_controller.Wheels[2].transform.position, 0.5f);
				float distance_from_landing_line = WheelTrigger.GetDistanceFromLandingLine(main_gear_center_position);
				float distance_threshold = 30f;
				if(g.gl.SelectedMission == GameConstants.Mission.PrecisionLanding1) {
					distance_threshold = 30f;
				}
				else if(g.gl.SelectedMission == GameConstants.Mission.PrecisionLanding2) {
					distance_threshold = 20f;
				}
				if(Mathf.Abs(distance_from_landing_line) > distance_threshold) {
					FlightFinish(ResultType.DISTANT_FROM_LANDING_LINE);
					return false;
				}
				// score
				int score = (int)(distance_from_landing_line * 100f / 4f);
				UpdateScore(ScoreType.Addition, score);
				string meter_distance = string.Format("{0:0.00} m", distance_from_landing_line);
				flight_info.UpdateAdditionalMissionInfo(meter_distance);
			}

			float distance = WheelTrigger.GetDistanceFromCenter(plane_controller.TR.position);
			// 100 points per unit from the centerline, so 0.5 gives 50.
			int landing_center_line_score = (int)(distance * 100f * 1f);
			UpdateScore(ScoreType.Landing_CenterLine, landing_center_line_score);

			if(IsLandingAtCenter()) {
				float distance_threshold = 10f;
				if(g.gl.SelectedMission == GameConstants.Mission.LandingAtCenter1) {
					distance_threshold = 10f;
				}
				else if(g.gl.SelectedMission == GameConstants.Mission.LandingAtCenter2) {
					distance_threshold = 8f;
				}
				else if(g.gl.SelectedMission == GameConstants.Mission.LandingAtCenter3) {
					distance_threshold = 5f;
				}
				if(Mathf.Abs(distance) > distance_threshold) {
					FlightFinish(ResultType.DISTANT_FROM_CENTER);
					return false;
				}
				// Double weight here: 0.5 from the center adds another 100.
				int score = (int)(distance * 100f * 2f);
				UpdateScore(ScoreType.Addition, score);
				string meter_distance = string.Format("{0:0.00} m", distance);
				flight_info.UpdateAdditionalMissionInfo(meter_distance);
			}

			float landing_speed = g.gl.GetLandingSpeed(g.gl.SelectedPlaneModel);
			int landing_speed_score = 0;
			if(plane_controller.ForwardSpeed * GameConstants.Unit.Ms2Knot > landing_speed) {
				// 50 points per unit over landing speed, so 4 over gives 200.
				landing_speed_score = (int)((plane_controller.ForwardSpeed * GameConstants.Unit.Ms2Knot - landing_speed) * 50f);
			}
			UpdateScore(ScoreType.Landing_LandingSpeed, landing_speed_score);

			float max_down_vs_fpm = -18f;
			float current_down_vs_fpm = -1f;
			// Uses the previous frame's vertical speed scaled by 16.666, and descents gentler than
			// -1 score nothing. Example: scaled -8 gives |-8 + 1| × 50 = 350. A belly landing
			// doubles that to 700 and also halves its fail limit from -18 to -9.
			float landing_vs_fpm = plane_controller.GetPreviousVerticalSpeed() * 16.666f;
			int vs_score = 0;
			if(landing_vs_fpm < current_down_vs_fpm) {
				if(IsBellyLanding()) {
					vs_score = (int)(Mathf.Abs(landing_vs_fpm - current_down_vs_fpm) * 100f);
					max_down_vs_fpm *= 0.5f;
				}
				else {
					vs_score = (int)(Mathf.Abs(landing_vs_fpm - current_down_vs_fpm) * 50f);
				}
			}
			UpdateScore(ScoreType.Landing_VerticalSpeed, vs_score);

			if(IsOnScheduleLanding()) {
				// Passes when the clock is within end_time of zero on either side. With EndTime
				// -20, a left_time of -5 passes and 30 fails.
				if(Mathf.Abs(left_time) > Mathf.Abs(EndTime)) {
					FlightFinish(ResultType.NOT_ON_TIME);
					return false;
				}
				// Lowering end_time by 60 gives the still-running clock another minute before
				// TIME_OUT.
				EndTime -= 60;

				// The penalty is 50 per second off schedule, so -5 gives 250.
				int on_schedule_score = (Mathf.Abs(left_time) * 50);
				UpdateScore(ScoreType.Addition, on_schedule_score);
				string remainder_time = string.Format("{0} s", left_time);
				flight_info.UpdateAdditionalMissionInfo(remainder_time);
			}

			// Only the first failing check below is reported, and the order sets priority: landing
			// speed, then vertical speed, then a skipped waypoint, then roll over 10 degrees.
			if(plane_controller.ForwardSpeed * GameConstants.Unit.Ms2Knot > landing_speed + 10f) {
				is_clear = false;
				FlightFinish(ResultType.LANDING_SPEED_FAST);
			}
			else if(landing_vs_fpm < max_down_vs_fpm && g.gl.SelectedMission != GameConstants.Mission.BasicLanding1) {
				is_clear = false;
				FlightFinish(ResultType.VERTICAL_SPEED_FAST);
			}
			else if(WaypointUnit.current_waypoint == -1 && !g.gl.FreeFlight) {
				is_clear = false;
				FlightFinish(ResultType.WAYPOINT_SKIP);
			}
			else if(Mathf.Abs(plane_controller.RollAngle) > Mathf.Deg2Rad * 10f) {
				is_clear = false;
				FlightFinish(ResultType.TOO_MUCH_ROLLING);
			}

			return is_clear;
		}

		public void FlightFinish(ResultType _result_type) {
			// The first result wins, so later calls do nothing, including repeats from per-frame
			// checks. Results are also ignored during a scene transition.
			if(MissionEnd || TransitionVC.IsTransition()) {
				return;
			}
			MissionEnd = true;
			result_type = _result_type;
			Debug.Log(_result_type);

			StopCoroutine("HalfSecondTimer");
			StopCoroutine("CountLeftTime");
			Score.Total = GetTotalScore();
			// Disabling the component stops Update, which ends the range, caution and scene
			// checks.
			this.enabled = false;

			if(_result_type == ResultType.SUCCESS) {
				if(IsAlpineFlight() || IsBellyLanding()) {
					plane_controller.Freeze();
				}
				else if(IsOnlyFlight() || IsOnlyTakeoff()) {
					// Started by name so that SetReplayMode can stop it.
					StartCoroutine("AutoFlight");
				}
				camera_mgr.SetAutoRotate();
				g.gl.PlayMusic(Global.MusicType.Mission_Success, true);
			}
			else {
				if(_result_type == ResultType.CRASH || _result_type == ResultType.EXPLOSION) {
					plane_controller.Freeze();
					camera_mgr.Shake();
					camera_mgr.RenderAirplane(false);
					Transform explosion = Instantiate(Resources.Load<Transform>(GlobalConstants.PREFAB_PARTICLE + "Explosion/Explosion"));
					explosion.position = plane_tr.position;
					obj_explosion = explosion.gameObject;
					ParticleSystem[] particles = explosion.GetComponentsInChildren<ParticleSystem>();
					for(int i = 0; i < particles.Length; i++) {
						ParticleSystem.MainModule mod = particles[i].main;
						// Scales each emitter by 2 + 2 × the plane size ratio; for example, a
						// ratio of 0.5 triples the start size.
						mod.startSize = mod.startSize.constant * ( 2f + 2f * g.gl.GetPlaneSizeRatio(g.gl.SelectedPlaneModel));
					}
					g.gl.PlaySound_explosion();
				}
				else {
					// Other failures set game time to zero, pausing the scene behind the fail
					// view.
					Time.timeScale = 0f;
				}
				g.gl.PlayMusic(Global.MusicType.Mission_Fail, true);
			}

			LoadFlightResultVC(_result_type);

			if(mission_mgr != null) {
				mission_mgr.enabled = false;
				mission_mgr.StopAllCoroutines();
			}
			flight_info.plane_audio.enabled = false;
			flight_info.gameObject.SetActive(false);
			flight_info.flight_info_3d.SetActive(false);
			AeroplaneUserControl2Axis _control = plane_tr.GetComponent<AeroplaneUserControl2Axis>();
			if(_control != null) {
				_control.enabled = false;
			}
			RecordGameplay.SP.enabled = false;
			Caution.Stall = false;
			Caution.VerticalSpeed = false;

			// Gear-related failures undo that pause so the plane keeps moving on the runway. The
			// gear is broken if it was not fully down, and a belly-landing effect is added unless
			// the LandingGearTrouble mission already made one in initMissionObjects.
			if(_result_type == ResultType.NOT_LANDING_GEAR || IsBreakLandingGear()) {
				Time.timeScale = 1f;
				plane_controller.isOnRunway = true;
				if(g.gl.SelectedMission != GameConstants.Mission.LandingGearTrouble) {
					AeroplaneAnimator Plane_Animator = plane_controller.GetComponentInChildren<AeroplaneAnimator>();
					if(_result_type == ResultType.NOT_LANDING_GEAR &&  Plane_Animator.LandingGearAniNormalizedTime < 1f) {
						Plane_Animator.BreakLandingGear(-1);
					}
					CreateBellyLandingParticle();
				}
			}
		}

		/// <summary>
		/// Counts continuous time outside the limits, and over 10 s the flight ends. FlightFinish
		/// ignores the repeat calls after that.
		/// </summary>
		private void LimitFlightRange() {
			if(Mathf.Abs(plane_tr.position.x) > flight_range_limit
			 || Mathf.Abs(plane_tr.position.z) > flight_range_limit
			 || plane_tr.position.y > flight_height_limit) {
				count_out_of_range += Time.deltaTime;
			}
			else {
				count_out_of_range = 0f;
			}
			if(count_out_of_range > 10f) {
				if(g.gl.SelectedMission == GameConstants.Mission.BombInPlane && plane_tr.position.y > flight_height_limit) {
					FlightFinish(ResultType.EXPLOSION);
				}
				else {
					FlightFinish(ResultType.OUT_OF_RANGE);
				}
			}
			if(g.gl.SelectedMission == GameConstants.Mission.BombInPlane) {
				if(count_out_of_range > float.Epsilon) {
					// Shows the seconds left before the ceiling explosion; for example, 4 s out of
					// range shows 6.0 s. The field is blanked when back inside.
					string remainder_time = string.Format("{0:0.0} s", 10f - Mathf.Clamp(count_out_of_range, 0f, 10f));
					flight_info.UpdateAdditionalMissionInfo(remainder_time);
				}
				else {
					flight_info.UpdateAdditionalMissionInfo(string.Empty);
				}
			}
			// After touchdown has been checked, leaving the runway area ends the flight at once.
			if(LandingChecked && !WheelTrigger.in_runway_range) {
				FlightFinish(ResultType.OUT_OF_RANGE);
			}
		}

		/// <summary>
		/// Climbing past NextSceneAltitude moves a two-scene flight to its second scene. Missions
		/// with a second airport need the waypoint index to be exactly 2 at that moment, or they
		/// fail with WAYPOINT_SKIP. Setting CurrentSceneIdx to 1 makes both conditions false
		/// afterwards, so the transition starts once.
		/// </summary>
		private void CheckNextFlightScene() {
			bool transition = false;
			if(plane_controller.Altitude > NextSceneAltitude) {
				if(g.gl.FreeFlight) {
					if(IsTakeOff()) {
						transition = true;
					}
				}
				else if(g.gl.CurrentSceneIdx == 0 && g.gl.MissionInfo[g.gl.SelectedMission].airport1 >= 0) {
					if(WaypointUnit.current_waypoint != 2) {
						FlightFinish(ResultType.WAYPOINT_SKIP);
					}
					else {
						transition = true;
					}
				}
			}
			if(transition) {
				Debug.Log("Load next scene");
				g.gl.CurrentSceneIdx = 1;
				WaypointUnit.current_waypoint = -1;

				GameObject obj_transit = Instantiate(Resources.Load<GameObject>("FlightSimulator/UI/TransitionVC"));
				TransitionVC transit_vc = obj_transit.GetComponent<TransitionVC>();
				transit_vc.InitView(true);
			}
		}

		/// <summary>
		/// Builds the result view once, and later calls are ignored while result_vc is set.
		/// </summary>
		private void LoadFlightResultVC(ResultType _result_type) {
			if(result_vc == null) {
				GameObject result;
				if(_result_type == ResultType.SUCCESS) {
					if(g.gl.FreeFlight) {
						result = Instantiate(Resources.Load<GameObject>(GlobalConstants.PREFAB_SUBVIEW+"Result/FreeFlightClearVC"));
						FreeFlightClearVC clear = result.GetComponent<FreeFlightClearVC>();
						// Free-flight success names the destination airport, which is entry 1 of
						// the selected pair.
						string message = g.gl.AirportInfo[g.gl.SelectedAirport[1]].airport_name;
						clear.UpdateMessage(message);
					}
					else {
						result = Instantiate(Resources.Load<GameObject>(GlobalConstants.PREFAB_SUBVIEW + "Result/MissionClearVC"));
						MissionClearVC clear = result.GetComponent<MissionClearVC>();
						clear.UpdateScore();
					}
				}
				else {
					result = Instantiate(Resources.Load<GameObject>(GlobalConstants.PREFAB_SUBVIEW + "Result/MissionFailVC"));
					MissionFailVC clear = result.GetComponent<MissionFailVC>();
					clear.UpdateFailCause(_result_type);
				}
				result_vc = result.GetComponent<ResultVC>();
				if(!g.gl.FreeFlight) {
					flight_info.SetParentOfScoreList(result_vc.transform);
				}
			}
		}

		/// <summary>
		/// Two missions switch path on final approach, at waypoint 0 and before any path change.
		/// ObstacleOnRunway triggers within 1000 of the landing runway and moves the obstacle.
		/// ReLandingCuzOfGust triggers within 300 and pushes the plane with a one-off force along
		/// its right axis.
		/// </summary>
		private void CheckMission() {
			bool path_changed = false;
			if(g.gl.SelectedMission == GameConstants.Mission.ObstacleOnRunway) {
				if(WaypointUnit.current_waypoint == 0 && !waypoint_mgr.PathChanged) {
					float distance = Vector3.Distance(plane_tr.position, g.tr_runway_landing.position);
					if(distance < 1000f) {
						path_changed = true;
						mission_mgr.UpdateGuide();
						mission_mgr.MoveObstacle();
					}
				}
			}
			else if(g.gl.SelectedMission == GameConstants.Mission.ReLandingCuzOfGust) {
				if(!waypoint_mgr.PathChanged && WaypointUnit.current_waypoint == 0) {
					float distance = Vector3.Distance(plane_tr.position, g.tr_runway_landing.position);
					if(distance < 300f) {
						path_changed = true;
						Vector3 wind_force = plane_controller.TR.right * 100f;
						plane_controller.AddInstantExternalForce(wind_force);
						mission_mgr.UpdateGuide();
					}
				}
			}

			if(path_changed) {
				ChangePath();
			}
		}

		/// <summary>
		/// Order matters here. The waypoint manager must build the new path before g.spline is read
		/// again, and the HUD and runway arrow are reset to it afterwards. Resetting the waypoint
		/// index to -1 and the spline parameter to 0 keeps scoring and guidance off until the new
		/// path is entered.
		/// </summary>
		private void ChangePath() {
			Debug.Log("path was changed");
			WaypointUnit.current_waypoint = -1;
			spline_closest_time = 0;
			waypoint_mgr.ChangeFlightPath();
			spline = g.spline;
			flight_info.ResetNavWaypoint();
			flight_info.ResetRunwayInfo();
			runway_arrow.PositionRunwayArrow();

			if(waypoint_mgr.CurrentPathType() == WaypointManager.PathType.Landing) {
				plane_audio.TireSkidMute = false;
			}
		}

		/// <summary>
		/// A circling mission that reaches the end without having switched paths counts as a
		/// skipped circuit.
		/// </summary>
		private void CheckResult() {
			if(IsFlightCircling() && !waypoint_mgr.PathChanged) {
				FlightFinish(ResultType.WAYPOINT_SKIP);
			}
			else {
				FlightFinish(ResultType.SUCCESS);
			}
		}

		/// <summary>
		/// Marks the dump as done, then casts straight down against the Default layer (mask 1).
		/// Dumping over anything not tagged Water fails, and with no hit there is no verdict.
		/// </summary>
		public void CheckFuelDumping() {
			fuel_dumped = true;
			Ray downRay = new Ray(plane_tr.position, new Vector3(0, -1, 0));
			RaycastHit hit;
			int layer_mask = 1;
			if(Physics.Raycast(downRay, out hit, Mathf.Infinity, layer_mask)) {
				if(!hit.collider.tag.Equals("Water")) {
					FlightFinish(ResultType.WRONG_FUEL_DUMPING_POINT);
				}
			}
		}

		private IEnumerator CreateEngineFire() {
			// A zero wait still defers placement to a later frame.
			yield return new WaitForSeconds(0f);

			if(prefab_engine_fire != null) {
				Vector3 engine_pos = g.gl.PlaneInfo[g.gl.SelectedPlaneModel].engine_pos;
				Transform engine_fire = Instantiate(prefab_engine_fire);
				engine_fire.SetParent(plane_tr);
				if(g.gl.SelectedMission == GameConstants.Mission.EngineTrouble1) {
					// EngineTrouble1 mirrors the engine position across x, so its fire is on the
					// opposite side from EngineTrouble2.
					engine_fire.localPosition = new Vector3(-engine_pos.x, engine_pos.y, engine_pos.z);
				}
				else if(g.gl.SelectedMission == GameConstants.Mission.EngineTrouble2) {
					engine_fire.localPosition = engine_pos;
				}
				engine_fire.localRotation = Quaternion.Euler(0f, 180f, 0f);

				float plane_size_ratio = g.gl.GetPlaneSizeRatio(g.gl.SelectedPlaneModel);
				ParticleSystem particle = engine_fire.GetComponent<ParticleSystem>();
				ParticleSystem.MainModule mod = particle.main;
				// Flame size follows plane size, so a ratio of 0.5 gives 4.5.
				mod.startSize = Mathf.Lerp(3f, 6f, plane_size_ratio);
			}

			yield return new WaitForSeconds(5f);

			// Five seconds after the fire appears the engine fails: caution raised, plane state
			// switched, engine audio changed and guide advanced.
			Caution.EngineFailure = true;
			plane_controller.SetEngineTroubleState();
			plane_audio.ChangeEngineAudioPitchAndVolume(1.2f, 0.7f);
			mission_mgr.UpdateGuide();
		}

		public void CreateBellyLandingParticle() {
			Transform belly_landing = Instantiate(Resources.Load<Transform>(GlobalConstants.PREFAB_PARTICLE + "BellyLanding/BellyLanding"));
			// Passing false keeps the prefab's local offset on the plane.
			belly_landing.SetParent(plane_tr, false);
		}

		private void CheckFreeFlight() {
			// 이륙 가이드 표시
			if(g.gl.CurrentSceneIdx == 0 && plane_controller.AbsoluteAltitude > 70f) {
				if(mission_mgr != null && mission_mgr.GuideIdx == -1) {
					mission_mgr.UpdateGuide();
				}
			}
			// 착륙 비행장이면 활주로에 정지했는지 체크
			if(g.gl.CurrentSceneIdx == 1) {
				// In the landing scene, stopping on a runway is the free-flight success condition.
				if(plane_controller.ForwardSpeed < 1f && plane_controller.isOnRunway) {
					FlightFinish(ResultType.SUCCESS);
				}
			}
		}

		/// <summary>
		/// After a successful only-flight or take-off, AI flies the plane for 30 s, then the plane
		/// is frozen and the AI removed. SetReplayMode can cut this short.
		/// </summary>
		private IEnumerator AutoFlight() {
			ai_control = plane_tr.gameObject.AddComponent<AeroplaneAiControl>();
			yield return new WaitForSeconds(30f);
			plane_controller.Freeze();
			if(ai_control != null) {
				Destroy(ai_control);
			}
		}

		public void PassWaypoint() {
			if(waypoint_mgr.CurrentPathType() == WaypointManager.PathType.Landing) {
				runway_arrow.SetArrowActive(false);
			}

			// EmergencyPatient must have dumped fuel before passing waypoints of its second path.
			if(g.gl.SelectedMission == GameConstants.Mission.EmergencyPatient && !fuel_dumped && waypoint_mgr.PathChanged) {
				FlightFinish(ResultType.NOT_FUEL_DUMPING);
				return;
			}

			if(IsFlightCircling()) {
				if(waypoint_mgr.WaypointEnd && !waypoint_mgr.PathChanged) {
					// The end of the first circuit switches path after a delay of 5 s for
					// EmergencyPatient, else 1 s, and rearms altitude callouts for the coming
					// descent.
					float delay = 1f;
					if(g.gl.SelectedMission == GameConstants.Mission.EmergencyPatient) {
						delay = 5f;
					}
					StartCoroutine(DelayChangePath(delay));
					InitAltitudeSoundPlayed();
				}
			}
			else if(IsRegularFlight()) {
				// Regular flights advance the guide when the take-off path is finished.
				if(waypoint_mgr.WaypointEnd && waypoint_mgr.CurrentPathType() == WaypointManager.PathType.Takeoff) {
					mission_mgr.UpdateGuide();
				}
			}
		}

		private IEnumerator DelayChangePath(float delay) {
			yield return new WaitForSeconds(delay);
			ChangePath();
			mission_mgr.UpdateGuide();
		}

		/// <summary>
		/// Distance is horizontal, because the plane's height is set to the runway's. Free flight
		/// hides the arrow within 5700 and shows it beyond that, while missions always update it.
		/// </summary>
		private void UpdateRunwayArrow() {
			if(runway_arrow != null) {
				Vector3 plane_position = plane_tr.position;
				plane_position.y = g.tr_runway_landing.position.y;
				float distance = Vector3.Distance(plane_position, g.tr_runway_landing.position);

				if(g.gl.FreeFlight) {
					if(distance < 5700f) {
						if(runway_arrow.IsArrowActive) {
							runway_arrow.SetArrowActive(false);
						}
					}
					else {
						if(!runway_arrow.IsArrowActive) {
							runway_arrow.SetArrowActive(true);
						}
						runway_arrow.UpdateArrow(distance);
					}
				}
				else {
					runway_arrow.UpdateArrow(distance);
				}
			}
		}

		private void UpdateIndicateDirection() {
			// Cues the pilot toward the landing path when more than 20 away and the spline
			// parameter is between 0 and 0.9. The offset is taken in runway space, and each axis
			// has a dead band of ±14. For example, local (0, -20, 5) shows Down in slot 0 and
			// clears slot 1.
			if(WaypointUnit.current_waypoint >= 0 && spline_closest_time > 0f && spline_closest_time < 0.9f && waypoint_mgr.CurrentPathType() == WaypointManager.PathType.Landing) {
				Vector3 spline_position = spline.ClosestPointOnBezier(plane_tr.position);
				float distance = Vector3.Distance(plane_tr.position, spline_position);
				if(distance > 20f) {
					Vector3 direction = spline_position - plane_tr.position;
					Vector3 local_direction = g.tr_runway_landing.InverseTransformDirection(direction);

					if(local_direction.y < -14f) {
						flight_info.UpdateIndicateDirection(0, FlightInfo.Direction.Down);
					}
					else if(local_direction.y > 14f) {
						flight_info.UpdateIndicateDirection(0, FlightInfo.Direction.Up);
					}
					else {
						flight_info.TurnoffIndicateDirection(0);
					}

					if(local_direction.x < -14f) {
						flight_info.UpdateIndicateDirection(1, FlightInfo.Direction.Left);
					}
					else if(local_direction.x > 14f) {
						flight_info.UpdateIndicateDirection(1, FlightInfo.Direction.Right);
					}
					else {
						flight_info.TurnoffIndicateDirection(1);
					}
				}
				else {
					flight_info.TurnoffIndicateDirection(0);
					flight_info.TurnoffIndicateDirection(1);
				}
			}
			else {
				flight_info.TurnoffIndicateDirection(0);
				flight_info.TurnoffIndicateDirection(1);
			}
		}

		/// <summary>
		/// After 20 s the ailerons are clamped to 0.2 and the caution and guide are updated.
		/// </summary>
		private IEnumerator DelayAileronProblem() {
			float delay = 20f;
			yield return new WaitForSeconds(delay);
			Caution.AileronFailure = true;
			plane_controller.AileronClamp = 0.2f;
			mission_mgr.UpdateGuide();
		}

		/// <summary>
		/// Breaks the gear only for gear-breaking results. Before any result, result_type holds its
		/// default, DEFAULT, so nothing happens.
		/// </summary>
		public void CheckBreakLandingGear(int landingGearType) {
			if(IsBreakLandingGear()) {
				AeroplaneAnimator Plane_Animator = plane_controller.GetComponentInChildren<AeroplaneAnimator>();
				Plane_Animator.BreakLandingGear(landingGearType);
			}
		}

		private bool IsBreakLandingGear() {
			if(result_type == ResultType.VERTICAL_SPEED_FAST
			  || result_type == ResultType.LANDING_SPEED_FAST
			  || result_type == ResultType.FRONT_GEAR_LANDING
			  || result_type == ResultType.LANDING_SPEED_SLOW) {

				return true;
			}
			return false;
		}

		public void GenerateLandingGearFailure() {
			// The guide advances only the first time the failure is raised.
			if(!Caution.LandingGearFailure) {
				mission_mgr.UpdateGuide();
			}
			Caution.LandingGearFailure = true;
		}

		/// <summary>
		/// Arms only the lines still below the plane. At 1500 on the Meter2Feet scale, 3000 and
		/// 2000 stay marked played, while 1000 and below are armed.
		/// </summary>
		public void InitAltitudeSoundPlayed() {
			float altitude = plane_controller.AbsoluteAltitude * GameConstants.Unit.Meter2Feet;
			for(int i = 0; i < altitude_sound_line.Length; i++) {
				altitude_sound_played[i] = altitude < altitude_sound_line[i];
			}
		}

		/// <summary>
		/// Handles at most one line per frame: the highest armed line crossed is marked. If a clip
		/// is still playing, that callout is dropped rather than queued.
		/// </summary>
		private void CheckAltitudeSound() {
			if(IsLandingPath() && plane_controller.VerticalSpeed < 0f) {
				for(int i = 0; i < altitude_sound_line.Length; i++) {
					if(!altitude_sound_played[i] && plane_controller.AbsoluteAltitude * GameConstants.Unit.Meter2Feet < altitude_sound_line[i]) {
						altitude_sound_played[i] = true;
						if(!altitude_sound_playing)
							StartCoroutine(PlayAltitudeSound(i));
						break;
					}
				}
			}
		}

		/// <summary>
		/// Holds the playing flag for the clip's length so callouts never overlap.
		/// </summary>
		private IEnumerator PlayAltitudeSound(int idx) {
			altitude_sound_playing = true;
			g.gl.PlaySound_feet(idx);
			yield return new WaitForSeconds(g.gl.GetAltitudeSoundPlayTime(idx));
			altitude_sound_playing = false;
		}

		/// <summary>
		/// Sums every bucket and caps the result at DefaultScore, which CalcScore treats as the
		/// failing total.
		/// </summary>
		private static int GetTotalScore() {
			int score = Score.Default + Score.Flight + Score.Waypoint + Score.Landing + Score.Taxi + Score.Addition;
			if(score > Global.DefaultScore) {
				score = Global.DefaultScore;
			}

			return score;
		}

		/// <summary>
		/// 비행 결과
		/// </summary>
		public enum ResultType
		{
			DEFAULT,                    // 0
			SUCCESS,                    // 이륙 또는 착륙 성공
			OUT_OF_RANGE,               // 비행 제한 범위 벗어남
			LANDING_SPEED_FAST,         // 착륙 속도가 너무 높음
			LANDING_SPEED_SLOW,			// 착륙 속도가 너무 느림
			VERTICAL_SPEED_FAST,        // 착륙 수직 속도가 너무 높음
			CRASH,                      // 땅에 부딪힘
			NOT_LANDING_GEAR,           // 랜딩기어 미조작
			NOT_FLAP,					// 플랩 미조작
			TIME_OUT,                   // 제한 시간 넘김
			DISTANT_FROM_LANDING_LINE,	// 정밀 착륙의 경우 활주로에서 너무 멀리 떨어짐
			DISTANT_FROM_CENTER,		// 활주로 중심에서 너무 멀리 떨어짐
			WAYPOINT_SKIP,              // 경로 벗어남
			WRONG_WAYPOINT_ANGLE,		// 잘못된 각도로 경로 이탈
			WRONG_FUEL_DUMPING_POINT,	// 연료 투하 위치 부적절
			NOT_FUEL_DUMPING,			// 연료 투하 실패
			NOT_ON_TIME,				// 시간 내에 착륙하지 못함
			TOO_MUCH_ROLLING,			// 착륙 시 기체가 10도 이상 기움
			EXPLOSION,					// 폭발
			FRONT_GEAR_LANDING,			// 기수랜딩
			ZERO_SCORE,					// 총점 0점
		}

		/// <summary>
		/// Selects the bucket that UpdateScore adds to. The three Landing_ entries share one bucket
		/// but reach the score list with their own type.
		/// </summary>
		public enum ScoreType
		{
			Flight,
			Landing_CenterLine,
			Landing_LandingSpeed,
			Landing_VerticalSpeed,
			Taxi,
			Waypoint,
			Addition
		}

		/// <summary>
		/// Penalty buckets per category. Default is part of the total but is not changed in this
		/// class.
		/// </summary>
		public struct score
		{
			public int Default;
			public int Flight;
			public int Waypoint;
			public int Landing;
			public int Taxi;
			public int Addition;

			public int Total;
		}

		/// <summary>
		/// Stall, VerticalSpeed, CheckLandingGear and ExceedSpeed are recomputed every frame.
		/// EngineFailure, LandingGearFailure, AileronFailure and LowFuel are only ever set true
		/// here, by mission events.
		/// </summary>
		public struct caution
		{
			public bool Stall;
			public bool CheckLandingGear;
			public bool EngineFailure;
			public bool LandingGearFailure;
			public bool AileronFailure;
			public bool LowFuel;
			public bool VerticalSpeed;
			public bool ExceedSpeed;
		}
	}
}
