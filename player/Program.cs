// The start (the host's part, not Unity): boots the first scene on the engine stand-in and feeds it typed input, one command a line.
using System;
using UnityEngine;

namespace FlightPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            FlightServer.Server server = null;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FLIGHTGAME_SERVER")))
            {
                server = new FlightServer.Server(args.Length > 0 ? args[0] : Host.DataPath);
                server.Start(FlightServer.Server.FreePort());
                Environment.SetEnvironmentVariable("FLIGHTGAME_SERVER", server.Url + "game/");
            }
            Host.Echo = true;
            Game.Boot(args.Length > 0 ? args[0] : null);
            var commands = new Commands(Console.Out);
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!commands.Run(line)) break;
            }
            server?.Stop();
            return 0;
        }
    }
}
