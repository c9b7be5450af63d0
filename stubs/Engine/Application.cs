// Stands in for the Unity engine: Application, PlayerPrefs (a file under persistentDataPath), SystemInfo and Debug
// (standard output). Quit never ends the process: it sets EngineHost.QuitRequested.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static partial class Application
    {
        public static string persistentDataPath => EngineHost.s_dataPath;

        public static void Quit()
        {
            EngineHost.Quit();
        }

        public static void OpenURL(string url)
        {
            // Unity opens the URL in the system browser, but here nothing opens: the URL is only
            // logged and added to EngineHost.OpenedUrls.
            Debug.Log("OpenURL: " + url);
            EngineHost.OpenedUrls.Add(url);
        }
    }

    public static partial class PlayerPrefs
    {
        private static Dictionary<string, string> s_values;
        private static string s_file;

        private static Dictionary<string, string> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_values == null || s_file != file)
                {
                    s_file = file;
                    s_values = File.Exists(file)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return s_values;
            }
        }

        internal static void Forget()
        {
            s_values = null;
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void SetString(string key, string value) => Set(key, "s" + value);
        public static void SetInt(string key, int value) => Set(key, "i" + value.ToString(CultureInfo.InvariantCulture));

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            var v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static void Save()
        {
            var values = Values;
            Directory.CreateDirectory(Path.GetDirectoryName(s_file));
            File.WriteAllText(s_file, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        private static void Set(string key, string typedValue)
        {
            Values[key] = typedValue;
            // Each change writes the whole file at once, whereas Unity keeps PlayerPrefs changes
            // in memory until Save or quit.
            Save();
        }

        private static string Get(string key, char type)
        {
            return Values.TryGetValue(key, out var v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;
        }
    }

    public static partial class SystemInfo
    {
        // Stable per persistentDataPath: made once and kept in a file there.
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "device_id");
                if (!File.Exists(file))
                {
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static partial class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);

        private static void Write(string prefix, object message)
        {
            var line = prefix + (message?.ToString() ?? "Null");
            lock (EngineHost.LogLines)
            {
                Console.WriteLine(line);
                EngineHost.LogLines.Add(line);
                if (EngineHost.LogLines.Count > 2000)
                {
                    EngineHost.LogLines.RemoveRange(0, 1000);
                }
            }
        }
    }
}
