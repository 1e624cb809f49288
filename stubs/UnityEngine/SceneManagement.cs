// Stand-in for Unity's UnityEngine.SceneManagement: scenes load at the end of the frame through the host's scene table.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool IsValid() { return !string.IsNullOrEmpty(name); }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, AsyncOperation>> loading = new List<KeyValuePair<string, AsyncOperation>>();

        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        /// <summary>
        /// mode is not read, whereas Unity keeps the scenes already loaded open when the mode is
        /// Additive.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.RequestScene(sceneName);
        }

        /// <summary>Loads over a few frames: progress climbs to 0.9, then the scene comes in once activation is allowed.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            loading.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        internal static void Tick()
        {
            foreach (KeyValuePair<string, AsyncOperation> p in loading.ToArray())
            {
                AsyncOperation op = p.Value;
                op.progressValue = Mathf.Min(0.9f, op.progressValue + 0.3f);
                if (op.progressValue < 0.9f || !op.allowSceneActivation) continue;
                loading.Remove(p);
                loading.Clear();
                Engine.RequestScene(p.Key);
                Engine.SceneLoaded = () => { op.progressValue = 1f; op.done = true; };
            }
        }

        internal static void Clear() { loading.Clear(); }
    }
}
