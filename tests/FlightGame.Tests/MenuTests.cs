/*
 * Checks the menus through Run scripts, using the views dump and scene lines in the log, the
 * PlayerPrefs keys each screen stores and the tables the boot loads. A first run opens the
 * nickname frame, so most tests touch OnTouchRegisterNickname before going on. Game.Boot on the
 * same data folder, followed by eight seconds of frames, restarts the game and reads back what was
 * saved.
 */
using System.Linq;
using FlightPlayer;
using UnityEngine;
using Xunit;

namespace FlightGame.Tests
{
    /// <summary>The menu jobs: boot data, first-run nickname frame, main menu screens, quit dialog, mission and free flight set-up, options.</summary>
    public class MenuTests
    {
        /// <summary>
        /// GameObject.Find returns only active objects, so true means the object exists and is
        /// shown in the hierarchy.
        /// </summary>
        static bool Shown(string path) => GameObject.Find(path) != null;

        [Fact]
        public void BootLoadsSavedScoresAndUnlocksTheMissionsAfterACompletedOne()
        {
            using var run = new Run();
            // Scores are kept encoded, and the max score is keyed by the mission index as well;
            // SaveScore must write it before the second boot reads it.
            g.gl.UserMission[20].score[1] = Global.EncodeMaxScore(Global.EncodeScore(9600), 20);
            TextFileMgr.SaveScore();
            Game.Boot(run.DataPath);
            run.Do("wait 8");
            Assert.Equal(9600, g.gl.GetMissionScore(20));
            Assert.True(g.gl.UserMission[20].completed);
            var unlocked = Enumerable.Range(0, Global.MaxMissionNum).Where(i => g.gl.UserMission[i].unlock);
            // Missions 0 to 14 are open from the start, and the saved score on mission 20 opens it
            // and the two after it.
            Assert.Equal(Enumerable.Range(0, 15).Concat(new[] { 20, 21, 22 }), unlocked);
            Assert.Equal(new[] { true, true, true, false }, g.gl.PlaneModelUnlock.Take(4));
            Assert.Equal("Tutorial 1: Tilt to Fly", g.gl.MissionInfo[0].name);
        }

