// Stand-in for the Unity engine's runtime services: Time, Screen, Input (fed by the host),
// Application, Debug, PlayerPrefs (a plain text file), WWW (a real HTTP GET) and AndroidJavaClass
// (calls the C# class of that name in this assembly).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine;

public enum KeyCode { Escape = 27 }
public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

public static class Time
{
    static float scale = 1f;
    public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
    public static float fixedDeltaTime { get; set; } = 0.02f;
}

public static class Screen
{
    /// <summary>
    /// These are fixed, writable fields of 960 by 640 here, unlike Unity, where they are read-only
    /// and report the real display size.
    /// </summary>
    public static int width = 960;
    public static int height = 640;
}

public static class Input
{
    static bool held, down, up;
    internal static readonly HashSet<KeyCode> keysDown = new();
    public static Vector3 mousePosition { get; private set; }
    /// <summary>
    /// Only button 0, fed by the host through Set, is ever reported, and any other button gives
    /// false, unlike Unity, which tracks each mouse button.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && down;
    public static bool GetMouseButton(int button) => button == 0 && held;
    public static bool GetMouseButtonUp(int button) => button == 0 && up;
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    internal static void Set(Vector3 pos, bool nowHeld)
    {
        mousePosition = pos;
        if (nowHeld && !held) down = true;
        if (!nowHeld && held) up = true;
        held = nowHeld;
    }
    internal static void EndFrame() { down = up = false; keysDown.Clear(); }
    internal static void Reset() { EndFrame(); held = false; mousePosition = Vector3.zero; }
}

public static class Application
{
    /// <summary>
    /// Always Android in this stub, unlike Unity, which reports the platform the player actually
    /// runs on.
    /// </summary>
    public static RuntimePlatform platform { get; } = RuntimePlatform.Android;
    public static int targetFrameRate { get; set; } = -1;
    public static void LoadLevel(int index) => Engine.RequestLoad(index);
    public static void LoadLevel(string name) => Engine.RequestLoad(-1, name);
    /// <summary>
    /// Only prints the address to the console, unlike Unity, which opens it in the system's
    /// browser.
    /// </summary>
    public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
}

public static class Debug
{
    static string Text(object m) => m == null ? "Null" : Convert.ToString(m, CultureInfo.InvariantCulture);
    public static void Log(object message) => Console.WriteLine(Text(message));
    public static void LogError(object message) => Console.WriteLine(Text(message));
}

public static class PlayerPrefs
{
    static string path;
    static Dictionary<string, (string type, string value)> cache;

    // The file: GAME_PREFS from the environment, else game.prefs in the current directory.
    public static string Path
    {
        get
        {
            if (path != null) return path;
            var env = Environment.GetEnvironmentVariable("GAME_PREFS");
            return string.IsNullOrEmpty(env) ? "game.prefs" : env;
        }
        set { path = value; cache = null; }
    }

    internal static void ResetCache() => cache = null;

    static Dictionary<string, (string type, string value)> Data
    {
        get
        {
            if (cache != null) return cache;
            cache = new Dictionary<string, (string, string)>();
            if (File.Exists(Path))
                foreach (var line in File.ReadAllLines(Path))
                {
                    var parts = line.Split('\t');
                    if (parts.Length == 3) cache[Unescape(parts[0])] = (parts[1], Unescape(parts[2]));
                }
            return cache;
        }
    }

    static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
    static string Unescape(string s)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
            char c = s[++i];
            sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
        }
        return sb.ToString();
    }

    static bool TryGet(string key, string type, out string value)
    {
        value = null;
        if (!Data.TryGetValue(key, out var e) || e.type != type) return false;
        value = e.value; return true;
    }
    public static int GetInt(string key, int defaultValue = 0) => TryGet(key, "int", out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
    public static string GetString(string key) => TryGet(key, "string", out var v) ? v : "";
    public static void SetInt(string key, int value) => Data[key] = ("int", value.ToString(CultureInfo.InvariantCulture));
    public static void SetString(string key, string value) => Data[key] = ("string", value ?? "");
    public static bool HasKey(string key) => Data.ContainsKey(key);
    public static void Save()
    {
        var dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path));
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllLines(Path, Data.Select(e => Escape(e.Key) + "\t" + e.Value.type + "\t" + Escape(e.Value.value)));
    }
}

// A real HTTP GET in the background; the scripts' coroutines wait for isDone.
public class WWW
{
    static HttpClient client;
    static IWebProxy clientProxy;
    readonly Task task;
    string failure;
    byte[] data;
    Texture2D tex;
    public readonly string url;

    static HttpClient Client
    {
        get
        {
            var proxy = HttpClient.DefaultProxy;
            if (client == null || !ReferenceEquals(proxy, clientProxy))
            {
                client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
                clientProxy = proxy;
            }
            return client;
        }
    }

    public WWW(string url)
    {
        this.url = url;
        var http = Client;
        task = Task.Run(async () =>
        {
            try
            {
                using var response = await http.GetAsync(url);
                data = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { failure = e is TaskCanceledException ? "Request timeout" : e.Message; }
        });
    }

    public bool isDone => task.IsCompleted;
    public string error => isDone ? failure : null;
    public byte[] bytes => isDone && data != null ? data : new byte[0];
    public string text => Encoding.UTF8.GetString(bytes);
    public Texture2D texture
    {
        get
        {
            if (tex != null) return tex;
            var b = bytes;
            // No pixels are decoded: a PNG gives an empty texture with the width and height read
            // from its header, and any other data gives an 8 by 8 one, unlike Unity, which decodes
            // PNG and JPG data.
            bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
            tex = png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(8, 8);
            tex.name = url;
            return tex;
        }
    }
    static int BigEndian(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
}

// Calls the public static method of that name on the C# class with the given full name.
public class AndroidJavaClass
{
    readonly string className;
    readonly Type type;

    public AndroidJavaClass(string className)
    {
        this.className = className;
        type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
    }

    public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args ?? new object[0]);
    public T CallStatic<T>(string methodName, params object[] args)
    {
        var r = Invoke(methodName, args ?? new object[0]);
        if (r == null) return default;
        return r is T t ? t : (T)Convert.ChangeType(r, typeof(T), CultureInfo.InvariantCulture);
    }

    object Invoke(string methodName, object[] args)
    {
        var m = type?.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
        if (m == null) throw new InvalidOperationException("AndroidJavaClass: no static method " + methodName + " with " + args.Length + " arguments on " + className);
        var ps = m.GetParameters();
        var conv = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
            conv[i] = args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]) ? args[i] : Convert.ChangeType(args[i], ps[i].ParameterType, CultureInfo.InvariantCulture);
        try { return m.Invoke(null, conv); }
        catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); throw; }
    }
}
