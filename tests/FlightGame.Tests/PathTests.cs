using System;
using System.Globalization;
using System.Linq;
using FlightSimulator;
using UnityEngine;
using Xunit;

namespace FlightGame.Tests
{
    /// <summary>The flight paths: take-off and landing lines, gates, path penalties, runway arrow, map line, spline missions.</summary>
    public class PathTests
    {
        /// <summary>From the main menu to the flight of that mission with the first plane.</summary>
        static Run Fly(int mission)
        {
            var run = new Run();
            run.Do("touch OnTouchMission", "wait 1");
            g.gl.SelectedMission = mission;
            run.Do("touch OnTouchGo", "wait 1", "touch OnTouchGo", "wait 1", "touch OnTouchGo", "wait 1");
            return run;
        }

        static string F(float v) => v.ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>The pilot: tilts the device every 0.1 s to fly toward the target until done says so or the time is up.</summary>
        static void Steer(Run run, Func<Vector3> target, Func<bool> done, float seconds)
        {
            var plane = g.plane_controller;
            for (float t = 0; t < seconds && !done() && g.flight_mgr.enabled; t += 0.1f)
            {
                var to = target() - plane.TR.position;
                var v = plane.Rigid_Body.velocity;
                float err = Mathf.DeltaAngle(Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg) * Mathf.Deg2Rad;
                float pursuit = Mathf.Atan(2f * v.sqrMagnitude * Mathf.Abs(Mathf.Sin(err)) / (9.81f * Mathf.Max(to.magnitude, 300f)));
                float bank = Mathf.Sign(err) * Mathf.Min(Mathf.Max(pursuit, Mathf.Abs(err) > 1.5f ? 1f : 1.2f * Mathf.Abs(err)), 0.8f);
                float roll = Mathf.Clamp(3f * (bank - plane.RollAngle) - Vector3.Dot(plane.Rigid_Body.angularVelocity, -plane.TR.forward), -0.7f, 0.7f);
                float climb = Mathf.Clamp(Mathf.Atan2(to.y, new Vector2(to.x, to.z).magnitude), -0.4f, 0.2f);
                float pitch = Mathf.Clamp(-4f * (climb - Mathf.Asin(v.y / Mathf.Max(v.magnitude, 1f))), -0.7f, 0.7f);
                run.Do("tilt " + F(roll) + " " + F(pitch), "wait 0.08");
            }
        }

        /// <summary>The point of the path that far ahead of the plane's nearest.</summary>
        static Vector3 Ahead(float metres)
        {
            var spline = g.spline;
            float length = 0f;
            for (int i = 1; i <= 100; i++) length += Vector3.Distance(spline.GetPoint(i / 100f), spline.GetPoint((i - 1) / 100f));
            return spline.GetPoint(spline.ClosestTimeOnBezier(g.plane_controller.TR.position) + metres / length);
        }

        static Transform Gate(string name) => g.waypoint_mgr.transform.Find(name);

        /// <summary>The five runway arrows the FlightManager's RunwayArrow holds.</summary>
        static Transform[] Arrows() => g.flight_mgr.transform.Cast<Transform>().Where(t => t.name.StartsWith("Arrow3D")).ToArray();

        /// <summary>A line a path's drawer (by default the map's, on the gates' manager) has drawn: path_line or path_line2.</summary>
        static Vectrosity.VectorLine Line(string field, GameObject drawer = null) =>
            (Vectrosity.VectorLine)typeof(DrawSplinePath).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue((drawer ?? g.waypoint_mgr.gameObject).GetComponent<DrawSplinePath>());

        /// <summary>Holds a tilt until the plane's state says so.</summary>
        static void Hold(Run run, string tilt, Func<bool> done, float seconds)
        {
            run.Do("tilt " + tilt);
            for (float t = 0; t < seconds && !done(); t += 0.1f) run.Do("wait 0.1");
        }

        /// <summary>Brakes off, full throttle and half flaps; rotates at 60 m/s; gear up and flaps in once climbing.</summary>
        static void TakeOff(Run run)
        {
            var p = g.plane_controller;
            run.Do("slide sliderBrake 0", "slide sliderThrottle 1", "slide sliderFlaps 0.5", "wait 1");
            while (p.ForwardSpeed < 60f && g.flight_mgr.enabled) run.Do("wait 0.5");
            run.Do("tilt 0 -0.5", "wait 2", "tilt 0 0", "wait 2", "touch OnLandingGear", "slide sliderFlaps 0");
        }

        /// <summary>Heading of a gate, against the runway's take-off heading (-landing forward).</summary>
        static float Turn(string gate) => Mathf.DeltaAngle(Quaternion.LookRotation(-g.tr_runway_landing.forward).eulerAngles.y, Gate(gate).eulerAngles.y);

