// Stand-in for the game's servers: starts them on 127.0.0.1 (--port / CROSSWORD_SERVER_PORT,
// default 5080; --state / CROSSWORD_SERVER_STATE, default ./state; data: Data/ beside the binary).
using System;
using System.IO;

namespace CrosswordServer
{
    static class Program
    {
        static string Setting(string[] args, string option, string env, string fallback)
        {
            int i = Array.IndexOf(args, option);
            if (i >= 0 && i + 1 < args.Length)
            {
                return args[i + 1];
            }
            var value = Environment.GetEnvironmentVariable(env);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        static void Main(string[] args)
        {
            int port = int.Parse(Setting(args, "--port", "CROSSWORD_SERVER_PORT", "5080"));
            string state = Path.GetFullPath(Setting(args, "--state", "CROSSWORD_SERVER_STATE", "state"));
            using var server = ServerApp.Start(port, Path.Combine(AppContext.BaseDirectory, "Data"), state);
            Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + ", state in " + state);
            server.WaitForShutdown();
        }
    }
}
