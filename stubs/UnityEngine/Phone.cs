// Stand-in for the Unity engine's player on an Android phone: Time, Application, Screen, SystemInfo,
// QualitySettings, RenderSettings, AndroidJavaClass, Debug, PlayerPrefs (a file under
// Application.persistentDataPath), Resources and AssetBundle (placeholder files beside the program).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14
    }

    public static class Time
    {
        public static float timeScale = 1, fixedDeltaTime = .02f, maximumDeltaTime = 1 / 3f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            realtimeSinceStartup += dt;
            deltaTime = Math.Min(dt, maximumDeltaTime) * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = unscaledDeltaTime = 0;
        }
    }

    public static class Application
    {
        /// <summary>
        /// These are fixed values, where Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static int targetFrameRate = -1;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Boing");
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static float dpi = 420;
        public static Resolution currentResolution = new Resolution { width = 1080, height = 1920 };
        /// <summary>
        /// Only width and height are stored here. The fullscreen flag and the refresh rate are
        /// ignored, while Unity applies them as well.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => $"Android OS / API-{AndroidJavaClass.statics["android.os.Build$VERSION.SDK_INT"]} (stand-in)";
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class RenderSettings
    {
        public static bool fog = true;
    }

    public class AndroidJavaClass : IDisposable
    {
        public static readonly Dictionary<string, object> statics = new Dictionary<string, object> { ["android.os.Build$VERSION.SDK_INT"] = 30 };
        readonly string className;
        public AndroidJavaClass(string className) => this.className = className;
        /// <summary>
        /// The field is read from a static table and not from a Java class, so a name missing from
        /// the table throws KeyNotFoundException. Unity fetches the field through the Java side.
        /// </summary>
        public T GetStatic<T>(string fieldName) => (T)statics[className + "." + fieldName];
        public void Dispose()
        {
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild => false;
        /// <summary>
        /// Messages go to standard error, while Unity writes them to the player log.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string loadedFrom;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values()
        {
            if (loadedFrom == File) return values;
            loadedFrom = File;
            values = System.IO.File.Exists(File)
                ? System.IO.File.ReadAllLines(File).Select(l => l.Split('\t')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]))
                : new Dictionary<string, string>();
            return values;
        }

        public static bool HasKey(string key) => Values().ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values().TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => Values()[key] = value.ToString();
        public static float GetFloat(string key, float defaultValue = 0) => Values().TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetFloat(string key, float value) => Values()[key] = value.ToString(CultureInfo.InvariantCulture);
        public static string GetString(string key, string defaultValue = "") => Values().TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values()[key] = value;

        /// <summary>
        /// Values reach the file only when Save is called, while Unity also writes them when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, Values().Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Any type other than TextAsset gives an inactive placeholder GameObject instead of the
        /// real asset. A missing folder throws DirectoryNotFoundException, where Unity's Load
        /// returns null.
        /// </summary>
        public static T Load<T>(string path) where T : Object => (T)LoadFile(Directory.GetFiles(Path.Combine(Root, Path.GetDirectoryName(path)), Path.GetFileName(path) + ".*").FirstOrDefault(), typeof(T));

        public static Object[] LoadAll(string path) => Directory.GetFiles(Path.Combine(Root, path)).OrderBy(f => f).Select(f => LoadFile(f, typeof(GameObject))).ToArray();

        static Object LoadFile(string file, Type type)
        {
            if (file == null) return null;
            if (loaded.TryGetValue(file, out var asset) && asset) return asset;
            string name = Path.GetFileNameWithoutExtension(file);
            if (type == typeof(TextAsset)) asset = new TextAsset { name = name, text = System.IO.File.ReadAllText(file) };
            else
            {
                var placeholder = new GameObject(name);
                placeholder.SetActive(false);
                Object.DontDestroyOnLoad(placeholder);
                asset = placeholder;
            }
            return loaded[file] = asset;
        }
    }

    public class AssetBundle : Object
    {
        string[] scenePaths;

        public static AssetBundle LoadFromFile(string path) =>
            System.IO.File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path), scenePaths = System.IO.File.ReadAllLines(path).Where(l => l.Length > 0).ToArray() } : null;

        public string[] GetAllScenePaths() => scenePaths;
    }
}
