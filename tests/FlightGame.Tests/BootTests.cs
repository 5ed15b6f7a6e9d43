/*
 * Boots the game under a German culture and runs eight seconds of frames. It then checks the
 * loaded plane, mission and airport tables, the scenes and menu label in the log, the main music
 * and the caught exceptions.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace FlightGame.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootGoesFromLogoThroughTitleToTheMainMenuWithItsLabels()
        {
            // a device whose region writes decimals with a comma still reads the dot-decimal tables
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            using var run = new Run(toCenter: false);
            var text = run.Do("wait 8", "views");
            // The culture is put back before the asserts, because the tables were already read
            // during the boot.
            CultureInfo.CurrentCulture = culture;
            // de-DE reads the dot as a group separator, so only a culture-independent parse gives
            // 1345.356.
            Assert.Equal(1345.356f, g.gl.PlaneInfo[9].lift);
            Assert.Contains("scene Title", text);
            Assert.Contains("scene Center", text);
            Assert.Contains("text_mission: Missions", text);
            Assert.Equal(("A380-800", Global.plane_info.PayType.InApp), (g.gl.PlaneInfo[9].name, g.gl.PlaneInfo[9].pay));
            Assert.Equal((Global.mission_info.MissionType.OnlyFlight, "GrandCanyon"), (g.gl.MissionInfo[45].type, g.gl.MissionInfo[45].scene_name0));
            Assert.Equal(("Vancouver", "YVR"), (g.gl.AirportInfo[16].scene_name, g.gl.AirportInfo[16].code));
            Assert.True(g.gl.SpeakerMusic.isPlaying);
            Assert.Equal("main", g.gl.SpeakerMusic.clip.name);
            Assert.Empty(Host.Exceptions);
        }
    }
}
