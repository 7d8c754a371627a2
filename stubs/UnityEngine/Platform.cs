// Stand-in for UnityEngine's platform services: Application, Time, Input, Debug, PlayerPrefs, Resources, SystemInfo, WWW.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
  public enum SystemLanguage { English = 10, ChineseSimplified = 40, ChineseTraditional = 41 }

  public enum KeyCode { Escape = 27 }

  public static class Application
  {
    static string _persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

    /// <summary>Folder for save data (created on read); the player and tests may set it.</summary>
    public static string persistentDataPath
    {
      get { Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; }
      set { _persistentDataPath = value; }
    }

    /// <summary>The StreamingAssets folder next to the program.</summary>
    public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

    /// <summary>The device language (English unless a test sets it).</summary>
    public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

    /// <summary>True once Quit was called; the player ends its loop. PlayerLoop.Reset clears it.</summary>
    public static bool IsQuitting { get; internal set; }

    public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

    /// <summary>Writes PlayerPrefs and sets IsQuitting.</summary>
    public static void Quit()
    {
      PlayerPrefs.Save();
      IsQuitting = true;
    }
  }

  /// <summary>A fixed portrait phone screen.</summary>
  public static class Screen
  {
    public static int width { get { return 720; } }
    public static int height { get { return 1280; } }
  }

  /// <summary>Frame times, set by PlayerLoop.RunFrame.</summary>
  public static class Time
  {
    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    public static float time { get; internal set; }
    public static float timeScale { get; set; } = 1f;
  }

  /// <summary>Touch and key input, fed by the player for one frame at a time.</summary>
  public static class Input
  {
    static bool _tapPending, _tap;
    static Vector3 _tapPosition;
    static readonly HashSet<KeyCode> _pendingKeys = new HashSet<KeyCode>(), _keys = new HashSet<KeyCode>();

    public static Vector3 mousePosition { get; private set; }

    /// <summary>Next frame only: mousePosition = screenPosition and GetMouseButtonDown(0) is true.</summary>
    public static void Tap(Vector3 screenPosition)
    {
      _tapPending = true;
      _tapPosition = screenPosition;
    }

    /// <summary>Next frame only: GetKeyUp(key) is true.</summary>
    public static void PressKey(KeyCode key) { _pendingKeys.Add(key); }

    public static bool GetMouseButtonDown(int button) { return button == 0 && _tap; }
    public static bool GetKeyUp(KeyCode key) { return _keys.Contains(key); }

    internal static void BeginFrame()
    {
      if (_tapPending) { _tap = true; mousePosition = _tapPosition; _tapPending = false; }
      _keys.UnionWith(_pendingKeys);
      _pendingKeys.Clear();
    }

    internal static void EndFrame()
    {
      _tap = false;
      _keys.Clear();
    }

    internal static void Clear()
    {
      EndFrame();
      _tapPending = false;
      _pendingKeys.Clear();
      mousePosition = Vector3.zero;
    }
  }

  /// <summary>Log to the console.</summary>
  public static class Debug
  {
    public static void Log(object message) { Console.WriteLine(message); }
    public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
  }

  /// <summary>Key-value settings kept in PlayerPrefs.json under Application.persistentDataPath.</summary>
  public static class PlayerPrefs
  {
    static Dictionary<string, string> _values;
    static string _file;

    static Dictionary<string, string> Values
    {
      get
      {
        string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        if (_values == null || file != _file)
        {
          _file = file;
          _values = File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();
        }
        return _values;
      }
    }

    public static bool HasKey(string key) { return Values.ContainsKey(key); }

    public static string GetString(string key)
    {
      return Values.TryGetValue(key, out var v) && v.StartsWith("s:") ? v.Substring(2) : "";
    }

    public static void SetString(string key, string value) { Values[key] = "s:" + value; }

    public static float GetFloat(string key, float defaultValue)
    {
      return Values.TryGetValue(key, out var v) && v.StartsWith("f:") ? float.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
    }

    public static float GetFloat(string key) { return GetFloat(key, 0f); }

    public static void SetFloat(string key, float value) { Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); }

    public static void Save()
    {
      var values = Values;
      File.WriteAllText(_file, JsonSerializer.Serialize(values));
    }

    /// <summary>Drops the in-memory copy; the next read loads the file again.</summary>
    internal static void Forget() { _values = null; }
  }

  /// <summary>An image asset; here a blank placeholder known by its name.</summary>
  public class Sprite : Object { }

  /// <summary>Assets by path: sprites are placeholders named after the path; others come from Register.</summary>
  public static class Resources
  {
    static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

    /// <summary>Registers what Load(path) returns (a prefab GameObject, for example); Reset clears it.</summary>
    public static void Register(string path, Object asset) { _assets[path] = asset; }

    public static Object Load(string path) { return _assets.TryGetValue(path, out var a) ? a : null; }

    public static T Load<T>(string path) where T : Object
    {
      if (_assets.TryGetValue(path, out var a) && a is T t) return t;
      return typeof(T) == typeof(Sprite) ? (T)(Object)new Sprite { name = path } : null;
    }

    public static Object[] LoadAll(string path, Type systemTypeInstance)
    {
      return systemTypeInstance == typeof(Sprite) ? new Object[] { new Sprite { name = path } } : new Object[0];
    }

    public static void UnloadUnusedAssets() { }

    internal static void Clear() { _assets.Clear(); }
  }

  public static class SystemInfo
  {
    /// <summary>A stable id derived from the machine name.</summary>
    public static string deviceUniqueIdentifier
    {
      get
      {
        uint h = 2166136261;
        foreach (char c in Environment.MachineName) h = (h ^ c) * 16777619;
        return h.ToString("x8");
      }
    }
    public static string deviceModel { get { return "Desktop"; } }
    public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
  }

  public class WWW
  {
    /// <summary>URL-encodes, spaces as '+'.</summary>
    public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
  }
}