        [Fact]
        public void TakeOffLinesCarryTheirGatesCurvedOrStraightAndCirclingMissionsTurnBackToALandingLine()
        {
            // Take-off 2, a curved take-off: three gates on a 10° climb from the runway's end that bends left.
            using (var run = Fly(4))
            {
                var start = g.tr_runway_landing.position;
                Assert.Equal(new[] { 0.30f, 0.61f, 0.95f }, new[] { "0", "1", "2" }.Select(n => g.spline.ClosestTimeOnBezier(Gate(n).position)).Select(t => (float)Math.Round(t, 2)));
                Assert.Equal(start, g.spline.GetPoint(0f));
                Assert.InRange(Turn("0"), -6f, -1f);
                Assert.InRange(Turn("2"), -35f, -25f);
                Assert.InRange(Gate("0").position.y - start.y, 450f, 600f);
                TakeOff(run);
                Steer(run, () => Ahead(600), () => g.waypoint_mgr.WaypointEnd, 200);
                Assert.Equal(2, WaypointUnit.current_waypoint);
                Assert.Contains("view + MissionClearVC(Clone)", run.Do("wait 1"));
            }
            // Take-off and landing, circling: two gates on a straight 6 km climb, then the path turns into the approach back to the take-off runway.
            using (var run = Fly(14))
            {
                var takeoff = g.tr_runway_takeoff;
                Assert.Equal(2, g.waypoint_mgr.WaypointNum);
                Assert.Equal(0f, Turn("0"), 1);
                Assert.Equal(0f, Turn("1"), 1);
                TakeOff(run);
                Steer(run, () => Ahead(600), () => g.waypoint_mgr.WaypointEnd, 200);
                Assert.Contains("path was changed", run.Do("wait 1.5"));
                Assert.True(g.waypoint_mgr.PathChanged);
                Assert.Equal(WaypointManager.PathType.Landing, g.waypoint_mgr.CurrentPathType());
                var gate = Gate("0").position;
                Assert.Equal(takeoff.position - takeoff.forward * 5700f + Vector3.up * 1000f / 3.28084f, gate);
                Assert.Equal(takeoff.position, g.spline.GetPoint(1f));
                // the runway arrows now lie on the take-off runway, and the path line is drawn anew along the approach
                Assert.All(Arrows(), a => Assert.True(a.gameObject.activeSelf));
                Assert.Equal(takeoff.position + Vector3.up * 10f, Arrows()[0].position);
                Assert.Equal(61, Line("path_line2").points3.Count);
                Assert.Equal(40f, Vector3.Distance(takeoff.position, Line("path_line2").points3[60]), 1);
                run.Do("slide sliderThrottle 0.35");
                // round to the approach's far side, onto its line, and through its gate
                var side = Vector3.ProjectOnPlane(takeoff.right, Vector3.up) * 4000f;
                var plane = g.plane_controller.TR;
                foreach (var point in new[] { takeoff.position + side + takeoff.forward * 7000f + Vector3.up * 800f, gate + side - takeoff.forward * 5000f })
                    Steer(run, () => point, () => Vector3.ProjectOnPlane(point - plane.position, Vector3.up).magnitude < 600f, 200);
                Steer(run, () => gate + takeoff.forward * Mathf.Min(Vector3.Dot(plane.position - gate, takeoff.forward) + 1500f, 0f), () => WaypointUnit.current_waypoint >= 0, 120);
                Assert.Equal(0, WaypointUnit.current_waypoint);
            }
        }

        [Fact]
        public void GatesAdvanceChargeASidewaysMissAndFailWhenSkippedOrFlownTheWrongWay()
        {
            // Alpine flight 1: through its first gate 20 m right of the centre, then 300 m beside the second.
            using (var run = Fly(17))
            {
                Steer(run, () => Gate("0").position + Gate("0").right * 20f, () => WaypointUnit.current_waypoint >= 0, 60);
                Assert.Equal(0, WaypointUnit.current_waypoint);
                Assert.InRange(FlightManager.Score.Waypoint, 19 * 40 * 7, 21 * 40 * 7);
                Assert.Equal(Gate("1").position, GameObject.Find("WaypointIndicator").transform.position);
                Steer(run, () => Gate("1").position + Gate("1").right * 300f, () => false, 60);
                Assert.Contains("WAYPOINT_SKIP", Host.Log);
                Assert.Equal(0, WaypointUnit.current_waypoint);
                Assert.NotNull(run.View<MissionFailVC>());
            }
            // Advanced landing 3 starts beyond the runway facing away from the approach: straight on, its gate is met from behind.
            using (var run = Fly(13))
            {
                var gate = Gate("0");
                var plane = g.plane_controller.TR;
                // down to the gate's height first (a steep descent costs every half second), then at it
                Steer(run, () => plane.position.y > gate.position.y + 50f ? plane.position + plane.forward * 2000f + Vector3.down * 1000f : gate.position, () => false, 200);
                Assert.Contains("WRONG_WAYPOINT_ANGLE", Host.Log);
                Assert.Equal(-1, WaypointUnit.current_waypoint);
            }
        }

