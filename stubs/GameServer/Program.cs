// Game server stand-in (not the real server): starts StandInServer on 127.0.0.1 and waits.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string dataPath = Path.Combine(AppContext.BaseDirectory, "server_data.json");
            StandInServer server = new StandInServer(port, dataPath);
            server.Start();
            Console.WriteLine("game server stand-in listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
