/*
 * Flies the game's missions headlessly and checks what they do. Each test opens a mission through
 * the menu with a `Run`, whose `Do` takes text commands (touch, slide, tilt, wait, views). `Fly`
 * turns the plane's live state into tilt and throttle commands, and `Glide` and `Land` build
 * approaches on top of it. The results are read from static state: `g`, `Host.Log`,
 * `Host.Exceptions`, `FlightManager.Score` and `WaypointUnit.current_waypoint`. Passing tests also
 * reboot the game from the same data path and check that the score was saved.
 */
using System;
using System.Globalization;
using System.IO;
using FlightPlayer;
using FlightSimulator;
using UnityEngine;
using Xunit;

namespace FlightGame.Tests
{
    /// <summary>The flight jobs, flown with typed tilt and controls: take-off, landing, the instruments, the failures.</summary>
    public class FlightTests
    {
        /// <summary>From the main menu: the mission's item in the list, its briefing, the first plane, the flight.</summary>
        static Run Mission(int item)
        {
            // The second OnTouchGo starts the flight; the caller owns the returned run and
            // disposes it.
            var run = new Run();
            run.Do("touch OnTouchMission", "wait 1", "touch OnTouchItem " + item, "wait 1", "touch OnTouchGo", "wait 1", "touch OnTouchGo", "wait 1");
            return run;
        }

        /// <summary>
        /// Invariant culture keeps the decimal point a dot in command text on any locale, e.g.
        /// 0.12345f becomes "0.123".
        /// </summary>
        static string F(float v) => v.ToString("0.###", CultureInfo.InvariantCulture);
        static string Views(Run run) => run.Do("views");

        /// <summary>The pilot: every 0.1 s tilts to bank into the target's bearing and climb or sink at the angle to it,
        /// and moves the throttle for the speed (when given).</summary>
        static void Fly(Run run, Func<Vector3> target, Func<bool> done, float seconds, float speed = 0f)
        {
            // The loop budget counts 0.1 per step, but each step only waits 0.06 s, so `seconds`
            // is a step count times 0.1, not game time.
            var p = g.plane_controller;
            for (float t = 0; t < seconds && !done() && !g.flight_mgr.MissionEnd; t += 0.1f)
            {
                var to = target() - p.TR.position;
                var v = p.Rigid_Body.velocity;
                // DeltaAngle gives the signed heading error (-180..180 degrees) between the
                // velocity's track and the bearing to the target, then converts it to radians.
                float err = Mathf.DeltaAngle(Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg) * Mathf.Deg2Rad;
                // The target bank is twice the error, capped at ±0.5 rad, and the roll rate about
                // -forward damps it. Example: an error of 0.1 rad, level and not rotating, gives 3
                // * 0.2 = 0.6.
                float roll = Mathf.Clamp(3f * (Mathf.Clamp(2f * err, -0.5f, 0.5f) - p.RollAngle) - Vector3.Dot(p.Rigid_Body.angularVelocity, -p.TR.forward), -0.7f, 0.7f);
                float climb = Mathf.Clamp(Mathf.Atan2(to.y, new Vector2(to.x, to.z).magnitude), -0.2f, 0.2f);
                // Negative pitch is nose up. The flight-path angle uses a speed of at least 1 so
                // the Asin never divides by zero. Example: climb 0.1 with a level path gives -0.4.
                float pitch = Mathf.Clamp(-4f * (climb - Mathf.Asin(v.y / Mathf.Max(v.magnitude, 1f))), -0.7f, 0.7f);
                run.Do("tilt " + F(roll) + " " + F(pitch));
                // Throttle moves 0.05 per m/s of speed error. Example: aiming for 75 at 70 m/s
                // with throttle 0.5 sets it to 0.75.
                if (speed > 0f) run.Do("slide sliderThrottle " + F(Mathf.Clamp01(p.Throttle + 0.05f * (speed - p.ForwardSpeed))));
                run.Do("wait 0.06");
            }
        }

        /// <summary>Down the landing line: to the gate, then along the line 300 m ahead, past its end over the runway.</summary>
        static Vector3 Glide()
        {
            var line = g.spline;
            // Until the first gate is passed, the aim is 5% into the line, toward its start.
            if (WaypointUnit.current_waypoint < 0) return line.GetPoint(0.05f);
            float t = line.ClosestTimeOnBezier(g.plane_controller.TR.position) + 0.05f;
            var end = line.GetPoint(1f);
            // Past the line's end, the aim runs on along the horizontal direction of its last
            // tenth, scaled by the overshoot. Example: t = 1.03 gives end + horizontal(end -
            // GetPoint(0.9)) * 0.3.
            return t <= 1f ? line.GetPoint(t) : end + Vector3.ProjectOnPlane(end - line.GetPoint(0.9f), Vector3.up) * (t - 1f) * 10f;
        }

