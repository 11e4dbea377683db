/*
 * Stand-in for the engine's rendering types: textures that keep their pixels (always readable, so
 * tests can look at them), shaders by name, materials holding their property values, renderers,
 * lights, the camera with a 1920x1080 (16:9) perspective projection, render settings and the screen.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
public enum FilterMode { Point, Bilinear, Trilinear }
public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
public enum LightType { Spot, Directional, Point, Area }

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
    public FilterMode filterMode = FilterMode.Bilinear;
    public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
    public int anisoLevel = 1;
}

public class Texture2D : Texture
{
    public TextureFormat format { get; }
    readonly Color32[] px;
    static Texture2D white, black;

    public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
    {
        this.width = width; this.height = height; format = textureFormat;
        px = new Color32[width * height];
        for (int i = 0; i < px.Length; i++) px[i] = Fit(new Color32(0, 0, 0, 255));
    }

    public static Texture2D whiteTexture => white != null ? white : (white = Filled(new Color32(255, 255, 255, 255)));
    public static Texture2D blackTexture => black != null ? black : (black = Filled(new Color32(0, 0, 0, 0)));
    static Texture2D Filled(Color32 c)
    {
        var t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        for (int i = 0; i < t.px.Length; i++) t.px[i] = c;
        return t;
    }

    // What the format keeps: Alpha8 only alpha (read back as white), RGB24 no alpha.
    Color32 Fit(Color32 c) => format == TextureFormat.Alpha8 ? new Color32(255, 255, 255, c.a)
        : format == TextureFormat.RGB24 ? new Color32(c.r, c.g, c.b, 255) : c;
    static Color32 To32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
    static byte B(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
    static Color ToF(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

    int Index(int x, int y)
    {
        if (wrapMode == TextureWrapMode.Repeat) { x = (x % width + width) % width; y = (y % height + height) % height; }
        else { x = Math.Clamp(x, 0, width - 1); y = Math.Clamp(y, 0, height - 1); }
        return y * width + x;
    }

    public void SetPixels32(Color32[] colors) { for (int i = 0; i < px.Length && i < colors.Length; i++) px[i] = Fit(colors[i]); }
    public Color32[] GetPixels32() => (Color32[])px.Clone();
    public void SetPixels(Color[] colors) { for (int i = 0; i < px.Length && i < colors.Length; i++) px[i] = Fit(To32(colors[i])); }
    public Color[] GetPixels() => Array.ConvertAll(px, ToF);
    public void SetPixel(int x, int y, Color color) => px[Index(x, y)] = Fit(To32(color));
    public Color GetPixel(int x, int y) => ToF(px[Index(x, y)]);
    /// <summary>Nothing to upload; the pixels stay readable whatever makeNoLongerReadable says.</summary>
    public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
}

public class Shader : Object
{
    static readonly Dictionary<string, Shader> byName = new();
    public static Shader Find(string name) =>
        byName.TryGetValue(name, out Shader s) && s != null ? s : (byName[name] = new Shader { name = name });
}

/// <summary>Keeps every property value and keyword set on it.</summary>
public class Material : Object
{
    public Shader shader;
    readonly Dictionary<string, object> props = new();
    readonly HashSet<string> keywords = new();

    public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; props["_Color"] = new Color(1f, 1f, 1f, 1f); }
    public Material(Material source)
    {
        shader = source.shader; name = source.name;
        props = new Dictionary<string, object>(source.props); keywords = new HashSet<string>(source.keywords);
    }

    public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    public Texture mainTexture { get => props.TryGetValue("_MainTex", out object t) ? t as Texture : null; set => props["_MainTex"] = value; }
    public void SetColor(string name, Color value) => props[name] = value;
    public Color GetColor(string name) => props.TryGetValue(name, out object v) && v is Color c ? c : default;
    public void SetFloat(string name, float value) => props[name] = value;
    public float GetFloat(string name) => props.TryGetValue(name, out object v) && v is float f ? f : 0f;
    public bool HasProperty(string name) => props.ContainsKey(name);
    public void EnableKeyword(string keyword) => keywords.Add(keyword);
    public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
}

public class Renderer : Component
{
    public bool enabled = true;
    Material[] shared = new Material[0];
    bool instanced;

    public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set { shared = new[] { value }; instanced = false; } }
    public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = (Material[])value.Clone(); instanced = false; } }
    /// <summary>Like the engine: the first read gives this renderer its own copies of the shared materials.</summary>
    public Material[] materials
    {
        get
        {
            if (!instanced) { shared = Array.ConvertAll(shared, m => m != null ? new Material(m) : null); instanced = true; }
            return (Material[])shared.Clone();
        }
        set { shared = (Material[])value.Clone(); instanced = true; }
    }
    public Material material { get { Material[] m = materials; return m.Length > 0 ? m[0] : null; } set => materials = new[] { value }; }
    /// <summary>World box of the unit mesh: centred on the transform, sized by its lossy scale.</summary>
    public Bounds bounds
    {
        get { Vector3 s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))); }
    }
}

public class MeshRenderer : Renderer { }

public class Light : Behaviour
{
    public LightType type = LightType.Point;
    public float intensity = 1f, range = 10f, spotAngle = 30f;
    public Color color = new Color(1f, 1f, 1f, 1f);
}

public class Camera : Behaviour
{
    public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
    public int cullingMask = -1;
    public int pixelWidth => 1920;
    public int pixelHeight => 1080;
    public float aspect => 16f / 9f;

    /// <summary>The first enabled camera on an active GameObject tagged "MainCamera", else null.</summary>
    public static Camera main
    {
        get
        {
            foreach (Camera c in FindObjectsByType<Camera>(FindObjectsSortMode.None))
                if (c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
            return null;
        }
    }

    float TanHalf => (float)Math.Tan(fieldOfView * Math.PI / 360.0);

    /// <summary>x, y in 0..1 across the view (0,0 bottom left), z the depth in world units along forward.</summary>
    public Vector3 WorldToViewportPoint(Vector3 position)
    {
        Vector3 v = transform.InverseTransformDirection(position - transform.position);
        float t = TanHalf;
        return new Vector3(0.5f + 0.5f * v.x / (v.z * t * aspect), 0.5f + 0.5f * v.y / (v.z * t), v.z);
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 v = WorldToViewportPoint(position);
        return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
    }

    public Vector3 ViewportToWorldPoint(Vector3 position)
    {
        float t = TanHalf, z = position.z;
        var local = new Vector3((position.x - 0.5f) * 2f * t * aspect * z, (position.y - 0.5f) * 2f * t * z, z);
        return transform.position + transform.TransformDirection(local);
    }
}

public static class RenderSettings
{
    public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f), fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public static bool fog;
    public static float fogStartDistance, fogEndDistance = 300f, fogDensity = 0.01f, ambientIntensity = 1f;
}

public static class Screen
{
    public static int width => 1920;
    public static int height => 1080;
}
