using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>The table of scenes: which game scripts each scene holds, and what the scene sets in their fields.</summary>
    public static partial class Scenes
    {
        private static readonly Dictionary<string, Action<SceneBuilder>> table = new Dictionary<string, Action<SceneBuilder>>
        {
            ["Intro"] = Intro,
            ["Loading"] = Loading,
            ["Map"] = Map,
            ["Game"] = Game, ["Game_Stage00"] = Game, ["Game_Stage01"] = Game, ["Game_Stage02"] = Game, ["Game_Stage03"] = Game, ["Game_Stage04"] = Game,
        };

        public static bool Has(string name) { return table.ContainsKey(name); }

        public static void Build(string name)
        {
            SceneBuilder s = new SceneBuilder();
            table[name](s);
            Wiring.Wire(s.Objects);
        }

        /// <summary>The `scene NAME` command: loads the scene as the game would; a Game scene plays its own mode
        /// (Game_StageNN that stage, Game the Blitz mode), as the map sets it before loading.</summary>
        public static void Request(string name)
        {
            PlayModeOf(name);
            SceneManager.LoadScene(name);
        }

        internal static void PlayModeOf(string name)
        {
            EGameMode mode;
            if (name == "Game") mode = EGameMode.Blitz;
            else if (name.StartsWith("Game_Stage") && int.TryParse(name.Substring("Game_Stage".Length), out int stage)) mode = (EGameMode)stage;
            else return;
            if (Singleton<GameModeManager>.Instance.CurrentGameMode != mode) Singleton<GameModeManager>.Instance.CurrentGameMode = mode;
        }

        internal static AudioClip[] Clips(int count)
        {
            return Enumerable.Range(0, count).Select(i => new AudioClip { name = "clip" + i }).ToArray();
        }

        /// <summary>What every scene with buttons holds: the sound managers with their (blank) clips, the main camera.</summary>
        internal static void Common(SceneBuilder s)
        {
            s.Add<Camera>("Main Camera").tag = "MainCamera";
            s.Add<GameSceneSound>("Sound/GameSceneSound").clips = Clips(Enum.GetValues(typeof(EGameSceneSound)).Length);
            s.Add<BgmSoundManager>("Sound/BgmSoundManager").bgmClips = Clips(Enum.GetValues(typeof(BgmSoundManager.EBgm)).Length);
        }

        private static void Intro(SceneBuilder s)
        {
            Common(s);
            s.Add<LanguageSetting>("LanguageSetting");
            StorySceneManager story = s.Add<StorySceneManager>("UI Root/Story");
            story.textLabel = s.Add<UILabel>("UI Root/Story/textLabel");
            s.Add<TypewriterEffect>("UI Root/Story/textLabel").charsPerSecond = 40;
            story.audioclip = Clips(4);
            // The prompt that comes when the story is typed, and the grey layer that fades in over the story as it leaves.
            story.continueLabel = s.Add<UILabel>("UI Root/Story/continueLabel");
            story.continueLabel.text = "Touch to continue";
            story.grayBg = s.Add<UISprite>("UI Root/Story/grayBg");
            story.grayBg.alpha = 0f;
            IntroStoryProduction road = s.Add<IntroStoryProduction>("IntroStory");
            for (int i = 0; i < 3; i++) s.Object("IntroStory/Roads/Road" + i).transform.position = new Vector3(0f, 0f, -10f * i);
            foreach (string kind in new[] { "Zombies", "Cars", "Rocks" })
                for (int i = 0; i < 2; i++) s.Object("IntroStory/OtherObject/" + kind + "/" + kind + i).SetActive(false);
        }

        private static void Loading(SceneBuilder s)
        {
            s.Add<LoadingSceneManager>("UI Root/Loading");
        }
    }

    /// <summary>Builds a scene's objects by path ("UI Root/Story/textLabel"), making the parents on the way.</summary>
    public sealed class SceneBuilder
    {
        public readonly List<GameObject> Objects = new List<GameObject>();

        public GameObject Object(string path)
        {
            Transform parent = null;
            foreach (string part in path.Split('/'))
            {
                Transform found = parent != null ? parent.Find(part) : Objects.Select(o => o.transform).FirstOrDefault(t => t.parent == null && t.name == part);
                if (found == null)
                {
                    GameObject go = new GameObject(part);
                    go.transform.SetParent(parent, false);
                    Objects.Add(go);
                    found = go.transform;
                }
                parent = found;
            }
            return parent.gameObject;
        }

        public T Add<T>(string path) where T : Component
        {
            GameObject go = Object(path);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
