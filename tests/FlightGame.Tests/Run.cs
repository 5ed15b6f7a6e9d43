/*
 * Boots the game in-process into a fresh temporary data folder for each test and drives it with
 * typed command lines, returning what they print plus any new host log entries. One server is
 * started on a free port the first time and kept in a static field for every later run. Test
 * parallelization is off for the assembly, so these shared statics are never touched by two tests
 * at once.
 */
using System;
using System.IO;
using FlightPlayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlightGame.Tests
{
    /// <summary>One boot of the game in-process, driven by the player's typed commands; the server stand-in on this machine.</summary>
    public sealed class Run : IDisposable
    {
        static FlightServer.Server server;
        public static FlightServer.Server Server => server;
        readonly StringWriter output = new StringWriter();
        readonly Commands commands;
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "flightgame-test-" + Guid.NewGuid().ToString("N"));

        public Run(bool toCenter = true)
        {
            // The server is created only while the static field is null, and its URL is published
            // before the first Game.Boot.
            if (server == null)
            {
                server = new FlightServer.Server();
                server.Start(FlightServer.Server.FreePort());
                Environment.SetEnvironmentVariable("FLIGHTGAME_SERVER", server.Url + "game/");
            }
            // Purchase state is static, so each run clears it before booting.
            server.ReceiptsPaid = false;
            AndroidDevice.Paid = false;
            AndroidDevice.Bought.Clear();
            Directory.CreateDirectory(DataPath);
            Game.Boot(DataPath);
            commands = new Commands(output);
            if (toCenter) Do("wait 8");
        }

        /// <summary>Runs typed lines; returns what they printed.</summary>
        public string Do(params string[] lines)
        {
            // Marks where printed output and the host log end, so only what these lines add is
            // returned; a log growing from 12 to 15 entries returns entries 12 to 14 after the
            // printed text.
            int start = output.GetStringBuilder().Length;
            int logStart = Host.Log.Count;
            foreach (var line in lines) commands.Run(line);
            var log = string.Join("\n", Host.Log.GetRange(logStart, Host.Log.Count - logStart));
            return output.ToString().Substring(start) + "\n" + log;
        }

        public T View<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

        public void Dispose()
        {
            // Host state is reset before the folder is deleted; an IOException from the delete is
            // swallowed and the folder stays.
            Host.Reset(DataPath);
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
