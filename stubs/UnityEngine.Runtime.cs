// Stand-in for the Unity engine: Time, Debug, Application, Screen, PlayerPrefs, Resources, Input, Camera.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine;

/// <summary>Advanced by Engine.Step: deltaTime = Engine.FrameTime * timeScale.</summary>
public static class Time
{
    /// <summary>
    /// Time is simulated: now grows by Engine.FrameTime times timeScale on each Advance and
    /// unscaledNow by FrameTime alone, never from the wall clock as Unity's Time does.
    /// </summary>
    internal static double now, unscaledNow;

    public static float time => (float)now;
    public static float unscaledTime => (float)unscaledNow;
    public static float deltaTime { get; private set; } = Engine.FrameTime;
    public static float unscaledDeltaTime => Engine.FrameTime;
    public static float timeScale { get; set; } = 1f;
    public static int frameCount { get; private set; }

    internal static void Advance()
    {
        frameCount++;
        deltaTime = Engine.FrameTime * timeScale;
        now += deltaTime;
        unscaledNow += Engine.FrameTime;
    }

    internal static void ResetAll()
    {
        now = unscaledNow = 0;
        frameCount = 0;
        timeScale = 1f;
        deltaTime = Engine.FrameTime;
    }
}

/// <summary>Silent unless Output is set.</summary>
public static class Debug
{
    public static TextWriter Output { get; set; }

    public static void Log(object message) => Output?.WriteLine(message);

    public static void LogError(object message) => Output?.WriteLine("Error: " + message);

    public static void LogException(Exception exception) => Output?.WriteLine("Exception: " + exception);
}

public static class Application
{
    /// <summary>Set by the host; Engine.Reset keeps it.</summary>
    public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "save");
    public static int targetFrameRate { get; set; } = -1;
    public static bool isPlaying => true;
}

public static class SleepTimeout
{
    public const int NeverSleep = -1, SystemSetting = -2;
}

public static class Screen
{
    public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
}

/// <summary>Kept in persistentDataPath/PlayerPrefs.txt, one "key TAB type TAB value" a line; read on first use, written by Save.</summary>
public static class PlayerPrefs
{
    static Dictionary<string, object> cache;

    static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

    static Dictionary<string, object> Prefs
    {
        get
        {
            if (cache == null)
            {
                cache = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (var p in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                    {
                        string v = Regex.Unescape(p[2]);
                        cache[Regex.Unescape(p[0])] = p[1] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                            : p[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : v;
                    }
                }
            }
            return cache;
        }
    }

    public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

    public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;

    public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

    public static void SetInt(string key, int value) => Prefs[key] = value;

    public static void SetFloat(string key, float value) => Prefs[key] = value;

    public static void SetString(string key, string value) => Prefs[key] = value;

    public static bool HasKey(string key) => Prefs.ContainsKey(key);

    public static void DeleteKey(string key) => Prefs.Remove(key);

    public static void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(FilePath, Prefs.Select(kv => Regex.Escape(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s")
            + "\t" + Regex.Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
    }

    internal static void ResetAll() => cache = null;
}

public static class Resources
{
    /// <summary>Finds nothing.</summary>
    public static T[] LoadAll<T>(string path) where T : Object => Array.Empty<T>();
}

public static class Input
{
    /// <summary>Set by the host.</summary>
    public static Vector3 mousePosition { get; set; }
}

public class Camera : Behaviour
{
    /// <summary>
    /// Unity's Camera.main returns the first enabled camera tagged MainCamera; here neither the tag
    /// nor the enabled flag is checked, so any Camera on an active object qualifies.
    /// </summary>
    static Camera found;

    /// <summary>The first Camera on an active object (kept while it stays so).</summary>
    public static Camera main => found && found.gameObject.activeInHierarchy ? found : found = Object.FindObjectOfType<Camera>();

    /// <summary>Screen x, y are taken as world x, y; z is the camera's z plus the given depth.</summary>
    public Vector3 ScreenToWorldPoint(Vector3 position) => new Vector3(position.x, position.y, transform.position.z + position.z);
}
