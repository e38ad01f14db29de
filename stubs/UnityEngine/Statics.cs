// Stand-in for the Unity engine (UnityEngine.dll): time, screen, input, saved preferences, resources,
// logging and the application, as the game's scripts use them. The player loop (Player.cs) sets them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime = 1f / 60f;
        public static int frameCount;
    }

    public static class Screen
    {
        private static int m_Width = 1024;
        private static int m_Height = 768;

        public static int width
        {
            get { return m_Width; }
        }

        public static int height
        {
            get { return m_Height; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public enum KeyCode
    {
        A,
        B,
        Escape
    }

    /// <summary>
    /// The mouse and keys of this frame. Positions are pixels from the bottom left, as in Unity.
    /// </summary>
    public static class Input
    {
        internal static Vector2 mouse;
        internal static bool held;
        internal static bool wasHeld;
        internal static List<KeyCode> keysDown = new List<KeyCode>();

        public static Vector3 mousePosition
        {
            get { return new Vector3(mouse.x, Screen.height - mouse.y, 0); }
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && held && !wasHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !held && wasHeld;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }
    }

    /// <summary>
    /// Values kept by key. With a file they are read from it at the start and written back on every
    /// change; without one they live in memory only.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values = new Dictionary<string, object>();
        private static string path;

        internal static void Open(string file)
        {
            values = new Dictionary<string, object>();
            path = file;
            if (path == null || !File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length < 3)
                {
                    continue;
                }
                string value = Uri.UnescapeDataString(parts[2]);
                if (parts[0] == "i")
                {
                    values[parts[1]] = int.Parse(value, CultureInfo.InvariantCulture);
                }
                else if (parts[0] == "f")
                {
                    values[parts[1]] = float.Parse(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    values[parts[1]] = value;
                }
            }
        }

        public static void Save()
        {
            if (path == null)
            {
                return;
            }
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string type = pair.Value is int ? "i" : (pair.Value is float ? "f" : "s");
                string value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                lines.Add(type + "\t" + pair.Key + "\t" + Uri.EscapeDataString(value));
            }
            File.WriteAllLines(path, lines);
        }

        private static void Set(string key, object value)
        {
            values[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }
    }

    /// <summary>
    /// Loads from the Resources folder beside the program, whatever a file's extension: pictures
    /// give a Texture, sounds an AudioClip, anything else a TextAsset; null when there is no file.
    /// </summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(full))
                {
                    continue;
                }
                Object asset;
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".png" || ext == ".jpg")
                {
                    asset = new Texture();
                }
                else if (ext == ".wav" || ext == ".ogg" || ext == ".mp3")
                {
                    asset = new AudioClip();
                }
                else
                {
                    TextAsset text = new TextAsset();
                    text.text = File.ReadAllText(file);
                    asset = text;
                }
                asset.name = Path.GetFileName(full);
                return asset;
            }
            return null;
        }

        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }

    public static class Application
    {
        public static int targetFrameRate;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static void Quit()
        {
            Player.quit = true;
        }
    }

    /// <summary>
    /// There is no renderer: drawing does nothing.
    /// </summary>
    public static class GUI
    {
        public static Color color = Color.white;

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }
}
