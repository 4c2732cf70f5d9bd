// Stand-in for the Unity engine (headless): the host API — data folders, scene/resource registration, frame loop, input driving.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Headless
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly List<Action> later = new List<Action>();
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static double lastFrame = -1;

        public static string DataPath = Path.Combine(AppContext.BaseDirectory, "Data");
        public static string PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "Data", "persistent");
        public static string TemporaryCachePath = Path.Combine(AppContext.BaseDirectory, "Data", "cache");
        public static string Version;
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static float FrameSleepMs = 10f;
        public static bool QuitRequested;
        public static string[] JoystickNames = new string[0];
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // Exceptions thrown by scripts inside engine callbacks (also written to standard error).
        public static readonly List<Exception> Errors = new List<Exception>();
        public static event Action OnFrame;

        public static void Init(string dataFolder)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            if (dataFolder != null)
            {
                DataPath = Path.GetFullPath(dataFolder);
                PersistentDataPath = Path.Combine(DataPath, "persistent");
                TemporaryCachePath = Path.Combine(DataPath, "cache");
                Directory.CreateDirectory(DataPath);
                PlayerPrefs.Reload();
            }
            var env = Environment.GetEnvironmentVariable("VIEWER_HOSTS");
            if (!string.IsNullOrEmpty(env))
                foreach (var pair in env.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    int i = pair.IndexOf('=');
                    if (i > 0) Hosts[pair.Substring(0, i).Trim()] = pair.Substring(i + 1).Trim().TrimEnd('/');
                }
        }
        internal static string Dir(string path) { Directory.CreateDirectory(path); return path; }

        // Host-mapped URL, the URL itself for loopback hosts, or null when the host is not mapped.
        public static string MapUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u) || (u.Scheme != "http" && u.Scheme != "https")) return null;
            if (u.IsLoopback) return url;
            if (!Hosts.TryGetValue(u.Host, out var b) && !Hosts.TryGetValue(u.Authority, out b)) return null;
            return b.TrimEnd('/') + u.PathAndQuery + u.Fragment;
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!builders.ContainsKey(name)) sceneOrder.Add(name);
            builders[name] = build;
        }
        internal static int SceneIndex(string name) => sceneOrder.IndexOf(name);
        internal static Action Builder(string name) => builders.TryGetValue(name, out var b) ? b : null;

        public static void RegisterResource(string path, Object asset) => resources[path] = asset;

        public static GameObject MakeAsset(GameObject root)
        {
            if (root.tr.parentT != null) { root.tr.parentT.children.Remove(root.tr); root.tr.parentT = null; }
            else Engine.RemoveRoot(root);
            root.tr.SetScene(null, true);
            foreach (var c in root.GetComponentsInChildren<Component>(true))
            {
                c.awoken = c.enabledCalled = c.started = false;
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            return root;
        }
        // Builds a prefab tree with engine messages held back, then makes it an asset (no Awake ever runs on it).
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            Engine.suspend++;
            GameObject root;
            try { root = build(); MakeAsset(root); }
            finally { Engine.Resume(); }
            return root;
        }

        public static IReadOnlyList<Scene> LoadedScenes => SceneManager.loaded.Select(s => new Scene(s)).ToList();
        public static GameObject FindPath(string nameOrPath) =>
            nameOrPath.Contains('/') ? Engine.FindPath(nameOrPath.TrimStart('/')) : Engine.FindActive(nameOrPath);
        public static IEnumerable<T> Live<T>() where T : Component
        {
            var r = new List<T>();
            foreach (var g in Engine.AllLive()) foreach (var c in g.comps) if (c is T t && !c.destroyed) r.Add(t);
            return r;
        }

        public static void Later(Action a) { lock (later) later.Add(a); }

        public static void PressKey(KeyCode k) => Input.Press(Input.Name(k));
        public static void PressKey(string name) => Input.Press(name);
        // Holds a key (or mouse button) down from the next frame until released.
        public static void HoldKey(KeyCode k, bool on) => Input.Hold(Input.Name(k), on);
        public static void HoldKey(string name, bool on) => Input.Hold(name, on);
        public static void SetAxis(string name, float v) => Input.SetAxis(name, v);
        public static void Click(Vector3 mousePos) => Input.Click(mousePos);

        internal static void LogException(Exception e)
        {
            lock (Errors) Errors.Add(e);
            Console.Error.WriteLine("[Exception] " + e);
        }

        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float dt = lastFrame < 0 ? 0.02f : (float)Math.Min(0.1, Math.Max(0.0, now - lastFrame));
            lastFrame = now;
            Time.frameCount++; Time.deltaTime = dt; Time.time += dt;
            Input.NextFrame();
            Action[] acts; lock (later) { acts = later.ToArray(); later.Clear(); }
            foreach (var a in acts) try { a(); } catch (Exception e) { LogException(e); }
            SceneManager.Process();
            Engine.StartPhase();
            float d = Time.deltaTime; Time.deltaTime = Time.fixedDeltaTime;
            // FixedUpdate runs exactly once per frame here, with deltaTime set to fixedDeltaTime,
            // while Unity runs it zero or more times per frame to keep pace with elapsed time.
            Engine.Tick(m => m.FixedUpdate);
            Time.deltaTime = d;
            Engine.Tick(m => m.Update);
            Coroutines.Resume(false);
            Engine.RunInvokes();
            try { OnFrame?.Invoke(); } catch (Exception e) { LogException(e); }
            Engine.Tick(m => m.LateUpdate);
            Coroutines.Resume(true);
            Engine.FlushDestroy();
        }

        public static void Run(float seconds)
        {
            var end = clock.Elapsed.TotalSeconds + seconds;
            do
            {
                Frame();
                if (FrameSleepMs > 0) System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(FrameSleepMs));
            } while (clock.Elapsed.TotalSeconds < end && !QuitRequested);
        }

        public static void Reset()
        {
            foreach (var g in Engine.AllLive()) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            SceneManager.Reset();
            Engine.Reset();
            Coroutines.Reset();
            Input.Reset();
            lock (later) later.Clear();
            OpenedUrls.Clear(); builders.Clear(); sceneOrder.Clear(); resources.Clear();
            lock (Errors) Errors.Clear();
            OnFrame = null; QuitRequested = false; Engine.ResetQuit();
            Screen.Reset();
            Debug.unityLogger.logEnabled = true;
            JoystickNames = new string[0];
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Version = null;
        }
    }
}
