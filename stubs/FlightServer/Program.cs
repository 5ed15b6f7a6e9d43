// Stand-in for the game's server and the more-games server: `dotnet run --project stubs/FlightServer -- [port] [dataDir]`.
using System;
using System.Threading;

namespace FlightServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string p = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("FLIGHTSERVER_PORT");
            int port = string.IsNullOrEmpty(p) ? 8284 : int.Parse(p);
            var server = new Server(args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("FLIGHTSERVER_DATA")) { Log = Console.WriteLine };
            server.Start(port);
            Console.WriteLine("FlightServer listening on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
