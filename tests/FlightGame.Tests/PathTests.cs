using System;
using System.Globalization;
using FlightSimulator;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace FlightGame.Tests
{
    /// <summary>The flight paths: take-off and landing lines, gates, path penalties, runway arrow, map line, spline missions.</summary>
    public class PathTests
    {
        readonly ITestOutputHelper log;
        public PathTests(ITestOutputHelper log) { this.log = log; }

        /// <summary>From the main menu to the flight of that mission with the first plane.</summary>
        static Run Fly(int mission)
        {
            var run = new Run();
            run.Do("touch OnTouchMission", "wait 1");
            g.gl.SelectedMission = mission;
            run.Do("touch OnTouchGo", "wait 1", "touch OnTouchGo", "wait 1", "touch OnTouchGo", "wait 1");
            return run;
        }

        public static bool Debug = true;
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
                float bank = Mathf.Clamp(Mathf.Atan(2f * v.sqrMagnitude * Mathf.Sin(err) / (9.81f * Mathf.Max(to.magnitude, 300f))), -0.8f, 0.8f);
                float roll = Mathf.Clamp(3f * (bank - plane.RollAngle) - Vector3.Dot(plane.Rigid_Body.angularVelocity, -plane.TR.forward), -0.7f, 0.7f);
                float climb = Mathf.Clamp(Mathf.Atan2(to.y, new Vector2(to.x, to.z).magnitude), -0.2f, 0.2f);
                float pitch = Mathf.Clamp(-4f * (climb - Mathf.Asin(v.y / Mathf.Max(v.magnitude, 1f))), -0.7f, 0.7f);
                run.Do("tilt " + F(roll) + " " + F(pitch), "wait 0.08");
                if (Debug) Console.WriteLine(F(t) + " pos " + plane.TR.position + " to " + target() + " err " + F(err * Mathf.Rad2Deg) + " bank " + F(plane.RollAngle * Mathf.Rad2Deg) + " roll " + F(roll) + " pitch " + F(pitch) + " spd " + F(v.magnitude));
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

        [Fact]
        public void Explore()
        {
            using var run = Fly(5);
            var gate = g.waypoint_mgr.transform.Find("0");
            Console.WriteLine("gate " + gate.position + " " + gate.eulerAngles + " plane " + g.plane_controller.TR.position + " L " + g.tr_runway_landing.position);
            Steer(run, () => gate.position + gate.right * 20f, () => WaypointUnit.current_waypoint >= 0, 200);
            Console.WriteLine("after gate " + FlightManager.Score.Waypoint + " " + FlightManager.Score.Flight);
            Steer(run, () => g.plane_controller.TR.position + g.plane_controller.TR.forward * 1000f - Vector3.up * 0f, () => false, 10);
            Console.WriteLine("after level " + FlightManager.Score.Waypoint + " " + FlightManager.Score.Flight);
            Console.WriteLine(run.Do("views"));
            Console.WriteLine(string.Join("\n", Host.Log.GetRange(Math.Max(0, Host.Log.Count - 40), Math.Min(40, Host.Log.Count))));
        }

        [Fact]
        public void AlpineFlightFollowsItsSplineAndClearsWhenAllGatesArePassed()
        {
            using var run = Fly(17);
            var spline = g.spline;
            Steer(run, () => Ahead(600), () => g.waypoint_mgr.WaypointEnd, 240);
            log.WriteLine(WaypointUnit.current_waypoint + " " + g.plane_controller.TR.position + " " + FlightManager.Score.Total + "\n" + string.Join("\n", Host.Log.GetRange(Math.Max(0, Host.Log.Count - 40), Math.Min(40, Host.Log.Count))));
            Assert.True(g.waypoint_mgr.WaypointEnd);
        }
    }
}
