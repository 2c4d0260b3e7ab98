// Stand-in for the Unity engine's assets and drawing/audio components: Sprite, Texture2D, AudioClip,
// TextAsset, Resources (files in a Resources folder beside the program), renderers, GUIText,
// AudioSource and the orthographic Camera. Values are kept; nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public enum FilterMode { Point = 0, Bilinear = 1 }

public class Texture2D : Object
{
    public int width { get; }
    public int height { get; }
    public FilterMode filterMode = FilterMode.Bilinear;
    public Texture2D(int width, int height) { this.width = width; this.height = height; name = ""; }
}

public class Sprite : Object
{
    public Bounds bounds { get; private set; }
    public Sprite(string name, Bounds bounds) { this.name = name; this.bounds = bounds; }
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
    {
        var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
        var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0);
        return new Sprite(texture?.name ?? "", new Bounds(center, size));
    }
}

public class AudioClip : Object
{
    public AudioClip(string name) { this.name = name; }
}

public class TextAsset : Object
{
    public string text { get; }
    public TextAsset(string text, string name) { this.text = text; this.name = name; }
}

public static class Resources
{
    static readonly Dictionary<string, Object> cache = new();
    internal static void ClearCache() => cache.Clear();
    public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

    public static Object Load(string path) => Load(path, typeof(Object));
    public static Object Load(string path, Type type)
    {
        path = path.Replace('\\', '/');
        if (!cache.TryGetValue(path, out var asset))
        {
            asset = Read(path);
            if (asset == null) return null;
            cache[path] = asset;
        }
        return type == null || type.IsInstanceOfType(asset) ? asset : null;
    }

    static Object Read(string path)
    {
        var file = Path.Combine(Folder, path);
        if (File.Exists(file + ".xml")) return new TextAsset(File.ReadAllText(file + ".xml"), path);
        if (File.Exists(file + ".wav")) return new AudioClip(path);
        if (!File.Exists(file + ".png")) return null;
        var b = File.ReadAllBytes(file + ".png");
        bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
        int w = png ? (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19] : 0, h = png ? (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23] : 0;
        return Sprite.Create(new Texture2D(w, h) { name = path }, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Does nothing in this stub, where Unity's version frees assets that nothing references and
    /// returns an AsyncOperation.
    /// </summary>
    public static void UnloadUnusedAssets() { }
}

public class Renderer : Component
{
    public bool enabled = true;
    public int sortingOrder;
    public int sortingLayerID;
}

public class SpriteRenderer : Renderer
{
    public Sprite sprite;
    public Color color = new Color(1, 1, 1, 1);
}

public class GUIText : Behaviour
{
    public string text = "";
    public int fontSize;
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1f;
    public bool loop;
    public float time;
    public bool isPlaying { get; private set; }
    /// <summary>
    /// isPlaying stays true after Play until Stop. In Unity, a clip that does not loop stops at its
    /// end.
    /// </summary>
    public void Play() { isPlaying = clip != null; }
    public void Stop() { isPlaying = false; time = 0; }
}

public class Camera : Behaviour
{
    public float orthographicSize = 5f;

    // The first active camera tagged MainCamera, else the first active camera.
    public static Camera main
    {
        get
        {
            var live = Engine.cameras.Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy);
            // Falls back to any active camera when none is tagged MainCamera, where Unity's
            // Camera.main gives null.
            return live.FirstOrDefault(c => c.tag == "MainCamera") ?? live.FirstOrDefault();
        }
    }

    public Vector3 ScreenToWorldPoint(Vector3 p)
    {
        // Treats every camera as unrotated and orthographic, unlike Unity, which also handles
        // rotation and perspective.
        float unit = orthographicSize / (Screen.height / 2f);
        var c = transform.position;
        return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
    }
}
