// Plain stand-in for the Unity engine's static services (Time, Input, Application, LayerMask, Resources, JsonUtility,
// PlayerPrefs, Debug, SystemInfo). Unity itself is not rebuilt: only the members that the scripts call, doing the work
// they rely on; Host.cs feeds them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Scales deltaTime, coroutine waits, Invoke and tweens; 0 freezes them.
        /// </summary>
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Touch[] touches { get; internal set; } = new Touch[0];

        /// <summary>
        /// Follows the first touch and keeps its last position.
        /// </summary>
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>
        /// The game's build target.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get { return Host.reachability; } }
        public static string dataPath { get { return Path.Combine(Host.RepoRoot, "Assets").Replace('\\', '/'); } }
        public static string persistentDataPath { get { return Host.prefsFolder.Replace('\\', '/'); } }
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Alliance", "Enemy", "AllianceObject", "EnemyObject", "Dead" };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(names, layerName);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// A prefab that the player registered under the path, else the TextAsset Assets/Resources/path.json.
        /// </summary>
        public static Object Load(string path)
        {
            foreach (KeyValuePair<string, GameObject> p in Host.prefabs)
            {
                if (p.Key == path)
                {
                    return p.Value;
                }
            }
            string file = Path.Combine(Host.RepoRoot, "Assets", "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            TextAsset asset = new TextAsset(File.ReadAllText(file));
            asset.name = Path.GetFileName(path);
            return asset;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> found = new List<Object>();
            foreach (KeyValuePair<string, GameObject> p in Host.prefabs)
            {
                // Only prefabs registered with the host can match; no files under Assets/Resources
                // are read, while Unity's LoadAll also returns assets stored in that folder.
                if (p.Key.StartsWith(path + "/") && systemTypeInstance.IsInstanceOfType(p.Value))
                {
                    found.Add(p.Value);
                }
            }
            return found.ToArray();
        }
    }

    /// <summary>
    /// Hands on to Newtonsoft.Json with Unity's rule: the fields Unity serializes, no properties.
    /// </summary>
    public static class JsonUtility
    {
        sealed class FieldsOnly : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                List<JsonProperty> list = new List<JsonProperty>();
                foreach (FieldInfo f in Cloner.SerializedFields(type))
                {
                    JsonProperty p = CreateProperty(f, memberSerialization);
                    p.Readable = true;
                    p.Writable = true;
                    list.Add(p);
                }
                return list;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }
    }

    /// <summary>
    /// Writes through to prefs.json in Application.persistentDataPath.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static string File { get { return Path.Combine(Host.prefsFolder, "prefs.json"); } }

        internal static void Load()
        {
            values = System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>();
        }

        static void Set(string key, object value)
        {
            values[key] = value;
            Directory.CreateDirectory(Host.prefsFolder);
            // Each Set rewrites the whole file at once, while Unity keeps changes in memory until
            // PlayerPrefs.Save or a normal quit.
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out object v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static string GetString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
            if (System.IO.File.Exists(File))
            {
                System.IO.File.Delete(File);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.log.WriteLine(message);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "device-" + Environment.MachineName; } }
    }
}
