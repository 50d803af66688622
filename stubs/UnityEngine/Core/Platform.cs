// Stand-in for the Unity engine: application, screen, input, logging, PlayerPrefs, Resources and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // Comes from this environment variable or from a PersistentData folder beside the
                // program, and the folder is created on every read; Unity gives a folder chosen
                // per platform.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            // Only sets the host flag and broadcasts OnApplicationQuit, once; it does not end the
            // program as Unity's Quit does.
            if (EngineHost.QuitRequested) return;
            EngineHost.QuitRequested = true;
            Engine.Broadcast("OnApplicationQuit", null);
        }

        /// <summary>
        /// Only logs the address, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    // A 1080 x 1920 phone; SetResolution changes the render size, not the physical one.
    public static class Screen
    {
        internal const float PhysicalWidth = 1080f, PhysicalHeight = 1920f;

        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi => 420f;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Gizmos
    {
        /// <summary>
        /// Does nothing here, while Unity draws the icon in the Scene view.
        /// </summary>
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        Escape = 27,
        UpArrow = 273,
        DownArrow = 274
    }

    // Fed by the host in physical pixels, reported in the current resolution's pixels; what is fed shows
    // for the next frame only (the mouse position stays).
    public static class Input
    {
        private static Vector3 position;
        private static Vector3 fedPosition;
        private static bool click, fedClick;
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), fedKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition => new Vector3(position.x * Screen.width / Screen.PhysicalWidth, position.y * Screen.height / Screen.PhysicalHeight);
        /// <summary>
        /// Only button 0 ever reports a press here, while Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && click;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        internal static void Feed(Vector2 screenPosition)
        {
            fedPosition = screenPosition;
            fedClick = true;
        }

        internal static void Feed(KeyCode key) => fedKeys.Add(key);
        internal static void Press() => fedClick = true;

        internal static void BeginFrame()
        {
            position = fedPosition;
            click = fedClick;
            fedClick = false;
            keys.Clear();
            keys.UnionWith(fedKeys);
            fedKeys.Clear();
        }

        internal static void Reset()
        {
            fedPosition = Vector3.zero;
            fedClick = false;
            fedKeys.Clear();
            BeginFrame();
        }
    }

    // Kept in PlayerPrefs.json in the persistent data folder, written on every change.
    public static class PlayerPrefs
    {
        internal sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        internal static Store data;
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals };

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        private static Store Data => data ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), Options) : new Store();

        public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.Floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);

        public static void SetInt(string key, int value) { Remove(key); Data.Ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.Floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.Strings[key] = value; Save(); }

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            data = new Store();
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, Options));

        private static void Remove(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text => new StreamReader(new MemoryStream(data)).ReadToEnd();
        public override string ToString() => text;
    }

    // Loads from EngineHost.ResourcesRoot: TextAsset from .json/.txt/.bytes, a ScriptableObject from .json
    // through JsonUtility, any other asset kind as a blank placeholder.
    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        /// <summary>
        /// The untyped Load finds only text assets here, while Unity's returns an asset of any
        /// type.
        /// </summary>
        public static Object Load(string path) => Load(path, typeof(TextAsset));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // Loads at once during the call and only sets readyFrame to the next frame, while
            // Unity loads in the background.
            return new ResourceRequest { loaded = Load<T>(path), readyFrame = Time.frameCount + 1 };
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach ((string, Type) key in new List<(string, Type)>(cache.Keys))
            {
                if (ReferenceEquals(cache[key], assetToUnload)) cache.Remove(key);
            }
        }

        internal static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out Object found)) return found;
            string file = Path.Combine(EngineHost.ResourcesRoot, path);
            Object asset = null;
            if (type == typeof(TextAsset))
            {
                foreach (string ext in new[] { ".json", ".txt", ".bytes" })
                {
                    if (File.Exists(file + ext)) { asset = new TextAsset(File.ReadAllBytes(file + ext)); break; }
                }
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (File.Exists(file + ".json"))
                {
                    asset = ScriptableObject.CreateInstance(type);
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), asset);
                }
            }
            else if (!typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
            {
                // GameObject and Component types skip every branch and come back as null, while
                // Unity would load a prefab.
                asset = (Object)Activator.CreateInstance(type, true);
            }
            if ((object)asset == null) return null;
            asset.name = Path.GetFileName(path);
            cache[(path, type)] = asset;
            return asset;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute { }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute(float height) { }
    }
}
