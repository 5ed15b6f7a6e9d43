/*
 * Flies whole missions end to end through typed commands: each test starts a Run with Mission or
 * FreeFlight, then a small autopilot turns the plane's measured velocity and attitude into tilt
 * and throttle lines. Steer is the single control step; Onto, TakeOff, FollowLine and Land are
 * built on it. The asserts read game state, the host log and the printed views. Steer keeps the
 * last pitch and roll in static fields to damp their rates. Land re-reads the landing runway every
 * step and restarts its approach when that Transform changes.
 */
using System.Globalization;
using System.Linq;
using FlightSimulator;
using FlightSimulator.Aeroplane;
using UnityEngine;
using Xunit;

namespace FlightGame.Tests
{
    /// <summary>Two-airport flights, weather and the special missions, flown with typed tilt and controls.</summary>
    public class SpecialTests
    {
        static AeroplaneController P => g.plane_controller;
        static string F(float v) => v.ToString("0.###", CultureInfo.InvariantCulture);
        /// <summary>
        /// The guide text, or null when no MissionGuide exists.
        /// </summary>
        static string Guide => Object.FindObjectOfType<MissionGuide>()?.textContent.text;
        /// <summary>
        /// Pitch and roll in degrees from the previous Steer call, used to estimate their rates.
        /// They carry across calls and are reset by Mission but not by FreeFlight.
        /// </summary>
        static float lastPitch, lastRoll;

        /// <summary>Mission m from the list, as after clearing the missions before it (unlocked, its page shown).</summary>
        static Run Mission(int m)
        {
            var run = new Run();
            lastPitch = lastRoll = 0;
            g.gl.UserMission[m].unlock = true;
            PlayerPrefs.SetInt("Selected_Mission", m);
            // The item path assumes six missions per page: mission 15 is page_2/item_3, mission 44
            // is page_7/item_2.
            run.Do("touch OnTouchMission", "wait 1", $"touch OnTouchItem page_{m / 6}/item_{m % 6}", "wait 1", "touch OnTouchGo", "wait 1", "touch AirplaneSelectionVC.OnTouchGo", "wait 3");
            return run;
        }

        /// <summary>Free flight from Incheon to Madeira with the weather set on its screen.</summary>
        static Run FreeFlight(string cloud, string wind, string gust, string joystick)
        {
            var run = new Run();
            // Picks item 4 on the first page of the departure list and item 3 on the second page
            // of the arrival list, then sets the four weather controls in the given order before
            // plane selection.
            run.Do("touch OnTouchRegisterNickname", "touch OnTouchFreeFlight", "wait 1",
                "touch AirportSelectionScroll_0.OnTouchItem ScrollLayer_0/page_0/item_4", "touch AirportSelectionScroll_1.OnTouchRight", "wait 1",
                "touch AirportSelectionScroll_1.OnTouchItem ScrollLayer_1/page_1/item_3", "touch OnTouchGo", "wait 1",
                "slide slide_cloud " + cloud, "slide slider_wind " + wind, "slide slider_gust " + gust, "move joystick_wind " + joystick,
                "touch OnTouchGo", "wait 1", "touch AirplaneSelectionVC.OnTouchGo", "wait 3");
            return run;
        }

