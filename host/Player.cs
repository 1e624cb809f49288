using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>One run of the game: the frame loop at the game's frame rate and the typed commands.</summary>
    public sealed class Player
    {
        /// <summary>
        /// One second is 30 frames: `wait 1` steps 30 times.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        private readonly Action<string> output;

        public Player(string dataFolder, Action<string> output = null, int seed = 0)
        {
            // Engine's log and the commands' answers both go to this output.
            this.output = output ?? Console.WriteLine;
            // Reset comes first, so nothing from an earlier run's scenes carries into this one.
            Engine.Reset();
            Localization.language = Localization.knownLanguages[0]; // a fresh run speaks the table's first language until LanguageSetting picks one
            // and reads its sound options afresh from the save (OptionManager keeps them in a plain static).
            typeof(OptionManager).GetField("__instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Engine.Log = this.output;
            Engine.HasScene = Scenes.Has;
            Engine.SceneBuilder = Scenes.Build;
            Prefabs.Register();
            // Made absolute, so a relative folder is fixed against the working folder at start.
            Application.persistentDataPath = Path.GetFullPath(dataFolder);
            // Seed 0 means a fresh time-based seed each run. Any other value repeats the run.
            UnityEngine.Random.InitState(seed != 0 ? seed : Environment.TickCount);
        }

        public bool Quit { get { return Engine.QuitRequested; } }

        public void Start(string scene)
        {
            Scenes.PlayModeOf(scene);
            Engine.LoadSceneNow(scene);
            Frames(1);
        }

        public void Frames(int count)
        {
            // Stops early once the game asks to quit.
            for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Step(FrameTime);
        }

        /// <summary>
        /// The frame count rounds and is never below 1: 0.1 s gives 3 frames, 0 gives 1.
        /// </summary>
        public void Wait(float seconds) { Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime))); }

        /// <summary>Runs one typed command; the answer to `show` and any complaint go to the output.</summary>
        public void Run(string line)
        {
            // Runs of spaces count as one. Lines starting with '#' are comments.
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            string arg = words.Length > 1 ? string.Join(" ", words.Skip(1)) : string.Empty;
            switch (words[0])
            {
                case "scene": Scenes.Request(arg); Frames(1); break;
                // A number that does not parse throws to the caller.
                case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "show": output(Show.Screen()); break;
                case "swipe": Swipe(arg); break;
                // Needs both X and Y in screen pixels. A missing one throws.
                case "touch": Touch(new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0f)); break;
                case "tap": Tap(arg); break;
                case "hold": Hold(arg); break;
                // Lifts the finger where it was pressed by `hold`.
                case "release": Input.SetMouse(Input.mousePosition, false); Frames(2); break;
                case "click": Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null); break;
                // Key names match without regard to case.
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); Frames(1); break;
                // Only "on" gives true; any other word gives false.
                case "pause": Engine.Broadcast("OnApplicationPause", arg == "on"); Frames(1); break;
                case "focus": Engine.Broadcast("OnApplicationFocus", arg == "on"); Frames(1); break;
                // No frame runs; Frames and the loop's caller see the request next.
                case "quit": Engine.QuitRequested = true; break;
                default: output("unknown command: " + words[0]); break;
            }
        }

        private void Touch(Vector3 screen)
        {
            Input.SetMouse(screen, true);
            Frames(1);
            Input.SetMouse(screen, false);
            // Two frames after lifting let the release be handled before the next command.
            Frames(2);
        }

        /// <summary>`hold OBJECTNAME` or `hold X Y`: presses there and keeps the finger down (through `wait`) until `release`.</summary>
        private void Hold(string arg)
        {
            Vector3 screen;
            string[] xy = arg.Split(' ');
            float x, y;
            // Two numbers are screen pixels. Anything else is taken as an object's name, even one
            // containing a space.
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) screen = new Vector3(x, y, 0f);
            else
            {
                GameObject go = arg.Length > 0 ? GameObject.Find(arg) : null;
                if (go == null || Camera.main == null) { output("nothing to hold: " + arg); return; }
                screen = Camera.main.WorldToScreenPoint(go.transform.position);
            }
            Input.SetMouse(screen, true);
            Frames(1);
        }

        private void Swipe(string direction)
        {
            // The board lies at 45 degrees on the screen: the game reads each diagonal quarter as one direction.
            Vector3 from = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Vector3 by;
            switch (direction)
            {
                // 150 pixels on each axis: left is down-left, right up-right, up up-left, down
                // down-right.
                case "left": by = new Vector3(-150f, -150f, 0f); break;
                case "right": by = new Vector3(150f, 150f, 0f); break;
                case "up": by = new Vector3(-150f, 150f, 0f); break;
                case "down": by = new Vector3(150f, -150f, 0f); break;
                default: output("swipe left|right|up|down"); return;
            }
            // On a popup's pages the finger runs three quarters of the screen straight across (or up and down), and NGUI hands the
            // press and the drag to the page under it.
            GameObject popup = PopupManager.Instance != null ? PopupManager.Instance.currentPopup : null;
            UIDragScrollView page = popup != null ? popup.GetComponentInChildren<UIDragScrollView>() : null;
            if (page != null)
            {
                // The drag runs along one axis only, for example 540 pixels on a screen 720 wide.
                Vector2 across = (direction == "left" || direction == "right" ? new Vector2(by.x, 0f) : new Vector2(0f, by.y)).normalized * Screen.width * 0.75f;
                page.SendMessage("OnPress", true);
                Frames(1);
                // The drag and the lift come in the same frame, after the press has had one.
                page.SendMessage("OnDrag", across);
                page.SendMessage("OnPress", false);
                Frames(2);
                return;
            }
            Input.SetMouse(from, true);
            Frames(1);
            // A midpoint frame lets the game see the finger move before the lift.
            Input.SetMouse(from + by * 0.5f, true);
            Frames(1);
            Input.SetMouse(from + by, false);
            Frames(2);
        }

        private void Tap(string name)
        {
            GameObject go = GameObject.Find(name);
            Camera cam = Camera.main;
            if (go == null || cam == null) { output("nothing to tap: " + name); return; }
            Touch(cam.WorldToScreenPoint(go.transform.position));
        }

        /// <summary>Presses the button wired to Type.Method: the handler on an active object of that type (on the named object, or the one
        /// whose label says that name, where several hold it).</summary>
        private void Click(string target, string arg)
        {
            string objectName = null;
            int slash = target.LastIndexOf('/');
            // Splits on the last '/', so the object part may itself hold slashes.
            if (slash >= 0) { objectName = target.Substring(0, slash); target = target.Substring(slash + 1); }
            int dot = target.LastIndexOf('.');
            // A target with no '.' makes Substring throw.
            string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
            // Takes the first match; which one comes first is up to FindObjectsOfType.
            MonoBehaviour handler = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
                .Where(mb => mb.GetType().Name == typeName && mb.isActiveAndEnabled)
                .FirstOrDefault(mb => objectName == null || Show.PathOf(mb.transform).Split('/').Contains(objectName) || Show.PathOf(mb.transform).EndsWith(objectName)
                    || mb.GetComponentsInChildren<UILabel>().Any(l => l.text == objectName));
            if (handler == null) { output("no button for " + (objectName != null ? objectName + "/" : "") + target + " on the screen"); return; }
            // A button whose collider is off (greyed out) takes no touch.
            Collider collider = handler.GetComponent<Collider>();
            if (collider != null && !collider.enabled) { output("button " + handler.name + " is off"); Frames(1); return; }
            MethodInfo m = handler.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m == null) { output("no handler " + target); return; }
            // An object built with its buttons offers only the handlers they are wired to.
            List<EventDelegate> wired = handler.GetComponentsInChildren<UIButton>().SelectMany(b => b.onClick).Where(d => d.target == handler).ToList();
            // Buttons wired to another target do not count here.
            if (wired.Count > 0 && !wired.Any(d => d.methodName == method)) { output("no button for " + target + " on " + handler.name); return; }
            object[] args = arg == null ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
            try { m.Invoke(handler, args); }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException, target); }
            Frames(1);
        }

        private static object Convert(string text, Type type)
        {
            // Enum names here must match case exactly.
            if (type.IsEnum) return Enum.Parse(type, text);
            // An unknown name gives null.
            if (type == typeof(GameObject)) return GameObject.Find(text);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
