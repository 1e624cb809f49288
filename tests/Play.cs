using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A run of the game through the host, as a player types it, with its output kept; and the helpers the tests share.</summary>
    public sealed class Play
    {
        /// <summary>
        /// Every line the run prints, in order; Do slices it by count, so it must only grow and
        /// never be cleared.
        /// </summary>
        public readonly List<string> Output = new List<string>();
        public readonly string Data;
        public readonly Player Player;

        public Play(string scene, string data = null)
        {
            // A fresh folder per run unless one is passed; passing another run's Data continues
            // that run's save.
            Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Player = new Player(Data, Output.Add, 1);
            Player.Start(scene);
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Do(params string[] commands)
        {
            // Only the lines these commands print are returned: with 10 lines already kept and 3
            // new, GetRange(10, 3).
            int from = Output.Count;
            foreach (string c in commands) Player.Run(c);
            return string.Join("\n", Output.GetRange(from, Output.Count - from));
        }

        /// <summary>Runs the commands and returns this run (for a loader that plays on a little).</summary>
        public Play Then(params string[] commands)
        {
            Do(commands);
            return this;
        }

        /// <summary>
        /// Everything since the run began, for lines printed while the scene loaded, before any Do.
        /// </summary>
        public string All { get { return string.Join("\n", Output); } }

        // ---------- saves ----------

        /// <summary>The tutorials' save keys: the stages', the first one's and the map's.</summary>
        public static readonly string[] TutorialKeys =
        {
            "tutorial.file.name", "tutorial.stage00.file.name", "tutorial.stage01.file.name", "tutorial.stage02.file.name",
            "tutorial.stage03.file.name", "tutorial.stage04.file.name", "tutorial.map.file.name",
        };

        /// <summary>Records today's daily bonus as taken, as GameManager.MakeDailyBonusPopup does.</summary>
        public static void TakeTodaysBonus() { PlayerPrefs.SetInt("last_daily_bonus_day", DateTime.Now.DayOfYear); }

        /// <summary>A new run at Intro on that data folder, every tutorial saved as done and today's daily bonus as taken,
        /// then the setup (which may undo either), then the scene loaded as a player types it.</summary>
        public static Play Saved(string scene, Action setup = null, string data = null)
        {
            // Starts at Intro, not the scene, so the saves below and the setup are in place before
            // the scene loads.
            Play play = new Play("Intro", data);
            foreach (string key in TutorialKeys) Utility.saveValue(key, false);
            TakeTodaysBonus();
            // After the defaults, so the setup can save over them.
            if (setup != null) setup();
            play.Do("scene " + scene);
            return play;
        }

        /// <summary>Saves a game of the stage as GameArchiveManager does: rows top (swipe up) first, "." an empty tile.</summary>
        public static void Archive(string stage, string rows, Action<GameArchiveData> more = null)
        {
            GameArchiveData archive = new GameArchiveData();
            string[] lines = rows.Split('/');
            int[] blocks = new int[16];
            for (int r = 0; r < 4; r++)
            {
                string[] cells = lines[r].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Stored column by column, each from the bottom up: the top row's first cell goes
                // to index 3, the bottom row's last to 12. Fewer than four rows or four cells per
                // row throws; any cell other than "." must parse as an int.
                for (int col = 0; col < 4; col++) blocks[col * 4 + (3 - r)] = cells[col] == "." ? 0 : int.Parse(cells[col]);
            }
            archive.blockArchiveData = blocks.ToList();
            if (more != null) more(archive);
            Utility.saveValue("game.archive.stage" + stage + ".data", Newtonsoft.Json.JsonConvert.SerializeObject(archive));
        }

        // ---------- what `show` printed ----------

        /// <summary>The board, rows top first, cells separated by one space, rows by " / ".</summary>
        public static string Board(string show)
        {
            // The "board " prefix is six characters; repeated spaces collapse, so "board  2   .
            // 16" gives "2 . 16".
            return string.Join(" / ", show.Split('\n').Where(l => l.StartsWith("board "))
                .Select(l => string.Join(" ", l.Substring(6).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))));
        }

        /// <summary>The board's sixteen cells, top row first, "." an empty one.</summary>
        public static string[] Cells(string show) { return Board(show).Split(' ').Where(c => c != "/").ToArray(); }

        /// <summary>The first line that starts so, or "".</summary>
        public static string Line(string show, string start) { return show.Split('\n').FirstOrDefault(l => l.StartsWith(start)) ?? ""; }

        public static string Hud(string show) { return Line(show, "hud "); }

        public static int Coins(string show) { return HudNumber(show, "coins"); }

        public static int Score(string show) { return HudNumber(show, "score"); }

        private static int HudNumber(string show, string word)
        {
            // "coins 1,250" gives 1250. If the word is missing, the group is empty and int.Parse
            // throws.
            return int.Parse(Regex.Match(Hud(show), word + @" ([\d,]+)").Groups[1].Value.Replace(",", ""));
        }

        // ---------- waiting ----------

        /// <summary>Plays on a quarter second at a time until the screen shows what the test waits for (at most the seconds given);
        /// returns the last screen. Each screen goes first through `each`, if given (to take a popup on the way).</summary>
        public static string Until(Play play, float seconds, Func<string, bool> seen, Func<string, string> each = null)
        {
            // The screen is checked before any waiting, so something already shown returns at
            // once.
            string show = play.Do("show");
            for (float t = 0f; ; t += 0.25f)
            {
                if (each != null) show = each(show);
                // Time goes up in exact quarters: with one second, at most four waits happen
                // before the fifth screen is returned.
                if (t >= seconds || seen(show)) return show;
                show = play.Do("wait 0.25", "show");
            }
        }
    }
}
