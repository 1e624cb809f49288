using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// Starts the game at Intro (or at the scene named on the command line) and reads commands from standard input, one a line.
    /// Saved data goes to the folder that --data or GAME_DATA names (./save by default).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "Intro";
            string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? "save";
            int seed = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i]);
                else scene = args[i];
            }
            Player player = new Player(data, Console.WriteLine, seed);
            player.Start(scene);
            string line;
            while (!player.Quit && (line = Console.In.ReadLine()) != null) player.Run(line);
            return 0;
        }
    }
}