        /// <summary>The pilot's hands for dt seconds: bank toward the track (degrees), tilt for the climb angle
        /// (or, with attitude, for that pitch), throttle for the speed.</summary>
        static void Steer(Run run, float track, float climb, float speed, float dt = 0.2f, bool attitude = false)
        {
            var v = P.Rigid_Body.velocity;
            // Pitch is negated so that it compares directly with climb, which is positive upward.
            float pitch = -P.PitchAngle * Mathf.Rad2Deg, roll = P.RollAngle * Mathf.Rad2Deg;
            // Error is taken against the flight-path angle from velocity, or with attitude against
            // the nose pitch; climb 8 with pitch 3 gives err 5.
            float err = climb - (attitude ? pitch : Mathf.Asin(v.normalized.y) * Mathf.Rad2Deg);
            // Bank is 1.5 times the heading error to the track, capped at 35 degrees: a 10 degree
            // error asks for 15, a 30 degree error for the cap.
            float bank = Mathf.Clamp(Mathf.DeltaAngle(Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg, track) * 1.5f, -35, 35);
            // Proportional on bank error less damping on roll rate from lastRoll, clamped to ±0.7;
            // bank 15, roll 5 and a steady roll give 0.3.
            float x = Mathf.Clamp((bank - roll) * 0.03f - (roll - lastRoll) / dt * 0.02f, -0.7f, 0.7f);
            // Attitude mode uses stronger gains; the result is negated so that a climb demand
            // becomes a negative tilt y.
            float y = -Mathf.Clamp(err * (attitude ? 0.4f : 0.08f) - (pitch - lastPitch) / dt * (attitude ? 0.08f : 0.05f), -0.7f, 0.7f);
            (lastPitch, lastRoll) = (pitch, roll);
            // Throttle moves 0.05 per m/s of speed error around 0.5: 10 m/s short gives 1, 10 m/s
            // over gives 0. All three commands run in one Do so the wait follows the new inputs.
            run.Do($"tilt {F(x)} {F(y)}", $"slide sliderThrottle {F(Mathf.Clamp01(0.5f + (speed - P.ForwardSpeed) * 0.05f))}", $"wait {F(dt)}");
        }

        /// <summary>The track that closes an offset e (metres right of a course) at 0.04 m/s per metre.</summary>
        static float Onto(float course, float e) => course + Mathf.Asin(Mathf.Clamp(-e * 0.04f / Mathf.Max(P.ForwardSpeed, 30f), -0.7f, 0.7f)) * Mathf.Rad2Deg;

        /// <summary>Take-off on the runway ahead: full throttle, rotation past the stall speed, gear and flaps up at 25 m.</summary>
        static void TakeOff(Run run)
        {
            // The heading the plane points along on the runway is held as the track for the whole
            // roll and rotation.
            float track = P.TR.eulerAngles.y;
            run.Do("slide sliderBrake 0");
            while (P.ForwardSpeed < g.gl.PlaneInfo[g.gl.SelectedPlaneModel].controlFailSpeed + 8) Steer(run, track, 0, 200, 0.1f);
            while (P.AbsoluteAltitude < 25) Steer(run, track, 8, 200, 0.1f, true);
            run.Do("touch OnLandingGear", "slide sliderFlaps 0");
        }

        /// <summary>Along the flight line (g.spline) through its gates until done.</summary>
        static void FollowLine(Run run, System.Func<bool> done)
        {
            while (!done() && !g.flight_mgr.MissionEnd)
            {
                var line = g.spline;
                // The look-ahead point lies 0.06 further along the curve's parameter, capped at
                // its end.
                float t = line.ClosestTimeOnBezier(P.TR.position);
                var dir = Vector3.ProjectOnPlane(line.GetDirection(t), Vector3.up).normalized;
                var to = line.GetPoint(Mathf.Min(1, t + 0.06f)) - P.TR.position;
                // Cross(up, dir) points right of the path, so e is the signed distance to the
                // right; a positive e makes Onto turn the track left.
                float e = Vector3.Dot(P.TR.position - line.GetPoint(t), Vector3.Cross(Vector3.up, dir));
                // Climb follows the slope to the look-ahead point, limited to -5..12 degrees; the
                // 200 m/s speed target keeps the throttle at its maximum at any speed below 190
                // m/s.
                Steer(run, Onto(Quaternion.LookRotation(dir).eulerAngles.y, e), Mathf.Clamp(Mathf.Atan2(to.y, new Vector2(to.x, to.z).magnitude) * Mathf.Rad2Deg, -5, 12), 200);
            }
        }

