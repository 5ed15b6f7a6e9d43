/*
 * Starts missions from the mission list and checks in-flight behaviour from the logged text,
 * FlightManager.left_time, Time.timeScale, PlayerPrefs keys and the plane's position. Fly needs
 * the mission list already open: it pages right, opens the item's briefing, takes the first plane
 * and waits three seconds into the flight. Comparing positions taken before and after a wait shows
 * whether the flight is held or running, and a timer still at 600 shows it has not started
 * counting.
 */
using System.Linq;
using FlightSimulator;
using FlightSimulator.Aeroplane;
using UnityEngine;
using Xunit;

namespace FlightGame.Tests
{
    /// <summary>In-flight jobs: tutorials, pause and its menu, replay, the fail screen.</summary>
    public class InFlightTests
    {
        /// <summary>From the mission list: the mission at that button (after paging right), its briefing, the first plane, the flight.</summary>
        static string Fly(Run run, string item, int pagesRight = 0) =>
            run.Do(new[] { "wait 1" }.Concat(Enumerable.Repeat("touch OnTouchRight", pagesRight)).Concat(new[] { "wait 1", "touch OnTouchItem " + item, "wait 1", "touch OnTouchGo", "wait 1", "touch AirplaneSelectionVC.OnTouchGo", "wait 3" }).ToArray());

        /// <summary>
        /// This is read afresh on each use, and a Vector3 is a value, so a stored position stays
        /// fixed while the plane moves.
        /// </summary>
        static Vector3 Plane => g.plane_controller.transform.position;

