/*
 * Stand-in for the engine's rendering types: textures that keep their pixels, shaders by name,
 * materials holding their property values, renderers, lights, the camera and render settings.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// SetPixels32 copies only as many colours as both the texture and the array hold, so a short or
/// long array raises no error here.
/// </summary>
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
}

public class Texture2D : Texture
{
    public TextureFormat format { get; }
    readonly Color32[] px;
    static Texture2D white;

    /// <summary>
    /// mipChain is ignored, so no mip levels are made. Unity builds a mip chain when it is true.
    /// </summary>
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
    {
        this.width = width; this.height = height; format = textureFormat;
        px = new Color32[width * height];
        for (int i = 0; i < px.Length; i++) px[i] = Fit(new Color32(0, 0, 0, 255));
    }

    public static Texture2D whiteTexture => white != null ? white : (white = Filled(new Color32(255, 255, 255, 255)));
    static Texture2D Filled(Color32 c)
    {
        var t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        for (int i = 0; i < t.px.Length; i++) t.px[i] = c;
        return t;
    }

    // What the format keeps: Alpha8 only alpha (with white), RGB24 no alpha.
    Color32 Fit(Color32 c) => format == TextureFormat.Alpha8 ? new Color32(255, 255, 255, c.a)
        : format == TextureFormat.RGB24 ? new Color32(c.r, c.g, c.b, 255) : c;

    public void SetPixels32(Color32[] colors) { for (int i = 0; i < px.Length && i < colors.Length; i++) px[i] = Fit(colors[i]); }
    /// <summary>Nothing to upload; the pixels stay readable whatever makeNoLongerReadable says.</summary>
    public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
}

public class Shader : Object
{
    static readonly Dictionary<string, Shader> byName = new();
    /// <summary>
    /// Any name gives a shader here, made on the first request and cached. Unity's Shader.Find
    /// returns null for a shader it cannot find.
    /// </summary>
    public static Shader Find(string name) =>
        byName.TryGetValue(name, out Shader s) && s != null ? s : (byName[name] = new Shader { name = name });
}

/// <summary>Keeps every property value set on it.</summary>
public class Material : Object
{
    public Shader shader;
    readonly Dictionary<string, object> props = new();

    public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; props["_Color"] = new Color(1f, 1f, 1f, 1f); }
    public Material(Material source)
    {
        shader = source.shader; name = source.name;
        props = new Dictionary<string, object>(source.props);
    }

    public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    public void SetColor(string name, Color value) => props[name] = value;
    public Color GetColor(string name) => props.TryGetValue(name, out object v) && v is Color c ? c : default;
}

public class Renderer : Component
{
    Material[] shared = new Material[0];
    bool instanced;

    public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set { shared = new[] { value }; instanced = false; } }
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
}

public class MeshRenderer : Renderer { }

public class Light : Behaviour
{
    public LightType type = LightType.Point;
    public float intensity = 1f, range = 10f;
}

public class Camera : Behaviour
{
    public float farClipPlane = 1000f;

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
}

public static class RenderSettings
{
    public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f), fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public static float fogStartDistance, fogEndDistance = 300f;
}