        /// <summary>Mission 5 from its approach pose: the gate at the line's start, gear and flaps, down the line at the speed,
        /// a flattened last few metres onto the runway, then throttle off and full brake.</summary>
        static void Land(Run run, float speed)
        {
            var p = g.plane_controller;
            // Reaching the gate at 75 m/s comes before gear and flaps, so they are only lowered
            // once the approach has begun.
            Fly(run, Glide, () => WaypointUnit.current_waypoint == 0, 120, 75);
            run.Do("touch OnLandingGear", "slide sliderFlaps 1");
            Fly(run, Glide, () => p.AbsoluteAltitude < 10f, 150, speed);
            // An aim point 300 m ahead and only 3 m below gives a climb angle of about -0.01 rad,
            // which flattens the sink for touchdown.
            Fly(run, () => p.TR.position + Vector3.ProjectOnPlane(p.TR.forward, Vector3.up) * 300f - Vector3.up * 3f, () => p.isOnRunway, 20, speed);
            run.Do("tilt 0 0", "slide sliderThrottle 0", "slide sliderBrake 1", "wait 30");
        }

        [Fact]
        public void TakeOffRollsLiftsOffClimbsThroughTheGatesAndSavesTheScore()
        {
            using var run = Mission(3);
            var p = g.plane_controller;
            // the control panel tutorial's five pages, then the flight starts
            run.Do("touch OnTouchBackground", "touch OnTouchBackground", "touch OnTouchBackground", "touch OnTouchBackground", "touch OnTouchBackground");
            run.Do("slide sliderBrake 0", "slide sliderThrottle 1", "slide sliderFlaps 0.5", "wait 10");
            Assert.InRange(p.ForwardSpeed, 15f, 40f);
            Assert.True(p.isOnRunway);
            while (p.ForwardSpeed < 60f) run.Do("wait 0.5");
            // Tilt 0 -0.5 raises the nose for 2 s to lift off.
            run.Do("tilt 0 -0.5", "wait 2", "tilt 0 0", "wait 4");
            Assert.False(p.isOnRunway);
            Assert.InRange(p.VerticalSpeed, 1f, 20f);
            // OnLandingGear toggles the gear, so the gear that was down on the runway goes up.
            run.Do("touch OnLandingGear", "slide sliderFlaps 0", "wait 2");
            Assert.False(p.IsLandingGearDown());
            var line = g.spline;
            // The aim is 7% of the line ahead of the nearest point, capped at its end. With a
            // condition that never ends it, the loop runs until the mission ends or 200 runs out.
            Fly(run, () => line.GetPoint(Mathf.Min(1f, line.ClosestTimeOnBezier(p.TR.position) + 0.07f)), () => false, 200);
            run.Do("wait 2");

            // current_waypoint is the index of the last gate passed, so +1 counts the three gates.
            Assert.Equal(3, WaypointUnit.current_waypoint + 1);
            Assert.Contains("SUCCESS", Host.Log);
            Assert.NotNull(run.View<MissionClearVC>());
            int score = Global.DecodeScore(FlightManager.Score.Total);
            Assert.InRange(score, 9000, 10000);
            Assert.True(File.Exists(Path.Combine(run.DataPath, "mission_score1.dat")));
            // Booting again from the same data path reads the saved file, so the score must match
            // what was just earned.
            Game.Boot(run.DataPath);
            run.Do("wait 8");
            Assert.Equal(score, g.gl.GetMissionScore(3));
            Assert.True(g.gl.UserMission[3].completed && g.gl.UserMission[4].unlock);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void LandingTouchesDownChecksTheLandingAndStopsOnTheRunwayOrFailsWhenTooFast()
        {
            using (var run = Mission(5))
            {
                // At 57 m/s the landing passes. At 72 m/s, below, the same approach is too fast.
                Land(run, 57);
                Assert.Contains("SUCCESS", Host.Log);
                Assert.True(g.flight_mgr.LandingChecked);
                Assert.NotNull(run.View<MissionClearVC>());
                Assert.InRange(FlightManager.Score.Landing, 1, 20000);     // the sink rate at touchdown costs a little
                int score = Global.DecodeScore(FlightManager.Score.Total);
                Assert.InRange(score, 7000, 10000);
                Game.Boot(run.DataPath);
                run.Do("wait 8");
                Assert.Equal(score, g.gl.GetMissionScore(5));
                Assert.True(g.gl.UserMission[6].unlock);
                Assert.Empty(Host.Exceptions);
            }
            using (var run = Mission(5))
            {
                Land(run, 72);
                Assert.Contains("LANDING_SPEED_FAST", Host.Log);
                Assert.Contains("textFailCause: Landing speed too high.", Views(run));
                Assert.Empty(Host.Exceptions);
            }
        }

        [Fact]
        public void InstrumentsFollowThePlaneAndTheControlsMoveIt()
        {
            using var run = Mission(5);
            var p = g.plane_controller;
            var display = g.flight_info.flightDisplays[0];
            run.Do("tilt 0.3 0", "wait 2");
            // Speed is shown in knots (1.943844 per m/s) and altitude in feet (3.28084 per m),
            // with a rounding tolerance.
            Assert.InRange(int.Parse(display.textCurrentSpeed.text), (int)(p.ForwardSpeed * 1.943844f) - 2, (int)(p.ForwardSpeed * 1.943844f) + 2);
            Assert.InRange(int.Parse(display.textCurrentAltitude.text), (int)(p.Altitude * 3.28084f) - 10, (int)(p.Altitude * 3.28084f) + 10);
            Assert.InRange(p.RollAngle, 0.1f, 1f);
            Assert.Equal(p.RollAngle * Mathf.Rad2Deg, display.rectTrAttitude.eulerAngles.z, 1);
            Assert.Equal(Math.Sign(p.VerticalSpeed), Math.Sign(display.rectTrVerticalSpeed.anchoredPosition.y + 1));

            // throttle, flaps and gear
            run.Do("tilt 0 0", "slide sliderThrottle 0.8", "slide sliderFlaps 1", "touch OnLandingGear", "wait 2");
            Assert.Equal(0.8f, p.Throttle);
            Assert.Equal(1f, p.FlapInput);
            Assert.True(p.IsLandingGearDown());

            // idle and nose up: the stall warning
            run.Do("slide sliderThrottle 0", "tilt 0 -0.4");
            // The loop waits at most 60 half-second steps (30 s) for the stall caution to appear.
            for (int i = 0; i < 60 && !g.flight_info.StallCaution.activeSelf; i++) run.Do("wait 0.5");
            Assert.True(p.ForwardSpeed < g.gl.PlaneInfo[0].controlFailSpeed);
            Assert.Contains("textStallCaution: STALL", Views(run));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void FailuresEndTheFlightWithTheirCause()
        {
            // into the ground short of the runway
            using (var run = Mission(5))
            {
                var p = g.plane_controller;
                // The aim point is 1000 m ahead and 1000 m down, which always asks for the full
                // -0.2 rad dive.
                Fly(run, () => p.TR.position + p.TR.forward * 1000f - Vector3.up * 1000f, () => false, 60);
                Assert.Contains("CRASH", Host.Log);
                Assert.Contains("textFailCause: The plane crashed.", Views(run));
                Assert.True(p.TR.position.z > 3400f);
            }
            // up through the ceiling (3657.6 m) and more than 10 s above it
            using (var run = Mission(5))
            {
                var p = g.plane_controller;
                run.Do("slide sliderThrottle 1");
                // The aim point is always 200 m above per 1000 m ahead: a climb of atan(0.2) ≈
                // 0.197 rad, just inside the 0.2 clamp, at full throttle.
                Fly(run, () => p.TR.position + Vector3.ProjectOnPlane(p.TR.forward, Vector3.up) * 1000f + Vector3.up * 200f, () => false, 400);
                Assert.Contains("OUT_OF_RANGE", Host.Log);
                Assert.Contains("textFailCause: You left the flight area.", Views(run));
            }
            // parked on the runway until the time limit (300 s)
            using (var run = Mission(3))
            {
                // The brake is never released here, so after the tutorial pages the plane sits for
                // 305 s, past the limit.
                run.Do("touch OnTouchBackground", "touch OnTouchBackground", "touch OnTouchBackground", "touch OnTouchBackground", "touch OnTouchBackground", "wait 305");
                Assert.Contains("TIME_OUT", Host.Log);
                Assert.Contains("textFailCause: Time is up.", Views(run));
                Assert.Empty(Host.Exceptions);
            }
        }
    }
}
