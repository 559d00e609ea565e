// Stand-in for the game's servers: the standalone start, `dotnet run --project stubs/DiceServer
// [loginPort]`. It runs until a line "quit" is read or the process is stopped (Ctrl+C); with no
// standard input it just keeps running.
using System;
using System.Threading;

namespace DiceServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 3320;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: DiceServer [loginPort]");
                return 2;
            }
            Servers servers = Servers.Start(port);
            Console.WriteLine("DiceServer: login 127.0.0.1:" + servers.LoginPort + ", world " + servers.WorldPort + ", battle " + servers.BattlePort + ", QQ open web API " + servers.QQApiPort);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
            }
            if (line == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            servers.Stop();
            return 0;
        }
    }
}
