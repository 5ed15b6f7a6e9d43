using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace FlightGame.Tests
{
    public class InFlightScratch
    {
        [Fact]
        public void Scratch()
        {
            using var run = new Run();
            var log = new StringWriter();
            var script = File.ReadAllLines("/tmp/ifa/script.txt");
            foreach (var line in script)
            {
                if (line.StartsWith("#p"))
                {
                    var pc = g.plane_controller;
                    var mg = UnityEngine.Object.FindObjectOfType<MissionGuide>();
                    log.WriteLine($"t={Time.time:0.0} roll={pc?.RollAngle * Mathf.Rad2Deg:0} pitch={pc?.PitchAngle * Mathf.Rad2Deg:0} alt={pc?.Altitude:0} spd={pc?.ForwardSpeed:0} pos={pc?.transform.position} ts={Time.timeScale} guide={mg?.textContent.text} act={mg?.gameObject.activeInHierarchy} fm={g.flight_mgr?.enabled} lt={FlightSimulator.FlightManager.left_time}");
                    continue;
                }
                log.Write(run.Do(line));
            }
            log.WriteLine("EXC: " + string.Join("\n", Host.Exceptions));
            File.WriteAllText("/tmp/ifa/out.txt", log.ToString());
        }
    }
}
