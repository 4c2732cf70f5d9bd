// Stand-in for the Unity engine (headless): asset bundles in the stand-in's plain JSON bundle format and their load requests
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Video;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle b) { assetBundle = b; }
        public AssetBundle assetBundle { get; }
        /// <summary>
        /// Completes at once, unlike Unity, where the load runs over later frames. The bundle is
        /// already parsed inside LoadFromMemoryAsync before this request is returned, so isDone is
        /// already true and progress is 1.
        /// </summary>
        public override bool isDone => true;
        public override float progress => 1;
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object[] all) { allAssets = all; }
        public Object asset => allAssets.Length > 0 ? allAssets[0] : null;
        public Object[] allAssets { get; }
        /// <summary>
        /// This request is also already finished when it is returned, because LoadAllAssetsAsync
        /// builds every asset before making it. Unity finishes the request over later frames.
        /// </summary>
        public override bool isDone => true;
        public override float progress => 1;
    }

    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        JsonElement[] defs;
        Object[] assets;

        // Plain bytes: UTF-8 JSON {"assets":[...]}, the first asset being the main one.
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            AssetBundle b = null;
            try
            {
                using var doc = JsonDocument.Parse(binary);
                b = new AssetBundle { name = "", defs = doc.RootElement.GetProperty("assets").EnumerateArray().Select(e => e.Clone()).ToArray() };
                loaded.Add(b);
            }
            catch (Exception)
            {
                Debug.LogError("Failed to read data for the AssetBundle 'Memory'.");
            }
            return new AssetBundleCreateRequest(b);
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            if (assets == null)
            {
                // Non-GameObject assets first, so models can share the bundle's materials by name.
                assets = new Object[defs.Length];
                var mats = new Dictionary<string, Material>();
                for (int i = 0; i < defs.Length; i++) if (Str(defs[i], "type") != "GameObject") assets[i] = Make(defs[i], mats);
                for (int i = 0; i < defs.Length; i++) if (Str(defs[i], "type") == "GameObject") { var d = defs[i]; assets[i] = Headless.BuildAsset(() => Node(d, mats, null)); }
            }
            return new AssetBundleRequest(assets.Where(a => a != null).ToArray());
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects && assets != null) foreach (var a in assets) if (a != null) Destroy(a);
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var b in loaded.ToArray()) b.Unload(unloadAllObjects);
        }

        static string Str(JsonElement e, string key) => e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        static float Num(JsonElement e, string key) => e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : 0;
        static bool Flag(JsonElement e, string key) => e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.True;
        static float[] Arr(JsonElement e, string key) => e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().Select(x => x.GetSingle()).ToArray() : null;

        static Object Make(JsonElement e, Dictionary<string, Material> mats)
        {
            string name = Str(e, "name") ?? "";
            switch (Str(e, "type"))
            {
                case "Texture2D": return new Texture2D((int)Num(e, "width"), (int)Num(e, "height")) { name = name };
                case "VideoClip": return new VideoClip { name = name, width = (uint)Num(e, "width"), height = (uint)Num(e, "height"), length = Num(e, "length") };
                case "AudioClip": return new AudioClip { name = name, length = Num(e, "length") };
                case "RuntimeAnimatorController": return new RuntimeAnimatorController { name = name };
                case "Material":
                    var m = new Material((Shader)null) { name = name };
                    var c = Arr(e, "color");
                    if (c != null && c.Length >= 3) m.color = new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1);
                    return mats[name] = m;
                default: Debug.LogError("AssetBundle: unknown asset type " + Str(e, "type")); return null;
            }
        }

        static GameObject Node(JsonElement n, Dictionary<string, Material> mats, Transform parent)
        {
            var go = new GameObject(Str(n, "name") ?? "");
            var t = go.transform;
            if (parent != null) t.SetParent(parent, false);
            float[] p = Arr(n, "position"), r = Arr(n, "rotation"), s = Arr(n, "scale");
            if (p != null) t.localPosition = new Vector3(p[0], p[1], p[2]);
            if (r != null) t.localRotation = Quaternion.Euler(r[0], r[1], r[2]);
            if (s != null) t.localScale = new Vector3(s[0], s[1], s[2]);
            if (n.TryGetProperty("materials", out var ms) && ms.ValueKind == JsonValueKind.Array)
                go.AddComponent<MeshRenderer>().sharedMaterials = ms.EnumerateArray().Select(x => x.GetString())
                    .Select(nm => mats.TryGetValue(nm, out var m) ? m : mats[nm] = new Material((Shader)null) { name = nm }).ToArray();
            if (Flag(n, "collider")) go.AddComponent<BoxCollider>();
            if (Flag(n, "animator")) go.AddComponent<Animator>();
            if (n.TryGetProperty("components", out var cs) && cs.ValueKind == JsonValueKind.Array)
                foreach (var c in cs.EnumerateArray())
                {
                    // A type name, or {"type": name, field: value, ...} setting public or [SerializeField] fields.
                    string type = c.ValueKind == JsonValueKind.String ? c.GetString() : Str(c, "type");
                    var comp = go.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(type)).First(x => x != null));
                    if (c.ValueKind == JsonValueKind.Object)
                        foreach (var f in c.EnumerateObject().Where(f => f.Name != "type"))
                        {
                            var fi = comp.GetType().GetField(f.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                            if (fi == null || !fi.IsPublic && !fi.IsDefined(typeof(SerializeField))) { Debug.LogError($"AssetBundle: {type} has no field {f.Name}"); continue; }
                            object v = f.Value.ValueKind == JsonValueKind.String ? f.Value.GetString() : f.Value.ValueKind == JsonValueKind.Number ? f.Value.GetDouble() : f.Value.GetBoolean();
                            fi.SetValue(comp, Convert.ChangeType(v, fi.FieldType, CultureInfo.InvariantCulture));
                        }
                }
            if (n.TryGetProperty("children", out var ch) && ch.ValueKind == JsonValueKind.Array)
                foreach (var c in ch.EnumerateArray()) Node(c, mats, t);
            return go;
        }
    }
}