        /// <summary>To the landing runway (g.tr_runway_landing, read afresh as a re-route moves it): round by points 17 and 11 km
        /// out on its centre line unless already lined up, down the 3° line through its gate, gear and flaps, a flattened last
        /// few metres, then throttle off and full brake. Sinks at most 5.5 m/s until lined up (faster sinks cost points); cruises at the
        /// speed given (hurried: down to the last 8 km).</summary>
        static void Land(Run run, float seconds, float cruise = 90, bool hurry = false, System.Func<bool> done = null)
        {
            // vapp, the approach speed, is controlFailSpeed plus 9 m/s; end bounds the loop in
            // game time.
            float vapp = g.gl.PlaneInfo[g.gl.SelectedPlaneModel].controlFailSpeed + 9f, end = Time.time + seconds;
            int phase = 0, point = 0;
            Transform last = null;
            while (!g.flight_mgr.MissionEnd && Time.time < end && !(done?.Invoke() ?? false))
            {
                var L = g.tr_runway_landing;
                var d = Vector3.ProjectOnPlane(L.forward, Vector3.up).normalized;
                // A different runway Transform, as after a re-route, restarts from the far
                // approach point.
                if (L != last) (phase, point, last) = (0, 0, L);
                var rel = P.TR.position - L.position;
                // s is the distance before the runway point along the landing direction (positive
                // on approach), e the offset right of the centre line, and line the glide path's
                // height at s, 53.5 m per km: 10 km out gives 535 m.
                float s = -Vector3.Dot(rel, d), e = Vector3.Dot(rel, Vector3.Cross(Vector3.up, d)), h = P.AbsoluteAltitude, line = s * 0.0535f;
                // sink is the descent angle that gives 5.5 m/s at the current speed: about -3.2
                // degrees at 100 m/s.
                float runway = Quaternion.LookRotation(d).eulerAngles.y, sink = -Mathf.Asin(5.5f / Mathf.Max(P.ForwardSpeed, 6f)) * Mathf.Rad2Deg;
                // Skips the round-about points when more than 9 km out, within 30 degrees of the
                // runway heading, within 800 m of the centre line and no more than 500 m above the
                // glide path.
                if (phase == 0 && s > 9000 && Mathf.Abs(Mathf.DeltaAngle(P.TR.eulerAngles.y, runway)) < 30 && Mathf.Abs(e) < 800 && h < line + 500) phase = 1;
                if (phase == 0)
                {
                    var to = Vector3.ProjectOnPlane(L.position - d * (point == 0 ? 17000f : 11000f) - P.TR.position, Vector3.up);
                    // Within 1500 m of a point: the 17 km point hands over to the 11 km one; at
                    // that one the approach begins if below 750 m, otherwise the circuit returns
                    // to the far point.
                    if (to.magnitude < 1500) { if (point == 0) point = 1; else if (h < 750) phase = 1; else point = 0; }
                    // Holds about 600 m at 0.05 degrees per metre of error, from sink up to 5
                    // degrees; at 800 m it asks for -10, limited to sink.
                    Steer(run, Quaternion.LookRotation(to).eulerAngles.y, Mathf.Clamp((600 - h) * 0.05f, sink, 5), cruise);
                    continue;
                }
                // Height of the second wheel's lowest point above the runway's level.
                float wheels = P.Wheels[1].transform.position.y - P.Wheels[1].radius - L.position.y;
                // Once on the runway: level stick, throttle off and full brake each step until the
                // mission ends or time runs out.
                if (P.isOnRunway) { run.Do("tilt 0 0", "slide sliderThrottle 0", "slide sliderBrake 1", "wait 0.2"); continue; }
                if (s < 8000 || h > line + 100) run.Do("slide sliderFlaps 1");
                // The IsLandingGearDown check keeps the gear button from being touched again, and
                // a reported gear failure stops it being touched at all.
                if (s < 8000 && !P.IsLandingGearDown() && !g.flight_mgr.Caution.LandingGearFailure) run.Do("touch OnLandingGear");
                // Speed is vapp when inside 8 km or high, else vapp+15, or cruise when hurried.
                // Climb is -3 degrees plus 0.04 per metre below the line (clamped -7..3), never
                // steeper than a 12 m/s sink: 50 m below gives -1, 50 m above gives -5.
                float speed = s < 8000 || h > line + 100 ? vapp : hurry ? cruise : vapp + 15, climb = Mathf.Max(-Mathf.Asin(12f / Mathf.Max(P.ForwardSpeed, 13f)) * Mathf.Rad2Deg, -3f + Mathf.Clamp((line - h) * 0.04f, -7, 3));
                // Below 25 m of wheel height a flare replaces both: -0.8 degrees, -0.3 under 1 m,
                // at vapp minus 4.
                if (wheels < 25) (climb, speed) = (wheels < 1 ? -0.3f : -0.8f, vapp - 4);
                // Steps shrink to 0.04 s under 6 m of wheel height.
                Steer(run, Onto(runway, e), climb, speed, wheels < 6 ? 0.04f : 0.2f);
                // Goes round again when more than 300 m off the centre line inside 3 km, more than
                // 2.5 km past the runway point, or more than 2.5 km off the line anywhere.
                if (s < 3000 && Mathf.Abs(e) > 300 || s < -2500 || Mathf.Abs(e) > 2500) (phase, point) = (0, 0);
            }
        }