        [Fact]
        public void FirstRunOpensTheNicknameFrameOnlyOnce()
        {
            using var run = new Run();
            var licence = run.View<LicenceVC>();
            Assert.True(licence.nickname_frame.activeSelf);
            Assert.False(licence.licence_frame.activeSelf);
            // Registering with nothing typed closes the view and leaves NICKNAME empty.
            Assert.Contains("view - LicenceVC(Clone)", run.Do("touch OnTouchRegisterNickname"));
            Assert.Equal("", PlayerPrefs.GetString("NICKNAME"));
            Game.Boot(run.DataPath);
            // The second boot skips the view, so the first run was recorded.
            Assert.DoesNotContain("LicenceVC", run.Do("wait 8"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void MainMenuOpensEachScreenAndComesBack()
        {
            using var run = new Run();
            // Each row gives the opening handler, the view it logs and the handler that goes back;
            // the store view is logged without (Clone).
            foreach (var (open, view, back) in new[] { ("OnTouchMission", "MissionVC(Clone)", "OnTouchBack"), ("OnTouchFreeFlight", "AirportSelectionVC(Clone)", "OnTouchBack"),
                ("OnTouchRanking", "RankingVC(Clone)", "OnTouchBack"), ("OnTouchOption", "OptionVC(Clone)", "OnBack"), ("OnTouchStore", "StoreVC", "OnTouchBack") })
            {
                Assert.Contains("view + " + view, run.Do("touch " + open, "wait 1"));
                Assert.Contains("view + CenterVC(Clone)", run.Do("touch " + back, "wait 1"));
            }
            var menu = run.View<CenterVC>();
            Assert.Contains("textBundleVersion: V 1.1.2 free", run.Do("touch OnTouchCredit", "wait 1", "views"));
            // The credits hide every main menu button, and two touches on the screen close them
            // and bring the buttons back.
            Assert.All(menu.objButtons, b => Assert.False(b.activeSelf));
            Assert.DoesNotContain("textBundleVersion", run.Do("touch OnTouch", "wait 1", "touch OnTouch", "wait 1", "views"));
            Assert.All(menu.objButtons, b => Assert.True(b.activeSelf));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void EscapeOpensAndClosesTheQuitDialogWhoseOkQuits()
        {
            using var run = new Run();
            Assert.Contains("textMessage: Quit the game?", run.Do("key Escape", "views"));
            // Escape toggles the dialog: the second press closes it and the third opens it again.
            Assert.Contains("view - QuitVC(Clone)", run.Do("key Escape"));
            Assert.Contains("view + QuitVC(Clone)", run.Do("key Escape"));
            run.Do("touch OnTouchQuit");
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void MissionListPagesShowsLocksScoresAndStarsThenBriefingAndPlaneLeadToTheFlight()
        {
            using var run = new Run();
            g.gl.UserMission[1].score[0] = Global.EncodeMaxScore(Global.EncodeScore(9800), 1);
            var list = run.Do("touch OnTouchRegisterNickname", "touch OnTouchMission", "wait 1", "views");
            // The score set before the list opens is shown with a group separator and marks the
            // mission cleared.
            Assert.Contains("TextScore: 9,800", list);
            Assert.Contains("TextCleared: Cleared", list);
            Assert.True(Shown("page_0/item_1/ImageScoreStar/ImageStar1/ImageFill"));
            Assert.True(Shown("page_3/item_2/ImageLock"));
            // Three pages right reach the locked item, whose touch is refused and logged rather
            // than opening anything.
            Assert.Contains("button page_3/item_2 is disabled", run.Do("touch OnTouchRight", "touch OnTouchRight", "touch OnTouchRight", "wait 1", "touch OnTouchItem page_3/item_2"));
            Assert.True(Shown("page_button4/ImageFill"));
            // A name that matches no button is reported in the log instead of failing the step.
            Assert.Contains("no button 6 for OnTouchItem", run.Do("touch OnTouchItem 6"));
            var report = run.Do("touch OnTouchLeft", "wait 1", "touch OnTouchItem page_2/item_2", "wait 1", "views");
            // page_2/item_2 shows as NO. 15 and is stored as Selected_Mission 14, one below the
            // shown number.
            Assert.Contains("text_mission_number: NO. 15", report);
            Assert.Contains("text_mission_name: Take-off and Landing", report);
            Assert.Contains("view + AirplaneSelectionVC(Clone)", run.Do("touch OnTouchGo", "wait 1"));
            // Back from the plane choice returns to the briefing, and back from the briefing
            // returns to the list.
            Assert.Contains("view + ReportVC(Clone)", run.Do("touch AirplaneSelectionVC.OnTouchBack", "wait 1"));
            Assert.Contains("view + MissionVC(Clone)", run.Do("touch ReportVC.OnTouchBack", "wait 1"));
            Assert.Contains("text_mission_number: NO. 15", run.Do("touch OnTouchItem page_2/item_2", "wait 1", "views"));
            Assert.Contains("text_name: E190", run.Do("touch OnTouchGo", "wait 1", "touch OnTouchItem scroll_content_2", "views"));
            var flight = run.Do("touch OnTouchGo", "wait 1");
            Assert.Equal(14, PlayerPrefs.GetInt("Selected_Mission"));
            Assert.Equal(2, PlayerPrefs.GetInt("PLANE_MODEL"));
            // The mission's scene loads first, and the flight scene is added to it on the next log
            // line.
            Assert.Contains("scene " + g.gl.MissionInfo[14].scene_name0 + "\nscene FlightSimulator (added)", flight);
        }

        [Fact]
        public void FreeFlightPicksTwoDifferentAirportsWeatherAndPlaneThenFlies()
        {
            using var run = new Run();
            var airports = run.Do("touch OnTouchRegisterNickname", "touch OnTouchFreeFlight", "wait 1",
                "touch AirportSelectionScroll_0.OnTouchItem ScrollLayer_0/page_0/item_4", "touch AirportSelectionScroll_1.OnTouchItem ScrollLayer_1/page_0/item_4",
                "touch AirportSelectionScroll_1.OnTouchItem ScrollLayer_1/page_1/item_3", "touch AirportSelectionScroll_1.OnTouchRight", "wait 1", "touch AirportSelectionScroll_1.OnTouchItem ScrollLayer_1/page_1/item_3", "views");
            // The second list refuses the airport taken in the first, and its page_1 items are not
            // found until that list pages right.
            Assert.Contains("button ScrollLayer_1/page_0/item_4 is disabled", airports);
            Assert.Contains("no button ScrollLayer_1/page_1/item_3 for OnTouchItem", airports);
            Assert.Contains("text_code_value0: ICN", airports);
            Assert.Contains("text_code_value1: FNC", airports);
            var weather = run.Do("touch OnTouchGo", "wait 1", "slide slide_cloud 3", "slide slider_wind 12", "slide slider_gust 7", "move joystick_wind -92 100", "views");
            Assert.Contains("text_direction_value: N", weather);
            Assert.Contains("text_wind_value: 12", weather);
            Assert.Contains("text_gust_value: 7", weather);
            var flight = run.Do("touch OnTouchGo", "wait 1", "touch OnTouchItem scroll_content_1", "touch OnTouchGo", "wait 1");
            // page_1/item_3 of the second list is stored as airport 9.
            Assert.Equal((4, 9), (PlayerPrefs.GetInt("SELECTED_AIRPORT_0"), PlayerPrefs.GetInt("SELECTED_AIRPORT_1")));
            Assert.Equal((3, 12, 7), (PlayerPrefs.GetInt("WEATHER_CLOUD"), PlayerPrefs.GetInt("WEATHER_WIND_VELOCITY"), PlayerPrefs.GetInt("WEATHER_GUST")));
            // The joystick move shows N and stores a direction of 90 degrees, compared to two
            // decimals.
            Assert.Equal(90f, PlayerPrefs.GetFloat("WEATHER_WIND_DIRECTION"), 2);
            Assert.Equal(1, PlayerPrefs.GetInt("PLANE_MODEL"));
            Assert.Contains("scene " + g.gl.AirportInfo[4].scene_name + "\nscene FlightSimulator (added)", flight);
        }

        [Fact]
        public void OptionsChangeVolumesQualityAndLanguageSavedOnBack()
        {
            using var run = new Run();
            var options = run.Do("touch OnTouchRegisterNickname", "touch OnTouchOption", "wait 1",
                "slide sliderMusic 0.4", "slide sliderSound 0", "touch OnTouchGraphicQuality -1", "touch OnTouchLanguage 1", "views");
            Assert.Contains("textGraphicQualityValue: Low", options);
            Assert.Contains("textLanguageValue: 한국어", options);
            // The volumes reach the speakers at once, before OnBack.
            Assert.Equal(0.4f, g.gl.SpeakerMusic.volume, 3);
            Assert.Equal(0f, g.gl.SpeakerSound.volume);
            Assert.Contains("text_mission: 미션", run.Do("touch OnBack", "wait 1", "views"));
            // After OnBack the choices are in PlayerPrefs, quality level 0 is set and the mission
            // table is reloaded in the chosen language.
            Assert.Equal((0.4f, 0f, 1), (PlayerPrefs.GetFloat("MUSIC_VOLUME"), PlayerPrefs.GetFloat("SOUND_VOLUME"), PlayerPrefs.GetInt("LANGUAGE")));
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal("튜토리얼 1: 기울여서 비행", g.gl.MissionInfo[0].name);
            Assert.Empty(Host.Exceptions);
        }
    }
}
