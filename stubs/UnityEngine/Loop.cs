// Stand-in for the Unity engine: the frame loop, levels, prefabs, coroutines, invokes, time, input,
// application and screen, and EngineHost, the driver API the player and the tests use.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Runs a simulated frame loop. EngineHost.Wait paces calls to Frame at about 60 a second. Each
    /// frame swaps the pressed-key sets, runs the callbacks the host posted, then Start, Update,
    /// due coroutines, due invokes and LateUpdate, and then flushes destroys and any level load
    /// that was asked for. The suppress counter keeps messages from running while a level or prefab
    /// is being built. Reset clears all of this shared static state between tests.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine; yielding it waits until it has run to its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator it;
        internal string method;
        internal bool done, finished;
        internal int frame;
        internal float until;
        internal WWW www;
        internal Coroutine waitFor;
        internal List<Coroutine> waiters;
    }

    public static class EngineHost
    {
        // ---- settings ----
        static string dataDir, resourcesRoot;

        /// <summary>Application.persistentDataPath: APP_DATA_DIR, else ./appdata (created).</summary>
        public static string PersistentDataPath
        {
            get
            {
                dataDir ??= Env("APP_DATA_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "appdata");
                Directory.CreateDirectory(dataDir);
                return dataDir;
            }
            set => dataDir = value;
        }

        /// <summary>The app's Resources folder: by default the "Resources" next to "src" found walking up
        /// from the program's folder.</summary>
        public static string ResourcesRoot { get => resourcesRoot ??= FindResources(); set => resourcesRoot = value; }
        public static int ScreenWidth { get; set; } = EnvInt("SCREEN_WIDTH", 1280);
        public static int ScreenHeight { get; set; } = EnvInt("SCREEN_HEIGHT", 720);
        /// <summary>What the host's getVersion answers (APP_VERSION).</summary>
        public static string AppVersion { get; set; } = Env("APP_VERSION") ?? "1.0.0";
        /// <summary>What the host's getLocale answers (APP_LOCALE).</summary>
        public static string AppLocale { get; set; } = Env("APP_LOCALE") ?? "ko";
        /// <summary>Set by Application.Quit.</summary>
        public static bool Quitting { get; internal set; }

        static string Env(string key)
        {
            var v = Environment.GetEnvironmentVariable(key);
            return string.IsNullOrEmpty(v) ? null : v;
        }
        static int EnvInt(string key, int fallback) => int.TryParse(Env(key), out var v) ? v : fallback;

        static string FindResources()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && Directory.Exists(Path.Combine(d.FullName, "src")))
                    return Path.Combine(d.FullName, "Resources");
            return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }

        // ---- world state ----
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<Component> levelNew = new List<Component>();
        internal static readonly List<(MonoBehaviour owner, string name, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<int, (string name, Action build)> levels = new Dictionary<int, (string, Action)>();
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        /// <summary>Above 0 while a level or prefab is built (or a copy made): no messages run.</summary>
        internal static int suppress;
        internal static bool buildingTemplate, buildingLevel;
        internal static object pendingLevel;
        internal static string loadedLevelName = "";

        // ---- driver API ----
        public static void RegisterLevel(int index, string name, Action build) => levels[index] = (name, build);
        public static void RegisterPrefab(string path, Func<GameObject> build) => prefabs[path] = build;
        public static void Boot() => LoadNow(0);
        public static void PressKey(KeyCode key) => keysNext.Add(key);

        /// <summary>Runs frames at about 60 a second for that many real seconds, or until quitting.</summary>
        public static void Wait(float seconds)
        {
            var sw = Stopwatch.StartNew();
            for (int n = 1; !Quitting; n++)
            {
                double nap = Math.Min(n / 60.0, seconds) - sw.Elapsed.TotalSeconds;
                if (nap > 0) Thread.Sleep((int)Math.Ceiling(nap * 1000));
                if (n / 60.0 > seconds || nap <= 0 && sw.Elapsed.TotalSeconds >= seconds) break;
                Frame();
            }
        }

        /// <summary>One frame: host messages, Start, Update, coroutines, invokes, LateUpdate, then the
        /// destroys and a level load asked for during the frame.</summary>
        public static void Frame()
        {
            float now = Time.realtimeSinceStartup;
            // Time.time is set to the real elapsed seconds, so after a long gap between frames it
            // jumps by the whole gap, while deltaTime is capped at 1/3. In Unity, Time.time
            // advances only by the capped deltaTime.
            Time.deltaTime = Time.frameCount == 0 ? 1 / 60f : Math.Min(now - Time.time, 1 / 3f);
            Time.time = now;
            Time.frameCount++;
            (keysDown, keysNext) = (keysNext, keysDown);
            keysNext.Clear();
            FlushDestroys();

            for (int n = posted.Count; n > 0 && posted.TryDequeue(out var action); n--) action();

            foreach (var b in Behaviours())
                if (b.live && !b.started && !b.destroyed) { b.started = true; Messages.Run(b, "Start"); }
            foreach (var b in Behaviours())
                if (b.live && b.started && !b.destroyed) Messages.Run(b, "Update");

            foreach (var c in routines.ToArray())
            {
                if (!c.done && c.owner.destroyed) c.done = true;
                if (!c.done && Time.frameCount > c.frame && Time.time >= c.until && (c.www == null || c.www.isDone)
                    && (c.waitFor == null || c.waitFor.finished)) Step(c);
            }
            routines.RemoveAll(c => c.done);

            foreach (var i in invokes.FindAll(i => i.at <= Time.time))
                if (invokes.Remove(i) && i.owner) Messages.Run(i.owner, i.name);

            foreach (var b in Behaviours())
                if (b.live && b.started && !b.destroyed) Messages.Run(b, "LateUpdate");

            FlushDestroys();
            if (pendingLevel != null)
            {
                var level = pendingLevel;
                pendingLevel = null;
                LoadNow(level);
            }
            keysDown.Clear();
        }

        /// <summary>For tests: forgets every object, coroutine, invoke, level, prefab, key and the quit flag.</summary>
        public static void Reset()
        {
            var all = new List<GameObject>(objects);
            foreach (var t in templates.Values) if (t is not null) all.AddRange(t.transform.Tree());
            foreach (var go in all)
            {
                go.destroyed = true;
                foreach (var c in go.comps) c.destroyed = true;
            }
            objects.Clear(); doomed.Clear(); levelNew.Clear(); invokes.Clear(); routines.Clear();
            levels.Clear(); prefabs.Clear(); templates.Clear();
            while (posted.TryDequeue(out _)) { }
            keysNext.Clear(); keysDown.Clear();
            pendingLevel = null; Quitting = false; suppress = 0; buildingTemplate = buildingLevel = false;
            loadedLevelName = "";
            Resources.Forget();
            PlayerPrefs.Forget();
            HostActivity.Forget();
        }

        // ---- internals ----
        internal static void Post(Action action) => posted.Enqueue(action);

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
                foreach (var c in go.comps) if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        internal static GameObject Template(string path)
        {
            if (templates.TryGetValue(path, out var t)) return t;
            if (!prefabs.TryGetValue(path, out var build)) return null;
            bool was = buildingTemplate;
            buildingTemplate = true;
            suppress++;
            try { t = build(); }
            finally { buildingTemplate = was; suppress--; }
            return templates[path] = t;
        }

        static void LoadNow(object key)
        {
            int index = -1;
            foreach (var kv in levels)
                if (key is int i ? kv.Key == i : kv.Value.name == key as string) index = kv.Key;
            if (index < 0)
            {
                Debug.LogError("Level '" + key + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            FlushDestroys();
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parentT == null && !go.keep) DestroyNow(go);
            loadedLevelName = levels[index].name;
            levelNew.Clear();
            suppress++;
            buildingLevel = true;
            try { levels[index].build(); }
            finally { suppress--; buildingLevel = false; }
            var made = levelNew.ToArray();
            levelNew.Clear();
            foreach (var c in made) c.Sync();
        }

        static void FlushDestroys()
        {
            while (doomed.Count > 0)
            {
                var batch = doomed.ToArray();
                doomed.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            switch (o)
            {
                case GameObject g:
                    var tree = g.transform.Tree();
                    var behaviours = new List<MonoBehaviour>();
                    foreach (var x in tree) foreach (var c in x.comps) if (c is MonoBehaviour b) behaviours.Add(b);
                    foreach (var b in behaviours) Quiet(b);
                    foreach (var b in behaviours) if (b.live) { b.live = false; Messages.Run(b, "OnDisable"); }
                    foreach (var b in behaviours) if (b.awoken) Messages.Run(b, "OnDestroy");
                    g.transform.Link(null);
                    foreach (var x in tree)
                    {
                        x.destroyed = true;
                        foreach (var c in x.comps) c.destroyed = true;
                    }
                    objects.RemoveAll(x => x.destroyed);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        Quiet(mb);
                        if (mb.live) { mb.live = false; Messages.Run(mb, "OnDisable"); }
                        if (mb.awoken) Messages.Run(mb, "OnDestroy");
                    }
                    c.go.comps.Remove(c);
                    c.destroyed = true;
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void Quiet(MonoBehaviour b)
        {
            StopRoutines(b, c => true);
            invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
        }

        // ---- coroutines ----
        /// <summary>Runs the routine to its first yield now; it is resumed by the frames.</summary>
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator it, string method)
        {
            if (it == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, it = it, method = method };
            routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in routines) if (ReferenceEquals(c.owner, owner) && !c.done && which(c)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            c.waitFor = null; c.www = null; c.until = 0;
            bool more;
            object yielded = null;
            try
            {
                more = c.it.MoveNext();
                if (more) yielded = c.it.Current;
            }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.done) return;
            if (!more)
            {
                // A routine waiting on this one goes on at once, as in the engine.
                c.done = c.finished = true;
                if (c.waiters != null)
                    foreach (var w in c.waiters.ToArray()) if (!w.done && w.waitFor == c) Step(w);
                return;
            }
            c.frame = Time.frameCount;
            switch (yielded)
            {
                case WaitForSeconds w: c.until = Time.time + w.seconds; break;
                case WWW w: c.www = w; break;
                case Coroutine sub: c.waitFor = sub; break;
                case IEnumerator nested: c.waitFor = StartRoutine(c.owner, nested, null); break;
            }
            if (c.waitFor != null && !c.waitFor.finished) (c.waitFor.waiters ??= new List<Coroutine>()).Add(c);
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>Real seconds since start, taken at the beginning of the frame.</summary>
        public static float time { get; internal set; }
        /// <summary>Real seconds since the previous frame (at most 1/3).</summary>
        public static float deltaTime { get; internal set; } = 1 / 60f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    /// <summary>
    /// Only these three keys exist here, with Unity's values. Unity's other key codes are absent.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Escape = 27,
        Menu = 319
    }

    public static class Input
    {
        /// <summary>True during the frame after EngineHost.PressKey.</summary>
        public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
    }

    public static class Application
    {
        /// <summary>False: the app runs as on a device, so it talks to the host activity.</summary>
        public static bool isEditor => false;
        public static string persistentDataPath => EngineHost.PersistentDataPath;
        public static string loadedLevelName => EngineHost.loadedLevelName;

        /// <summary>The level is loaded at the end of the frame.</summary>
        public static void LoadLevel(int index) => EngineHost.pendingLevel = index;
        public static void LoadLevel(string name) => EngineHost.pendingLevel = name;

        /// <summary>
        /// This only raises the flag that makes EngineHost.Wait stop, and Frame still runs if
        /// called directly. In a Unity player, Quit shuts the application down.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            EngineHost.Quitting = true;
        }

        /// <summary>
        /// Only prints the address, whereas Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        /// <summary>Writes a blank screen-sized PNG under persistentDataPath.</summary>
        public static void CaptureScreenshot(string filename) =>
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), Png.Encode(Screen.width, Screen.height, null));
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed by EngineHost.ScreenWidth and ScreenHeight (SCREEN_WIDTH and SCREEN_HEIGHT, else
        /// 1280 by 720) rather than read from a real display.
        /// </summary>
        public static int width => EngineHost.ScreenWidth;
        public static int height => EngineHost.ScreenHeight;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }
}
