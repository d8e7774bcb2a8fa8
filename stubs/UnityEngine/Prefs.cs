// Stand-in for the Unity engine API (not Unity's code): PlayerPrefs, Application, SystemInfo, Debug, Time, Input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only two languages here, where Unity's SystemLanguage has many, so any UI culture other than
    /// Russian reads as English.
    /// </summary>
    public enum SystemLanguage
    {
        English,
        Russian
    }

    public static class Application
    {
        // Env PERSISTENT_DATA_PATH, else a folder in the home directory; created when missing.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".card-game-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                return language == "ru" ? SystemLanguage.Russian : SystemLanguage.English;
            }
        }

        /// <summary>
        /// Only sets a flag for the host loop, where Unity ends the player (and ignores the call in
        /// the editor).
        /// </summary>
        public static void Quit() => Host.Engine.QuitRequested = true;
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get
            {
                string model = Environment.GetEnvironmentVariable("DEVICE_MODEL");
                return string.IsNullOrEmpty(model) ? Environment.MachineName : model;
            }
        }
    }

    // Kept as JSON in PlayerPrefs.txt in persistentDataPath, written at each change,
    // read again when persistentDataPath changes.
    public static class PlayerPrefs
    {
        private class Stored
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Stored stored;
        private static string loadedFile;

        private static Stored Load()
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (file != loadedFile)
            {
                loadedFile = file;
                stored = File.Exists(file) ? JsonSerializer.Deserialize<Stored>(File.ReadAllText(file)) : new Stored();
            }
            return stored;
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Load().Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Each Set writes the whole file to disk at once, whereas Unity writes PlayerPrefs on Save
        /// or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Load().Ints[key] = value;
            Save();
        }

        public static string GetString(string key)
        {
            string value;
            return Load().Strings.TryGetValue(key, out value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Load().Strings[key] = value ?? "";
            Save();
        }

        public static void Save()
        {
            Stored data = Load();
            File.WriteAllText(loadedFile, JsonSerializer.Serialize(data));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
    }
}
