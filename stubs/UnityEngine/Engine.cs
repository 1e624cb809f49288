// Stand-in for the Unity player loop: the host's entry points (frames, scenes, prefabs, data folder) and the work behind
// the object model: Unity messages by reflection, activation, coroutines, Invoke, Destroy at the end of the frame, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the player loop for a host that drives it. Step runs one frame: Start, Update,
    /// Invoke calls, coroutines, LateUpdate, end-of-frame coroutines, queued destroys, then any
    /// requested scene load. Build suspends activation so that a scene or a prefab copy wakes only
    /// once it is whole, and Refresh then sends Awake, OnEnable and OnDisable. Messages are found
    /// by reflection and cached per type, name and argument count. Reset clears every shared list
    /// so that a new run starts fresh, keeping prefabs.
    /// </summary>
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        private static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        private static int suspended;
        private static string pendingScene;

        /// <summary>Builds the named scene's objects.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Whether the named scene is in the build.</summary>
        public static Func<string, bool> HasScene = name => false;
        private static readonly Dictionary<string, Func<Object>> assets = new Dictionary<string, Func<Object>>();
        /// <summary>Where the game's log lines go.</summary>
        public static Action<string> Log = Console.WriteLine;
        public static string ResourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string ActiveScene = string.Empty;
        public static bool QuitRequested;
        internal static Action SceneLoaded;

        private sealed class InvokeCall
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Repeat;
        }

        // ---------- registry ----------

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> AllObjects() { return objects.Where(o => !o.destroyed && !o.asset).ToList(); }

        internal static IEnumerable<GameObject> Roots() { return AllObjects().Where(o => o.transform.parent == null); }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) { yield return go; continue; }
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static IEnumerable<Component> Walk(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.asset) yield break;
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (Component c in Walk(child.gameObject, type, includeInactive)) yield return c;
        }

        /// <summary>Marks a game object and its children as an asset (a prefab): not in the scene, never awake.</summary>
        public static GameObject MarkAsset(GameObject go)
        {
            go.asset = true;
            foreach (Transform c in go.transform.children) MarkAsset(c.gameObject);
            return go;
        }

        /// <summary>Registers an asset that Resources loads by path (a prefab), made when first loaded.</summary>
        public static void RegisterAsset(string path, Func<Object> make) { assets[path] = make; }

        private static readonly Dictionary<string, Object> madeAssets = new Dictionary<string, Object>();

        internal static Object MakeAsset(string path)
        {
            if (madeAssets.TryGetValue(path, out Object made) && made) return made;
            if (!assets.TryGetValue(path, out Func<Object> make)) return null;
            Build(() =>
            {
                made = make();
                if (made is GameObject go) MarkAsset(go);
            });
            return madeAssets[path] = made;
        }

        internal static IEnumerable<string> AssetNames(string folder)
        {
            return assets.Keys.Where(k => k.StartsWith(folder + "/") && k.IndexOf('/', folder.Length + 1) < 0)
                .Select(k => k.Substring(folder.Length + 1)).ToList();
        }

        // ---------- messages and activation ----------

        private static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == args || (args == 1 && n == 0) || (args == 0 && n == 1 && m.GetParameters()[0].IsOptional)) { found = m; break; }
                }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls a method by name on a behaviour, as Unity's messages, SendMessage, Invoke and StartCoroutine(string) do.</summary>
        internal static object CallMessage(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, withArg || arg != null ? 1 : 0);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].IsOptional ? ps[0].DefaultValue : null) };
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException, mb.GetType().Name + "." + name);
                return null;
            }
        }

        public static void LogException(Exception e, string where)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + " (in " + where + ")\n" + e.StackTrace);
        }

        private static void Message(MonoBehaviour mb, string name)
        {
            object result = CallMessage(mb, name, null, false);
            if (result is IEnumerator routine && name == "Start") StartCoroutine(mb, routine, null);
        }

        private static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        internal static void Reparented(GameObject go)
        {
            if (go.transform.parent != null && go.transform.parent.gameObject.asset) MarkAsset(go);
            Refresh(go);
        }

        /// <summary>Brings a subtree's behaviours (or only the one component given, as AddComponent wakes just the new one)
        /// in line with its activation: Awake, OnEnable, OnDisable, coroutines stopped.</summary>
        internal static void Refresh(GameObject go, Component only = null)
        {
            if (suspended > 0 || go.asset || go.destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || (only != null && c != only)) continue;
                if (active && !mb.awoken)
                {
                    mb.awoken = true;
                    Message(mb, "Awake");
                }
                if (!active) StopCoroutines(mb, co => true);
                bool live = Live(mb);
                if (live == mb.live) continue;
                mb.live = live;
                Message(mb, live ? "OnEnable" : "OnDisable");
            }
            if (only != null) return;
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        private static void ActivateAll()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) Refresh(go);
        }

        /// <summary>Runs a build of many objects (a scene, a prefab copy) before any of them wakes, as Unity loads them.</summary>
        public static void Build(Action build)
        {
            suspended++;
            try { build(); }
            finally
            {
                if (--suspended == 0) ActivateAll();
            }
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.asset)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        /// <summary>Sends a message with one argument (OnApplicationPause, OnApplicationFocus) to every live behaviour.</summary>
        public static void Broadcast(string name, object arg)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (Live(mb)) CallMessage(mb, name, arg, true);
        }

        // ---------- frames ----------

        /// <summary>Runs one frame of the player loop, dt seconds of real time long.</summary>
        public static void Step(float dt)
        {
            // No FixedUpdate message and no physics step run here, unlike Unity's loop, which
            // calls FixedUpdate on live behaviours.
            Time.Advance(dt);
            SceneManagement.SceneManager.Tick();
            List<MonoBehaviour> all = Behaviours().ToList();
            foreach (MonoBehaviour mb in all)
                if (!mb.started && Live(mb)) { mb.started = true; Message(mb, "Start"); }
            foreach (MonoBehaviour mb in all)
                if (mb.started && Live(mb)) Message(mb, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (MonoBehaviour mb in all)
                if (mb.started && Live(mb)) Message(mb, "LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            Input.EndFrame();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadSceneNow(name);
            }
        }

        // ---------- scenes ----------

        internal static void RequestScene(string name) { pendingScene = name; }

        /// <summary>Destroys the scene's objects (persistent ones stay) and builds the named scene.</summary>
        public static bool LoadSceneNow(string name)
        {
            if (!HasScene(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: its scripts are not in the build yet.");
                SceneLoaded = null;
                return false;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.asset && go.transform.parent == null && !go.persistent) DestroyNow(go);
            RunDestroys();
            ActiveScene = name;
            Build(() => SceneBuilder(name));
            SceneLoaded?.Invoke();
            SceneLoaded = null;
            return true;
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.Owner == owner && !co.Done && match(co)) { co.Done = true; coroutines.Remove(co); }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Done) continue;
                if (co.Owner.destroyed) { co.Done = true; continue; }
                if (co.Ready(endOfFrame)) Advance(co);
            }
            coroutines.RemoveAll(c => c.Done);
        }

        private static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    LogException(e, co.Owner.GetType().Name + " coroutine");
                    moved = false;
                    co.Stack.Clear();
                    co.Stack.Push(top);
                }
                if (co.Done) return;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) { co.Done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.Stack.Push(nested); continue; }
                if (y is Coroutine other && other.Done) continue;
                if (y is AsyncOperation op && op.isDone) continue;
                co.Wait(y);
                return;
            }
        }

        // ---------- Invoke ----------

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeCall { Owner = owner, Method = method, Due = Time.Clock + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => i.Owner == owner && (method == null || i.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.ToArray())
            {
                if (call.Owner.destroyed) { invokes.Remove(call); continue; }
                if (Time.Clock < call.Due || !invokes.Contains(call)) continue;
                if (call.Repeat > 0f) call.Due += call.Repeat;
                else invokes.Remove(call);
                CallMessage(call.Owner, call.Method, null, false);
            }
        }

        // ---------- Destroy ----------

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.Clock + t));
        }

        private static void RunDestroys()
        {
            foreach (KeyValuePair<Object, double> p in destroyQueue.ToArray())
            {
                if (p.Value > Time.Clock) continue;
                destroyQueue.Remove(p);
                DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            // A Transform given here destroys its whole game object, whereas Unity refuses to
            // destroy a Transform and logs an error.
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.live) { mb.live = false; Message(mb, "OnDisable"); }
                StopCoroutines(mb, co => true);
                CancelInvoke(mb, null);
                if (mb.awoken) Message(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        // ---------- Instantiate ----------

        internal static Object Clone(Object original, Transform parent, Tuple<Vector3, Quaternion> place)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // A ScriptableObject comes back as the same instance and any other object that is
            // neither a game object nor a component as null, whereas Unity's Instantiate copies
            // both.
            if (source == null) return original is ScriptableObject ? original : null;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = null;
            Build(() =>
            {
                copy = CopyTree(source, map);
                foreach (KeyValuePair<object, object> pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map, 0);
                copy.name = source.name + "(Clone)";
                Transform t = copy.transform;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                    if (place != null) { t.position = place.Item1; t.rotation = place.Item2; }
                }
                else
                {
                    t.localPosition = place != null ? place.Item1 : source.transform.position;
                    t.localRotation = place != null ? place.Item2 : source.transform.rotation;
                }
            });
            return original is GameObject ? copy : (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.selfActive = source.selfActive;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// <summary>Unity's rule for a field a scene or prefab file keeps: public or [SerializeField], not [NonSerialized], not readonly.</summary>
        public static bool IsSerialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
            if (typeof(Behaviour).IsAssignableFrom(type))
                yield return typeof(Behaviour).GetField("m_Enabled", BindingFlags.Instance | BindingFlags.NonPublic);
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                if (Serializable(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object uo) return map.TryGetValue(uo, out object mapped) ? mapped : v;
            if (depth > 8) return null;
            Type t = v.GetType();
            if (v is Array arr)
            {
                Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in list) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine") return v;
            object copy = t.IsValueType ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        /// <summary>Forgets every object, coroutine and pending call: a fresh player for the next run.</summary>
        public static void Reset()
        {
            // Prefabs stay whole: the game's static caches of loaded prefabs (Block.BlockPrefabDict) outlive a run in this process.
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.asset) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            SceneLoaded = null;
            SceneManagement.SceneManager.Clear();
            ActiveScene = string.Empty;
            QuitRequested = false;
            Time.ResetClock();
            Input.Clear();
            PlayerPrefs.Reload();
            Resources.Clear();
            madeAssets.Clear();
        }
    }
}
