/*
 * Reads an optional CROSSWORD_SERVER variable into GameConfig.remoteConfigServer with trailing
 * slashes trimmed. It then runs HostApp over the console streams and returns its exit code.
 */
using System;

namespace CrosswordHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = Environment.GetEnvironmentVariable("CROSSWORD_SERVER");
            if (!string.IsNullOrEmpty(server))
            {
                GameConfig.remoteConfigServer = server.TrimEnd('/');
            }
            return HostApp.Run(Console.In, Console.Out);
        }
    }
}