        [Fact]
        public void FreeFlightClimbsIntoTheArrivalAirportWithItsTimeAndEndsOnItsRunway()
        {
            using (var run = FreeFlight("0", "0", "0", "0 0"))
            {
                Assert.Contains("textAirportName: Incheon International Airport", run.Do("views"));
                Random.InitState(11);   // the arrival's start point is drawn at random
                TakeOff(run);
                float track = P.TR.eulerAngles.y;
                while (P.AbsoluteAltitude < 80) Steer(run, track, 7, 200);
                Assert.Equal("Climb above 6500 ft to fly to the arrival airport.", Guide);
                while (g.gl.CurrentSceneIdx == 0 && !g.flight_mgr.MissionEnd) Steer(run, track, 7, 200);
                int left = FlightManager.left_time;
                var text = run.Do("wait 3", "views");
                Assert.Contains("Load next scene", Host.Log);
                Assert.Contains("scene Madeira", Host.Log);
                Assert.Contains("textAirportName: Madeira Airport", text);
                Assert.Equal(1, g.gl.CurrentSceneIdx);
                // The clock drops 2 to 4 across the 3 s wait, so it keeps running through the
                // scene change.
                Assert.InRange(FlightManager.left_time, left - 4, left - 2);
                Assert.Null(run.View<TransitionVC>());
                Assert.False(P.isOnRunway);

                Land(run, 900);
                text = run.Do("wait 2", "views");
                Assert.Contains("SUCCESS", Host.Log);
                Assert.True(P.isOnRunway);
                Assert.Contains("FreeFlightClearVC", text);
                Assert.Contains("textTitle: Arrived", text);
                Assert.Contains("textMessage: Madeira Airport", text);
                Assert.Empty(Host.Exceptions);
            }
            // a regular flight: through the take-off gates and up, then on the arrival's approach 18 km out
            using (var run = Mission(15))
            {
                TakeOff(run);
                FollowLine(run, () => g.waypoint_mgr.WaypointEnd);
                Assert.Equal("Climb above 6500 ft to head for the destination.", Guide);
                for (float track = P.TR.eulerAngles.y; g.gl.CurrentSceneIdx == 0 && !g.flight_mgr.MissionEnd;) Steer(run, track, 7, 200);
                int left = FlightManager.left_time;
                var text = run.Do("wait 3", "views");
                Assert.Contains("scene Jeju", Host.Log);
                Assert.Contains("textAirportName: Jeju International Airport", text);
                Assert.InRange(FlightManager.left_time, left - 4, left - 2);
                // The new scene places the plane 17.5 to 18 km out on the landing runway's
                // approach.
                Assert.InRange(Vector3.Dot(P.TR.position - g.tr_runway_landing.position, -g.tr_runway_landing.forward), 17500, 18000);
                Assert.Empty(Host.Exceptions);
            }
        }

