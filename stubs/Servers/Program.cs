// Stand-in for the servers the game talks to: starts each one on 127.0.0.1 and runs until stopped.
// Ports are arguments: --game 9050 --web 8080 --stats 8091 --billing 9096 (these are the defaults).
using System;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var game = new GameServer();
            var web = new WebServer();
            var statistics = new StatisticsServer();
            var billing = new BillingServer();
            game.Start(PortArgument(args, "--game", 9050));
            web.Start(PortArgument(args, "--web", WebServer.DefaultPort));
            statistics.Start(PortArgument(args, "--stats", StatisticsServer.DefaultPort));
            billing.Start(PortArgument(args, "--billing", BillingServer.DefaultPort));
            Console.WriteLine("Stand-in servers are running; stop them with Ctrl+C.");

            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();
            stopped.Wait();
            billing.Stop();
            statistics.Stop();
            web.Stop();
            game.Stop();
        }

        private static int PortArgument(string[] args, string name, int defaultPort)
        {
            var index = Array.IndexOf(args, name);
            return index >= 0 && index + 1 < args.Length ? int.Parse(args[index + 1]) : defaultPort;
        }
    }
}
