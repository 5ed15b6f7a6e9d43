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
            using var run = new Run(toCenter: false);
            var text = run.Do("wait 8", "views");
            Assert.Contains("scene Title", text);
            Assert.Contains("scene Center", text);
            Assert.Contains("text_mission: Missions", text);
            Assert.True(g.gl.SpeakerMusic.isPlaying);
            Assert.Equal("main", g.gl.SpeakerMusic.clip.name);
            Assert.Empty(Host.Exceptions);
        }
    }
}