        [Fact]
        public void WeatherFromTheSettingOrTheMissionPushesThePlaneAndBringsRainAndFog()
        {
            using (var run = FreeFlight("5", "20", "20", "-92 -100"))
            {
                var weather = run.View<WeatherManager>();
                Assert.Equal((5, 270f, 20f, 20f), (g.gl.WeatherSetting.cloud, g.gl.WeatherSetting.wind_direction, g.gl.WeatherSetting.wind_velocity, g.gl.WeatherSetting.gust));
                // WindSpeed is held in knots, here (0, 0, -20); later checks divide by Ms2Knot for
                // m/s.
                Assert.Equal(0f, Vector3.Distance(new Vector3(0, 0, -20), weather.WindSpeed), 2);
                Assert.Equal("20.0 knots", g.flight_info.textWindSpeed.text);
                Assert.NotNull(run.View<RainParticle>());
                Assert.Contains(Host.Objects, o => o.name == "ThunderStorm(Clone)");
                Assert.Equal((15000f, 40000f), (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
                Assert.Equal("Skybox44", run.View<CameraManager>().GetComponent<Skybox>().material.name);
                var needle = run.View<FlightInfo3D>().transform.GetComponentsInChildren<Transform>().First(t => t.name == "Compass");
                // The compass needle's z angle tracks 180 minus the plane's heading.
                Assert.Equal(0f, Mathf.DeltaAngle(needle.localEulerAngles.z, 180f - P.TR.eulerAngles.y), 1);
                // gusts leave the braked plane on its wheels; once it flies they push it about
                var at = P.TR.position;
                run.Do("wait 4");
                // Four braked seconds in the gusts must leave the plane within 0.1 m, on the
                // runway and with wings level.
                Assert.True(Vector3.Distance(at, P.TR.position) < 0.1f && P.isOnRunway && Mathf.Abs(P.RollAngle) < 0.01f);
                TakeOff(run);
                float slip = 0;
                // Sideslip is velocity relative to the air along the plane's right axis, the
                // largest of 50 samples 0.02 s apart.
                for (int i = 0; i < 50; i++) { run.Do("wait 0.02"); slip = Mathf.Max(slip, Mathf.Abs(Vector3.Dot(P.Rigid_Body.velocity - weather.WindSpeed / GameConstants.Unit.Ms2Knot, P.TR.right))); }
                Assert.True(slip > 1f);
                Assert.Empty(Host.Exceptions);
            }
            using (var run = Mission(12))
            {
                // the mission's crosswind carries the plane sideways with it
                var wind = run.View<WeatherManager>().WindSpeed / GameConstants.Unit.Ms2Knot;
                // The mission's wind is 5 knots along a direction 10 degrees from +x toward +z.
                Assert.Equal(0f, Vector3.Distance(wind, new Vector3(Mathf.Cos(10 * Mathf.Deg2Rad), 0, Mathf.Sin(10 * Mathf.Deg2Rad)) * 5 / GameConstants.Unit.Ms2Knot), 2);
                float track = P.TR.eulerAngles.y;
                float drift = 0;
                // Sideways airspeed averaged over the last 20 of 100 steps stays within 0.4 m/s,
                // so the plane drifts with the air mass.
                for (int i = 0; i < 100; i++) { Steer(run, track, 0, 90); if (i >= 80) drift += Vector3.Dot(P.Rigid_Body.velocity - wind, P.TR.right) / 20; }
                Assert.InRange(drift, -0.4f, 0.4f);
                Assert.Null(run.View<RainParticle>());
                Assert.Equal((5000f, 40000f), (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
            }
            using (var run = Mission(37))
            {
                Assert.NotNull(run.View<RainParticle>());
                Assert.Contains(Host.Objects, o => o.name == "ThunderStorm(Clone)");
                Assert.Equal((2750f, 30000f), (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
                Assert.Empty(Host.Exceptions);
            }
        }

        [Fact]
        public void FailureMissionsShowTheirCautionAndWeakenThePlane()
        {
            using (var run = Mission(26))
                Assert.Contains("textFailureCaution: LOW FUEL", run.Do("views"));
            using (var run = Mission(19))
            {
                float track = P.TR.eulerAngles.y;
                // Full aileron authority at first; the failure comes during the 20 s (100 steps)
                // of level flight.
                Assert.Equal(1f, P.AileronClamp);
                for (int i = 0; i < 100; i++) Steer(run, track, 0, 90);
                Assert.Contains("textFailureCaution: AILERON FAILURE", run.Do("views"));
                Assert.StartsWith("Aileron failure!", Guide);
                // After the failure a 0.7 tilt gives a roll input of only 0.2.
                run.Do("tilt 0.7 0", "wait 0.1");
                Assert.Equal(0.2f, P.RollInput);
            }
            foreach (var (m, side) in new[] { (29, -1), (39, 1) })
                using (var run = Mission(m))
                {
                    // the fire shows on one engine (29 the other side), five seconds before that engine fails
                    var fire = P.transform.Find("EngineFire(Clone)");
                    // Mission 29 puts the fire on the engine at -x, mission 39 on the one at +x.
                    Assert.Equal(side * g.gl.PlaneInfo[g.gl.SelectedPlaneModel].engine_pos.x, fire.localPosition.x, 3);
                    Assert.False(g.flight_mgr.Caution.EngineFailure);
                    float track = P.TR.eulerAngles.y;
                    // Four seconds of level flight (20 steps) before the caution is checked.
                    for (int i = 0; i < 20; i++) Steer(run, track, 0, 90);
                    Assert.Contains("textFailureCaution: ENGINE FAILURE", run.Do("views"));
                    Assert.StartsWith("Engine fire!", Guide);
                    Assert.Empty(Host.Exceptions);
                }
        }

        [Fact]
        public void EmergencyReturnOffersTheFuelDumpWhichFailsOverLandAndLandsAfterADumpOverTheSea()
        {
            // Shared set-up: take-off, the departure gates, then 7 s (35 steps) of level flight
            // for the re-route and the dump button to appear.
            static Run Return()
            {
                var run = Mission(24);
                TakeOff(run);
                Assert.InRange(P.TR.position.x, -30f, 30f);     // the 4-knot crosswind leaves it over the 60 m runway
                FollowLine(run, () => g.waypoint_mgr.WaypointEnd);
                // Right after the last gate the dump button is still hidden.
                Assert.False(g.flight_info.buttonFuelDumping.gameObject.activeSelf);
                float track = P.TR.eulerAngles.y;
                for (int i = 0; i < 35; i++) Steer(run, track, 0, 90);
                return run;
            }
            using (var run = Return())
            {
                // five seconds after the last gate the path turns back to the runway and the fuel dump is offered
                Assert.Contains("path was changed", Host.Log);
                Assert.True(g.flight_info.buttonFuelDumping.gameObject.activeSelf);
                Assert.Equal("The patient is getting worse. We must go back and land at once.", Guide);
                var text = run.Do("touch OnFuelDumping", "wait 1", "views");
                Assert.Contains("WRONG_FUEL_DUMPING_POINT", Host.Log);
                Assert.Contains("textFailCause: Fuel must be dumped over the sea.", text);
                Assert.Empty(Host.Exceptions);
            }
            // over the sea south of the runway, on the way round to its approach, the dump is right
            using (var run = Return())
            {
                // The first leg is cut once the plane is more than 2 km toward -z, over the sea,
                // where the dump is made before the landing goes on.
                Land(run, 300, done: () => P.TR.position.z < -2000);
                run.Do("touch OnFuelDumping", "wait 1");
                Land(run, 600);
                Assert.DoesNotContain("WRONG_FUEL_DUMPING_POINT", Host.Log);
                Assert.Contains("SUCCESS", Host.Log);
                Assert.Empty(Host.Exceptions);
            }
        }

        [Fact]
        public void BombOnBoardExplodesAfterTenSecondsAboveItsCeiling()
        {
            using var run = Mission(31);
            Assert.Equal("A bomb on board will go off if we climb above 1800 ft. Stay below it!", Guide);
            // Starting above FlightHeightLimit, the countdown runs at once: 5 s later it reads 1.0
            // to 4.9 s, and 3 s after that the bomb has gone off.
            Assert.True(P.Altitude > g.flight_mgr.FlightHeightLimit);
            Assert.Matches(@"textAdditionalMissionInfo: [1-4]\.\d s", run.Do("wait 5", "views"));
            var text = run.Do("wait 3", "views");
            Assert.Contains("EXPLOSION", Host.Log);
            Assert.Contains(Host.Objects, o => o.name == "Explosion(Clone)");
            Assert.Contains("textFailCause: The plane exploded.", text);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ObstacleOnTheRunwayReroutesTheApproachToTheOtherRunway()
        {
            using var run = Mission(21);
            var obstacle = run.View<RunwayObstacle>().transform;
            var first = g.tr_runway_landing;
            // Approaches only until the path changes; the landing runway then becomes
            // tr_runway_landing1 and the gate index goes back to -1.
            Land(run, 300, done: () => g.waypoint_mgr.PathChanged);
            Assert.Contains("path was changed", Host.Log);
            Assert.StartsWith("There is an obstacle on the runway!", Guide);
            Assert.NotSame(first, g.tr_runway_landing);
            Assert.Same(g.tr_runway_landing1, g.tr_runway_landing);
            Assert.Equal(-1, WaypointUnit.current_waypoint);
            var at = obstacle.position;
            run.Do("wait 2");
            // The obstacle keeps moving after the re-route.
            Assert.NotEqual(at, obstacle.position);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void OnScheduleLandingTooEarlyIsNotOnTime()
        {
            using var run = Mission(44);
            // Hurried at 110 m/s down to the last 8 km, the plane lands with more than 10 s left,
            // which fails as too early.
            Land(run, 300, 110, true);
            Assert.Contains("NOT_ON_TIME", Host.Log);
            Assert.True(FlightManager.left_time > 10);
            Assert.Contains("textFailCause: You did not land on schedule.", run.Do("views"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void GearTroubleShowsItsCautionAndBellyLandsOnTheRunway()
        {
            using var run = Mission(41);
            // The belly-landing effect is on the plane from the start.
            Assert.NotNull(P.transform.Find("BellyLanding(Clone)"));
            var text = run.Do("touch OnLandingGear", "wait 1", "views");
            Assert.Contains("textFailureCaution: LANDING GEAR FAILURE", text);
            Assert.StartsWith("The landing gear will not come down!", Guide);
            Assert.False(P.IsLandingGearDown());
            Land(run, 500);
            Assert.Contains("SUCCESS", Host.Log);
            Assert.False(P.IsLandingGearDown());
            // After the belly landing the rigid body is kinematic, so physics no longer moves it.
            Assert.True(P.Rigid_Body.isKinematic);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void GustNearTheRunwayPushesThePlaneAsideAndReroutesTheLanding()
        {
            using var run = Mission(49);
            // Approaches until within 340 m of the runway point.
            Land(run, 540, done: () => Vector3.Distance(P.TR.position, g.tr_runway_landing.position) < 340);
            // frame by frame to the gust, which shoves the plane 2 m/s to its right in one step
            float side = 0;
            // Samples sideways speed each 0.02 s until the path changes, keeping the value from
            // the step before.
            for (int i = 0; i < 100 && !g.waypoint_mgr.PathChanged; i++) { side = Vector3.Dot(P.Rigid_Body.velocity, P.TR.right); run.Do("wait 0.02"); }
            // Two more frames let the shove reach the velocity; push is the change since that last
            // sample.
            run.Do("wait 0.02", "wait 0.02");
            float push = Vector3.Dot(P.Rigid_Body.velocity, P.TR.right) - side;
            Assert.Contains("path was changed", Host.Log);
            Assert.InRange(push, 1.3f, 2.5f);
            Assert.StartsWith("A strong gust!", Guide);
            // The re-route moves the landing to the take-off runway.
            Assert.Same(g.tr_runway_takeoff, g.tr_runway_landing);
            Assert.Empty(Host.Exceptions);
        }
    }
}
