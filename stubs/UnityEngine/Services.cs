// Stand-in for Unity's static services (Unity engine): Time, Input, Screen, Application, Debug, PlayerPrefs, Social.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float time { get; internal set; }

        public static float unscaledTime { get; internal set; }

        public static float timeScale { get; set; } = 1f;

        /// <summary>
        /// Fixed and read-only here, while Unity lets scripts set it.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;

        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
    }

    // The host feeds input: Press(key); the flag lasts one frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        public static void Press(KeyCode key) => keys.Add(key);

        internal static void EndFrame()
        {
            keys.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size here, while Unity reports the real screen or window.
        /// </summary>
        public static int width => 1080;

        public static int height => 1920;
    }

    public static class Application
    {
        public static string temporaryCachePath =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-cache")).FullName;

        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);

        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    // In memory only.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static void DeleteAll() => values.Clear();
    }

    // No sign-in service here: nobody is ever authenticated.
    public static class Social
    {
        public sealed class LocalUser
        {
            public bool authenticated => false;
        }

        public static LocalUser localUser { get; } = new LocalUser();

        public static void ShowAchievementsUI() => Console.WriteLine("Social: achievements UI (not signed in)");

        public static void ShowLeaderboardUI() => Console.WriteLine("Social: leaderboard UI (not signed in)");
    }
}
