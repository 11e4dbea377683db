/*
 * Stand-in for the host game's world: the light manager and its lamps (prop lights, emissive
 * props, lamps that flicker by themselves), the environment director (ambient and fog, with timed
 * overrides applied to the render settings), the physics materials' impulse sounds and the game's
 * sound wrapper. Impulses and sound plays are kept for the host to read.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightManager : MonoBehaviour
{
    public static LightManager instance;
    public bool setup;
    public List<PropLight> propLights = new List<PropLight>();
    public List<PropLightEmission> propEmissions = new List<PropLightEmission>();
    public Sound lampFlickerSound = new Sound();

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }
    void Start() { Setup(); }

    /// <summary>Lists the scene's lamps (the host calls it again after adding lamps later).</summary>
    public void Setup()
    {
        propLights.Clear(); propLights.AddRange(FindObjectsByType<PropLight>(FindObjectsSortMode.None));
        propEmissions.Clear(); propEmissions.AddRange(FindObjectsByType<PropLightEmission>(FindObjectsSortMode.None));
        foreach (PropLight p in propLights) p.Capture();
        setup = true;
    }
}

/// <summary>A lamp: its Light on the same GameObject, its intensity when lit, an optional halo.</summary>
public class PropLight : MonoBehaviour
{
    public float originalIntensity, fadeEndTime;
    public bool turnedOff, levelLight = true, hasHalo;
    public Behaviour halo;

    public Light lightComponent => GetComponent<Light>();
    public PropLightFlickering propLightFlickering => GetComponent<PropLightFlickering>();

    void Start() { Capture(); }
    /// <summary>Takes the lamp's intensity as its original one, once.</summary>
    internal void Capture() { if (originalIntensity <= 0f && lightComponent != null) originalIntensity = lightComponent.intensity; }
}

/// <summary>An emissive prop: its material (the Renderer's unless set) and its emission when lit.</summary>
public class PropLightEmission : MonoBehaviour
{
    public bool turnedOff, levelLight = true;
    public Material material;
    public Color originalEmission = Color.white;

    void Start()
    {
        Renderer r = GetComponent<Renderer>();
        if (material == null && r != null) material = r.material;
        if (material != null) material.SetColor("_EmissionColor", originalEmission);
    }
}

/// <summary>A lamp that flickers by itself: its Light follows a noise around the lamp's original intensity.</summary>
public class PropLightFlickering : MonoBehaviour
{
    public float speed = 8f;
    readonly float seed = Random.Range(0f, 100f);

    void Update()
    {
        PropLight p = GetComponent<PropLight>();
        if (p == null || p.turnedOff || p.lightComponent == null) return;
        p.lightComponent.intensity = p.originalIntensity * Mathf.Lerp(0.2f, 1f, Mathf.PerlinNoise(seed, Time.time * speed));
    }
}

public class EnvironmentDirector : MonoBehaviour
{
    public static EnvironmentDirector Instance;
    public bool SetupDone = true;
    public Color AmbientColor = new Color(0.2f, 0.2f, 0.22f), AmbientColorAdaptation = new Color(0.3f, 0.3f, 0.34f);
    public AnimationCurve DarkAdaptationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public float DarkAdaptationLerp;
    public Color FogColor = new Color(0.05f, 0.05f, 0.06f);
    public float FogStartDistance = 5f, FogEndDistance = 30f, FarClipPlane = 60f;
    /// <summary>The last override of each kind and the time it has left.</summary>
    public Color ambientOverride, fogColorOverride;
    public Vector2 fogDistanceOverride;
    public float farClipOverride, ambientTimer, fogColorTimer, fogDistanceTimer, farClipTimer;

    void Awake() { Instance = this; }
    void OnDestroy() { if (Instance == this) Instance = null; }

    public void OverrideAmbientColor(Color color, float time) { ambientOverride = color; ambientTimer = time; }
    public void OverrideFogColor(Color color, float time) { fogColorOverride = color; fogColorTimer = time; }
    public void OverrideFogDistance(Vector2 startEnd, float time) { fogDistanceOverride = startEnd; fogDistanceTimer = time; }
    public void FarClipPlaneOverride(float distance, float time) { farClipOverride = distance; farClipTimer = time; }

    /// <summary>Applies the live overrides, or the level's own values, to the render settings and camera.</summary>
    void Update()
    {
        float dt = Time.deltaTime;
        Color dark = Color.Lerp(AmbientColor, AmbientColorAdaptation, DarkAdaptationCurve.Evaluate(DarkAdaptationLerp));
        RenderSettings.ambientLight = ambientTimer > 0f ? ambientOverride : dark;
        RenderSettings.fogColor = fogColorTimer > 0f ? fogColorOverride : FogColor;
        RenderSettings.fogStartDistance = fogDistanceTimer > 0f ? fogDistanceOverride.x : FogStartDistance;
        RenderSettings.fogEndDistance = fogDistanceTimer > 0f ? fogDistanceOverride.y : FogEndDistance;
        Camera cam = GameDirector.instance != null ? GameDirector.instance.MainCamera : null;
        if (cam != null) cam.farClipPlane = farClipTimer > 0f ? farClipOverride : FarClipPlane;
        ambientTimer -= dt; fogColorTimer -= dt; fogDistanceTimer -= dt; farClipTimer -= dt;
    }
}

/// <summary>The physics materials: their impulse makes the sound of a surface being hit or stepped on.</summary>
public class Materials : MonoBehaviour
{
    public enum SoundType { Light, Medium, Heavy }
    public enum HostType { LocalPlayer, OtherPlayer, Enemy, Object }
    /// <summary>What touched the surface (its material is looked up below the point).</summary>
    public class MaterialTrigger { }

    public static Materials Instance;
    /// <summary>Every impulse, in order.</summary>
    public readonly List<(Vector3 position, Vector3 direction, SoundType type, bool footstep, HostType host)> Impulses =
        new List<(Vector3, Vector3, SoundType, bool, HostType)>();

    void Awake() { Instance = this; }
    void OnDestroy() { if (Instance == this) Instance = null; }

    public void Impulse(Vector3 position, Vector3 direction, SoundType soundType, bool footstep, bool slide, MaterialTrigger trigger, HostType hostType)
    {
        Impulses.Add((position, direction, soundType, footstep, hostType));
    }
}

/// <summary>The game's sound: played at a point with volume and falloff multipliers.</summary>
public class Sound
{
    /// <summary>Every play, in order.</summary>
    public readonly List<(Vector3 position, float volume, float falloff)> Plays = new List<(Vector3, float, float)>();

    public void Play(Vector3 position, float volumeMultiplier = 1f, float falloffMultiplier = 1f,
        float offscreenVolumeMultiplier = 1f, float offscreenFalloffMultiplier = 1f)
    {
        Plays.Add((position, volumeMultiplier, falloffMultiplier));
    }
}