        [Fact]
        public void TutorialsAdvanceByTiltOrTouchSkipAndHoldTheFlightUntilReleased()
        {
            using var run = new Run();
            run.Do("touch OnTouchMission");
            Fly(run, "page_0/item_0");
            Assert.Contains("textContent: Tilt the phone to the left", run.Do("wait 3", "views"));
            Assert.Contains("textContent: Now tilt the phone to the right", run.Do("tilt -0.5 0", "wait 3", "views"));
            Assert.Contains("textMessage: Skip the tutorial?", run.Do("touch OnSkip", "views"));
            // While the tutorial is up, the 600-second timer has not moved.
            Assert.Equal(600, FlightManager.left_time);
            var text = run.Do("press buttonOk", "wait 4", "views");
            Assert.Contains("view + TransitionVC", text);
            Assert.Contains("textContent: Fly through the gates one by one.", text);
            // After the skip and four seconds the timer runs, having lost between two and ten
            // seconds.
            Assert.InRange(FlightManager.left_time, 590, 598);
            Assert.True(RecordGameplay.SP.IsRecording());

            run.Do("touch OnQuit", "press buttonOk", "wait 1");
            Fly(run, "page_0/item_1");
            Assert.Contains("textContent: This is the navigation display.", run.Do("views"));
            var held = Plane;
            Assert.Contains("textContent: Fly through every gate in order.", run.Do("touch OnTouchBackground", "wait 2", "views"));
            // The touch changes the tutorial text but holds both the plane and the timer.
            Assert.Equal(held, Plane);
            Assert.Equal(600, FlightManager.left_time);
            Assert.DoesNotContain("textContent:", run.Do("touch OnTouchBackground", "wait 2", "views"));
            // Once the last tutorial text is closed, the plane covers more than 150 units in two
            // seconds.
            Assert.True(Vector3.Distance(held, Plane) > 150);
            Assert.InRange(FlightManager.left_time, 596, 599);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void PauseResumeCalibrateSaveModesRetryAndQuit()
        {
            using var run = new Run();
            run.Do("touch OnTouchMission");
            Fly(run, "page_1/item_0", 1);
            run.Do("touch OnPause", "wait 1");
            var paused = Plane;
            run.Do("wait 2");
            // Pausing sets the time scale to zero, so two more seconds leave the plane where it
            // was.
            Assert.True(g.flight_info.panelPause.activeSelf && Time.timeScale == 0f);
            Assert.Equal(paused, Plane);
            run.Do("touch OnResume", "tilt 0.4 0", "touch OnCalibrateAcceleration", "wait 2");
            Assert.False(g.flight_info.panelPause.activeSelf);
            Assert.True(Vector3.Distance(paused, Plane) > 150);
            // RollAngle is in radians; after calibrating under a tilt of 0.4, the roll stays
            // within 3 degrees of level.
            Assert.InRange(g.plane_controller.RollAngle * Mathf.Rad2Deg, -3, 3);

            run.Do("tilt 0 0", "touch FlightInfo.OnCameraChange", "touch OnShowScoreList", "wait 1", "touch OnChangeUI");
            // The default of -1 tells a key that was never written apart from one set to 0.
            Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { "FLIGHT_CAMERA_MODE", "GUI_CAMERA_MODE", "FLIGHT_UI_MODE", "SHOW_SCORE_LIST" }.Select(k => PlayerPrefs.GetInt(k, -1)));
            // Retry reloads the mission's scene with the time scale back to 1 and the camera, HUD
            // and score-list choices kept.
            Assert.Contains("scene Osaka", run.Do("touch OnPause", "touch OnRetry", "wait 2"));
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(CameraManager.mode.Front, Object.FindObjectOfType<CameraManager>().Mode);
            Assert.True(g.flight_info.objHUD.activeSelf && !g.flight_info.objGUI.activeSelf);
            Assert.True(g.flight_info.rectTrScoreList.anchoredPosition.x < 0);

            Assert.Contains("textMessage: Quit this mission?", run.Do("touch OnQuit", "views"));
            // The quit question freezes time, and cancelling restores it to 1.
            Assert.Equal(0f, Time.timeScale);
            run.Do("press buttonCancel");
            Assert.Equal(1f, Time.timeScale);
            var text = run.Do("touch OnQuit", "press buttonOk", "wait 1");
            Assert.Contains("scene Center", text);
            Assert.Contains("view + MissionVC", text);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ReplayPlaysTheFlightBackSeeksWithItsSliderAndQuits()
        {
            using var run = new Run();
            run.Do("touch OnTouchMission");
            Fly(run, "page_1/item_0", 1);
            // A tilt of 0.9 on the second axis held for fifteen seconds ends the flight with CRASH
            // in the log.
            Assert.Contains("CRASH", run.Do("tilt 0 0.9", "wait 15"));
            var slider = RecordGameplay.SP.replay_ui.slider;
            run.Do("touch OnReplay", "wait 1");
            Assert.True(RecordGameplay.SP.IsReplaying() && slider.gameObject.activeInHierarchy);
            // The slider runs over frame indices, so its top is the last recorded frame, one below
            // the count.
            Assert.Equal(RecordGameplay.SP.GetCurrentListCount() - 1, slider.maxValue);
            Assert.InRange(slider.value, 40, 60);
            Assert.True(Plane.y > 1300);
            run.Do("touch OnTouchPlay", "wait 1");
            Assert.True(RecordGameplay.SP.IsPaused());
            // Sliding to frame 700 seeks and resumes the replay, which advances up to three
            // frames, to below 800 height.
            run.Do("slide slider 700");
            Assert.True(RecordGameplay.SP.IsReplaying());
            Assert.InRange(slider.value, 700, 703);
            Assert.True(Plane.y < 800);

            run.Do("touch OnQuit");
            // The quit question pauses the replay, and cancelling resumes it.
            Assert.True(RecordGameplay.SP.IsPaused());
            run.Do("press buttonCancel");
            Assert.True(RecordGameplay.SP.IsReplaying());
            Assert.Contains("scene Center", run.Do("touch OnQuit", "press buttonOk", "wait 1"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void FailScreenShowsTheCauseWithReplayRetryAndQuit()
        {
            using var run = new Run();
            run.Do("touch OnTouchMission");
            Fly(run, "page_0/item_1");
            // With the tutorial skipped and no gate flown, seventy seconds end the mission as
            // WAYPOINT_SKIP.
            var text = run.Do("touch OnSkip", "press buttonOk", "wait 70", "views");
            Assert.Contains("WAYPOINT_SKIP", text);
            foreach (var line in new[] { "textFailCause: You missed a gate.", "textViewReplay: Replay", "textMissionRetry: Retry", "text_quit: Quit" })
                Assert.Contains(line, text);
            text = run.Do("touch ResultVC.OnRetry", "wait 2", "views");
            Assert.Contains("scene FlightSimulator", text);
            Assert.Contains("textMissionName: Tutorial 2: Navigation", text);
            Assert.Contains("textFailCause: The plane crashed.", run.Do("touch OnSkip", "press buttonOk", "tilt 0 0.9", "wait 20", "views"));
            text = run.Do("touch OnNext", "wait 1");
            Assert.Contains("scene Center", text);
            Assert.Contains("view + MissionVC", text);
            Assert.Empty(Host.Exceptions);
        }
    }
}
