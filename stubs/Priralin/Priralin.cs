// Stand-in for the maker's middleware library, namespace Priralin: settings files, the profiler,
// saved progress, the daily reward check and the debug menu.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Priralin
{
    public class ConfigFileContents
    {
        public Dictionary<string, string> values = new Dictionary<string, string>();
    }

    public static class ConfigFileParser
    {
        /// <summary>
        /// The key=value lines of the text resource; empty when there is none.
        /// </summary>
        public static ConfigFileContents ParseTextResource(string path, object defaults)
        {
            ConfigFileContents contents = new ConfigFileContents();
            string text = Content.LoadText(path);
            if (text != null)
            {
                foreach (string line in text.Split('\n'))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                    {
                        contents.values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }
            }
            return contents;
        }
    }

    /// <summary>
    /// Keeps the names of the open sections; nothing reads them.
    /// </summary>
    public static class Profiler
    {
        private static Stack<string> sections = new Stack<string>();

        public static void StartFrame()
        {
            sections.Clear();
        }

        public static void StartSection(string name)
        {
            sections.Push(name);
        }

        public static void EndSection()
        {
            if (sections.Count > 0)
            {
                sections.Pop();
            }
        }
    }

    public static class PersistentData
    {
        public static int GetInt(string key)
        {
            return PlayerPrefs.GetInt(key, 0);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }
    }

    /// <summary>
    /// The first start of a day is rewarded with the day index of an unbroken run of daily starts:
    /// 0 on the first day and after a missed day, one more on each next day.
    /// </summary>
    public static class DailyRewards
    {
        public delegate void GiveRewardCallback(int day);

        public static void StartCheck(GiveRewardCallback callback)
        {
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            string last = PlayerPrefs.GetString("DailyRewards_LastDay");
            if (last == today)
            {
                return;
            }
            int day = 0;
            if (last == DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"))
            {
                day = PlayerPrefs.GetInt("DailyRewards_Day", 0) + 1;
            }
            PlayerPrefs.SetString("DailyRewards_LastDay", today);
            PlayerPrefs.SetInt("DailyRewards_Day", day);
            callback(day);
        }
    }

    public static class DebugMenu
    {
        public delegate void OnMenuOption(out string buttonText, bool pressed);

        private static List<OnMenuOption> options = new List<OnMenuOption>();

        public static void AddMenuOption(OnMenuOption option, string category)
        {
            options.Add(option);
        }

        public static int Count
        {
            get { return options.Count; }
        }

        /// <summary>
        /// The option's button text; pressing it first runs its action.
        /// </summary>
        public static string Option(int index, bool pressed)
        {
            string text;
            options[index](out text, pressed);
            return text;
        }
    }
}
