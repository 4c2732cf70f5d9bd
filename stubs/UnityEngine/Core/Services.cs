// Stand-in for the Unity engine (headless): Time, Screen, Application, SystemInfo, QualitySettings, Debug, Resources, attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static float dpi { get; internal set; } = 96f;
        public static bool fullScreen { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Rect safeArea => new Rect(0, 0, width, height);
        // the display's mode: a windowed SetResolution sizes the window alone
        public static Resolution currentResolution => new Resolution { width = fullScreen ? width : 1920, height = fullScreen ? height : 1080, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool fullscreen) => SetResolution(w, h, fullscreen, 0);
        /// <summary>
        /// The preferred refresh rate is ignored here, while Unity uses it when it picks the
        /// display mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate)
        {
            if (w > 0) width = w;
            if (h > 0) height = h;
            fullScreen = fullscreen;
        }
        internal static void Reset() { width = 1920; height = 1080; dpi = 96f; orientation = ScreenOrientation.LandscapeLeft; fullScreen = false; }
    }

    public static class Application
    {
        public static string dataPath => Headless.DataPath;
        public static string persistentDataPath => Headless.Dir(Headless.PersistentDataPath);
        public static string temporaryCachePath => Headless.Dir(Headless.TemporaryCachePath);
        public static string version => Headless.Version ?? "1.0.0";
        public static NetworkReachability internetReachability => Headless.Reachability;
        /// <summary>
        /// The platform is always reported as a Windows player, and isPlaying and isFocused are
        /// always true, whatever the host is.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// The URL is only recorded and echoed to standard error; no browser opens, unlike Unity.
        /// </summary>
        public static void OpenURL(string url)
        {
            Headless.OpenedUrls.Add(url);
            Console.Error.WriteLine("[OpenURL] " + url);
        }
        public static void Quit() => Engine.Quit();
        /// <summary>
        /// The exit code is dropped here, while Unity passes it to the process on exit.
        /// </summary>
        public static void Quit(int exitCode) => Engine.Quit();
    }

    public static class SystemInfo
    {
        public static string operatingSystem => "Windows 10 (10.0.0) 64bit";
        public static string deviceName => Environment.MachineName;
        // stable for this machine and user, as the device's id is
        public static string deviceUniqueIdentifier => Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
    }

    public static class QualitySettings
    {
        public static int level { get; private set; } = 2;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        /// <summary>
        /// The level is clamped to 0–5 and applyExpensiveChanges is ignored, while Unity's range
        /// follows the quality levels the project defines.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = Mathf.Clamp(index, 0, 5);
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(LogType type, object message);
    }

    public static class Debug
    {
        sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
            public void Log(LogType type, object message)
            {
                if (!logEnabled) return;
                Console.Error.WriteLine(type == LogType.Log ? ToText(message) : $"[{type}] {ToText(message)}");
            }
        }
        public static ILogger unityLogger { get; } = new Logger();
        static string ToText(object o) => o is null ? "Null" : o is Object u && Object.Dead(u) ? "null" : o.ToString();
        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => unityLogger.Log(LogType.Exception, e);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        /// <summary>
        /// Both DrawLine overloads do nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
        public string text { get { var s = System.Text.Encoding.UTF8.GetString(data); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; } }
        public override string ToString() => text;
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            if (Headless.resources.TryGetValue(path, out var o) && !Object.Dead(o)) return o;
            // Assets are found only through RegisterResource or as .txt, .json or .bytes files
            // under these two folders and come back as TextAsset, while Unity loads any asset type
            // built into the player.
            foreach (var dir in new[] { Path.Combine(Headless.DataPath, "Resources"), Path.Combine(AppContext.BaseDirectory, "Resources") })
                foreach (var ext in new[] { ".txt", ".json", ".bytes" })
                {
                    var f = Path.Combine(dir, path + ext);
                    if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f), Path.GetFileName(path));
                }
            return null;
        }
        public static Object Load(string path, Type type) { var o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
        /// <summary>
        /// The operation completes at once and frees nothing, unlike Unity, which unloads assets no
        /// longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }

    // Android-only Java bridge (LoginController calls it on Android only); unavailable on this host.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) => throw new NotSupportedException("AndroidJavaObject is Android-only");
        internal AndroidJavaObject() { }
        public T Call<T>(string methodName, params object[] args) => throw new NotSupportedException("AndroidJavaObject is Android-only");
        public T Get<T>(string fieldName) => throw new NotSupportedException("AndroidJavaObject is Android-only");
        public T GetStatic<T>(string fieldName) => throw new NotSupportedException("AndroidJavaObject is Android-only");
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) => throw new NotSupportedException("AndroidJavaClass is Android-only");
    }
}
