// Stand-in for the Unity engine (headless): scenes built by registered code, SceneManager loading/unloading.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        static int nextHandle;
        public readonly string name;
        public readonly int handle = ++nextHandle, buildIndex;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool loaded, building, unloaded;
        public bool loadedOrBuilding => loaded || building;
        public SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData d;
        internal Scene(SceneData d) { this.d = d; }
        public string name => d?.name;
        public int handle => d?.handle ?? 0;
        public bool isLoaded => d != null && d.loaded;
        public bool IsValid() => d != null && !d.unloaded;
        public GameObject[] GetRootGameObjects() => d?.roots.Where(g => !g.destroyed).ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.d == b.d;
        public static bool operator !=(Scene a, Scene b) => a.d != b.d;
        public bool Equals(Scene o) => d == o.d;
        public override bool Equals(object o) => o is Scene s && s.d == d;
        public override int GetHashCode() => handle;
        public override string ToString() => name ?? "";
    }

    public static class SceneManager
    {
        sealed class SceneOp : AsyncOperation { public SceneData scene; public LoadSceneMode mode; public bool unload, async; public int ticks; }

        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active;
        static readonly List<SceneOp> ops = new List<SceneOp>();

        public static event Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => new Scene(active);
        public static Scene GetSceneByName(string name) =>
            new Scene(loaded.FirstOrDefault(s => s.name == name) ?? ops.FirstOrDefault(o => !o.unload && o.scene.name == name)?.scene);

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.d == null || !scene.d.loaded) return false;
            var old = active;
            if (old == scene.d) return true;
            active = scene.d;
            Raise(() => activeSceneChanged?.Invoke(new Scene(old), scene));
            return true;
        }

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => Queue(name, mode, false);
        public static AsyncOperation LoadSceneAsync(string name) => Queue(name, LoadSceneMode.Single, true);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => Queue(name, mode, true);
        static AsyncOperation Queue(string name, LoadSceneMode mode, bool async)
        {
            int index = Headless.SceneIndex(name);
            if (index < 0)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new SceneOp { scene = new SceneData(name, index), mode = mode, async = async };
            ops.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string name) => UnloadSceneAsync(new Scene(loaded.FirstOrDefault(s => s.name == name)));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unlike Unity, which refuses to unload the last loaded scene, this stub queues the
            // unload of any loaded scene, so the loaded list can be left empty.
            if (scene.d == null || !scene.d.loaded || ops.Exists(o => o.unload && o.scene == scene.d)) return null;
            var op = new SceneOp { scene = scene.d, unload = true, async = true };
            ops.Add(op);
            return op;
        }

        // Scene that receives new root objects outside of a scene build.
        internal static SceneData TargetScene()
        {
            if (active == null)
            {
                active = new SceneData("Untitled", -1) { loaded = true };
                loaded.Add(active);
            }
            return active;
        }

        internal static void Reset()
        {
            foreach (var s in loaded) s.roots.Clear();
            loaded.Clear(); ops.Clear(); active = null;
            activeSceneChanged = null;
        }

        // Frame step: advances pending loads/unloads.
        internal static void Process()
        {
            foreach (var op in ops.ToArray())
            {
                if (!op.unload && op.async)
                {
                    op.ticks++;
                    op.prog = op.ticks == 1 ? 0.5f : 0.9f;
                    // Async loads finish on the third frame at the earliest, with progress fixed
                    // at 0.5 and then 0.9, rather than after real loading work as in Unity, though
                    // Unity also holds progress at 0.9 while allowSceneActivation is false.
                    if (op.ticks < 3 || !op.allowSceneActivation) continue;
                }
                ops.Remove(op);
                if (op.unload) { Unload(op.scene, true); op.Finish(); }
                else Load(op);
            }
        }

        static void Load(SceneOp op)
        {
            var s = op.scene;
            var old = active;
            if (op.mode == LoadSceneMode.Single) foreach (var l in loaded.ToArray()) Unload(l, false);
            RenderSettings.Reset();
            s.building = true;
            Engine.suspend++;
            var prevBuilding = Engine.building;
            Engine.building = s;
            try { Headless.Builder(s.name)?.Invoke(); }
            catch (Exception e) { Headless.LogException(e); }
            finally { Engine.building = prevBuilding; s.building = false; s.loaded = true; }
            loaded.Add(s);
            if (op.mode == LoadSceneMode.Single || active == null) active = s;
            Engine.Resume();
            op.Finish();
            if (active != old) Raise(() => activeSceneChanged?.Invoke(new Scene(old), new Scene(active)));
        }

        static void Unload(SceneData s, bool notify)
        {
            foreach (var g in s.roots.ToArray()) if (!g.destroyed) Engine.DestroyNow(g);
            s.roots.Clear(); s.loaded = false; s.unloaded = true;
            loaded.Remove(s);
            if (!notify) return;
            if (active == s)
            {
                active = loaded.FirstOrDefault();
                Raise(() => activeSceneChanged?.Invoke(new Scene(s), new Scene(active)));
            }
        }
        static void Raise(Action a) { try { a(); } catch (Exception e) { Headless.LogException(e); } }
    }
}
