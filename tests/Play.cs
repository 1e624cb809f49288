using System;
using System.Collections.Generic;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A run of the game through the host, as a player types it, with its output kept.</summary>
    public sealed class Play
    {
        public readonly List<string> Output = new List<string>();
        public readonly string Data;
        public readonly Player Player;

        public Play(string scene, string data = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Player = new Player(Data, Output.Add, 1);
            Player.Start(scene);
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Do(params string[] commands)
        {
            int from = Output.Count;
            foreach (string c in commands) Player.Run(c);
            return string.Join("\n", Output.GetRange(from, Output.Count - from));
        }

        public string All { get { return string.Join("\n", Output); } }
    }
}
