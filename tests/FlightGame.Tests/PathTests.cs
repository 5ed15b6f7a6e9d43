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
                float bank = Mathf.Clamp(err * 2f, -0.5f, 0.5f);
                float roll = Mathf.Clamp(3f * (bank - plane.RollAngle) - Vector3.Dot(plane.Rigid_Body.angularVelocity, -plane.TR.forward), -0.7f, 0.7f);
                float climb = Mathf.Clamp(Mathf.Atan2(to.y, new Vector2(to.x, to.z).magnitude), -0.2f, 0.2f);
                float pitch = Mathf.Clamp(-4f * (climb - Mathf.Asin(v.y / Mathf.Max(v.magnitude, 1f))), -0.7f, 0.7f);
                run.Do("tilt " + F(roll) + " " + F(pitch), "wait 0.08");
            }
        }

        [Fact]
        public void AlpineFlightFollowsItsSplineAndClearsWhenAllGatesArePassed()
        {
            using var run = Fly(17);
            var spline = g.spline;
            Steer(run, () => spline.GetPoint(Mathf.Min(1f, spline.ClosestTimeOnBezier(g.plane_controller.TR.position) + 0.05f)), () => g.waypoint_mgr.WaypointEnd, 240);
            log.WriteLine(WaypointUnit.current_waypoint + " " + g.plane_controller.TR.position + " " + FlightManager.Score.Total);
            Assert.True(g.waypoint_mgr.WaypointEnd);
        }
    }
}
