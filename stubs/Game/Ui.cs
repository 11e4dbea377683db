/*
 * Stand-in for the host game's interface and camera effects: the loading screen's level animation,
 * the menu pages and menu manager, the Halloween logo overlay, the mission text, the camera glitch,
 * the camera shake and the post-processing vignette. The effects keep what they were asked, for the
 * host to read.
 */
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

public class LoadingUI : MonoBehaviour
{
    public TextMeshProUGUI levelNumberText, levelNameText;

    /// <summary>Shows the current level: its number in the run and its name.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LevelAnimationStart()
    {
        RunManager rm = RunManager.instance;
        if (rm == null) return;
        if (levelNumberText != null) levelNumberText.text = "NÍVEL " + (rm.levelsCompleted + 1);
        if (levelNameText != null) levelNameText.text = rm.levelCurrent != null ? rm.levelCurrent.name : "";
    }
}

/// <summary>A page of the menu.</summary>
public class MenuPage : MonoBehaviour { }

public class MenuPageMain : MenuPage
{
    public static MenuPageMain instance;
    /// <summary>The left panel, where the logo sits.</summary>
    public RectTransform rectTransformLeft;
    public TextMeshProUGUI marketingTitleText;

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }
}

public class MenuManager : MonoBehaviour
{
    public static MenuManager instance;
    /// <summary>The open page, null when no menu is open.</summary>
    public MenuPage currentMenuPage;

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }
}

/// <summary>The menu logo's Halloween dress; its object is the logo's RectTransform.</summary>
public class MenuLogoHalloweenOverlay : MonoBehaviour { }

public class MissionUI : MonoBehaviour
{
    public static MissionUI instance;
    public TMP_Text Text;

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }
}

public class CameraGlitch : MonoBehaviour
{
    public static CameraGlitch Instance;
    public int shortCount, tinyCount;

    void Awake() { Instance = this; }
    void OnDestroy() { if (Instance == this) Instance = null; }

    public void PlayShort() { shortCount++; }
    public void PlayTiny() { tinyCount++; }
}

public class CameraShake : MonoBehaviour
{
    /// <summary>The last shake asked (strength, seconds) and how many so far.</summary>
    public float strength, time;
    public int shakes;

    public void Shake(float strength, float time) { this.strength = strength; this.time = time; shakes++; }
}

public class PostProcessing : MonoBehaviour
{
    public static PostProcessing Instance;
    /// <summary>The last vignette override asked, and how many so far.</summary>
    public (Color color, float intensity, float smoothness, float speedIn, float speedOut, float time, GameObject owner, int priority) vignette;
    public int vignetteOverrides;

    void Awake() { Instance = this; }
    void OnDestroy() { if (Instance == this) Instance = null; }

    public void VignetteOverride(Color color, float intensity, float smoothness, float speedIn, float speedOut, float time, GameObject owner, int priority)
    {
        vignette = (color, intensity, smoothness, speedIn, speedOut, time, owner, priority);
        vignetteOverrides++;
    }
}