        [Fact]
        public void OffThePathCostsEveryHalfSecondAndTheArrowsHintAndMapShowThePath()
        {
            using var run = Fly(5);
            var landing = g.tr_runway_landing;
            // the map line: the path's ground track, 61 points
            run.Do("wait 4");
            var line = Line("path_line");
            Assert.Equal(61, line.points2.Count);
            var track = g.spline.GetPoint(1f) - g.spline.GetPoint(0f);
            Assert.Equal(0f, Vector2.Angle(new Vector2(track.x, track.z), line.points2[60] - line.points2[0]), 1);
            // the scene's line: the path itself, in 3D
            Assert.Equal(g.spline.GetPoint(1f), Line("path_line", GameObject.Find("MissionLine3D")).points3[60]);
            // the runway arrows: five, shown, laid from the landing point down the runway
            var arrows = Arrows();
            Assert.Equal(5, arrows.Length);
            Assert.All(arrows, a => Assert.True(a.gameObject.activeSelf));
            Assert.Equal(landing.position + Vector3.up * 10f, arrows[0].position);
            Assert.Equal(0f, Vector3.Angle(landing.forward, arrows[4].position - arrows[0].position), 1);
            // on the path through the gate: no charge
            Steer(run, () => Gate("0").position, () => WaypointUnit.current_waypoint >= 0, 120);
            Steer(run, () => Ahead(800), () => false, 4);
            Assert.Equal(0, FlightManager.Score.Flight);
            // the map's marker: where the plane flies, scaled to the map
            var marker = g.flight_info.panelMap.GetComponent<MapManager>().rectTrPlane.anchoredPosition;
            Assert.Equal(g.plane_controller.TR.position.x * 0.0128f, marker.x, 0.1f);
            Assert.Equal(g.plane_controller.TR.position.z * 0.0128f, marker.y, 0.1f);
            var hint = g.flight_info.rectTrIndicateDirection[0];
            Assert.False(hint.gameObject.activeSelf);
            // level flight above the descending path: charged every half second, and the hint points down
            var plane = g.plane_controller.TR;
            float Off() => Vector3.Distance(plane.position, g.spline.ClosestPointOnBezier(plane.position));
            void Level() => Steer(run, () => plane.position + Vector3.ProjectOnPlane(landing.forward, Vector3.up) * 1000f, () => false, 0.5f);
            while (Off() < 40f) Level();
            int ticks = 0, charge = 0;
            for (int i = 0; i < 10; i++)
            {
                int before = FlightManager.Score.Flight;
                Level();
                charge = FlightManager.Score.Flight - before;
                if (charge > 0) ticks++;
            }
            Assert.InRange(ticks, 9, 10);
            Assert.InRange(charge, (Off() - 30f) * 7f * 0.8f, (Off() - 30f) * 7f * 1.2f);
            Assert.Contains("] Flight <color=yellow>-", run.Do("views"));
            Assert.True(hint.gameObject.activeSelf);
            Assert.Equal(90f, hint.localEulerAngles.z, 1);
        }

        [Fact]
        public void TutorialAndAlpineFlightsFollowTheirSplineAndClearWhenAllGatesArePassed()
        {
            // Tutorial 1: tilt left, right, back and forward as the guide asks, then the real flight starts at the spline's start.
            using (var run = Fly(0))
            {
                var plane = g.plane_controller;
                run.Do("wait 5");
                Hold(run, "-0.5 0", () => plane.RollAngle < -0.4f, 10);
                Hold(run, "0.5 0", () => plane.RollAngle > 0.4f, 10);
                Steer(run, () => plane.TR.position + Vector3.ProjectOnPlane(plane.TR.forward, Vector3.up) * 1000f, () => Mathf.Abs(plane.RollAngle) < 0.05f, 10);
                Hold(run, "0 -0.5", () => plane.PitchAngle < -0.2f, 10);
                Hold(run, "0 0.5", () => plane.PitchAngle > 0.2f, 10);
                Steer(run, () => plane.TR.position + Vector3.ProjectOnPlane(plane.TR.forward, Vector3.up) * 1000f, () => Gate("0").gameObject.activeSelf, 10);
                Assert.InRange(Vector3.Distance(g.spline.GetPoint(0f), plane.TR.position), 0f, 30f);
                Steer(run, () => Ahead(600), () => g.waypoint_mgr.WaypointEnd, 200);
                Assert.Equal(5, WaypointUnit.current_waypoint);
                Assert.Contains("view + MissionClearVC(Clone)", run.Do("wait 1"));
                // Tutorial 1 is a licence mission: the first licence is granted and shown.
                Assert.Equal(1, PlayerPrefs.GetInt("LICENCE_LEVEL"));
                Assert.Contains("view + LicenceVC(Clone)", run.Do("touch ResultVC.OnNext", "wait 1"));
                Assert.True(run.View<LicenceVC>().licence_frame.activeSelf);
            }
            // Alpine flight 1: ten gates over 20 km of the Himalaya.
            using (var run = Fly(17))
            {
                Steer(run, () => Ahead(600), () => g.waypoint_mgr.WaypointEnd, 240);
                Assert.Equal(9, WaypointUnit.current_waypoint);
                Assert.Contains("view + MissionClearVC(Clone)", run.Do("wait 1"));
            }
        }
    }
}
