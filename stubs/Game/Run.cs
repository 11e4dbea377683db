/*
 * Stand-in for the host game's run and level flow: the levels of a run, the run manager, the game
 * director's state and players, the seasonal event, the level generator with its path points and
 * room volumes, the round's extraction count and the chosen language. Singletons are set in Awake
 * (the generator in Start) and cleared on destroy, so a host builds them by adding the component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>A level of the game, an asset with a name.</summary>
public class Level : UnityEngine.Object
{
    public Level(string name) { this.name = name; }
}

public class RunManager : MonoBehaviour
{
    public static RunManager instance;
    public Level levelCurrent, levelMainMenu;
    /// <summary>The run's playable levels (SemiFunc.RunIsLevel).</summary>
    public List<Level> levels = new List<Level>();
    public int levelsCompleted;
    public bool skipLoadingUI;

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }
}

public class GameDirector : MonoBehaviour
{
    public enum gameState { Load, Start, Main, Outro, End, EndWait, Death }
    public static GameDirector instance;
    public gameState currentState = gameState.Load;
    public List<PlayerAvatar> PlayerList = new List<PlayerAvatar>();
    public Camera MainCamera;
    public CameraShake CameraShake;

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }
}

public class GameManager : MonoBehaviour
{
    public enum GameEvents { None, Halloween, Winter }
    public static GameManager instance;
    public GameEvents currentGameEvent;
    /// <summary>True on a client whose event came from the host.</summary>
    public bool gameEventFromHost;

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }
    void Start() { if (SemiFunc.IsMasterClientOrSingleplayer()) CheckForSeasonalEvent(); }

    public void GameEventSet(GameEvents e) { currentGameEvent = e; }

    /// <summary>The game's own check knows only Halloween: 20 October to 3 November.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CheckForSeasonalEvent()
    {
        DateTime d = DateTime.Now;
        bool halloween = (d.Month == 10 && d.Day >= 20) || (d.Month == 11 && d.Day <= 3);
        GameEventSet(halloween ? GameEvents.Halloween : GameEvents.None);
    }
}

public class LevelGenerator : MonoBehaviour
{
    public static LevelGenerator Instance;
    public Level Level;
    public bool Generated;
    /// <summary>Simulated seconds the generation takes.</summary>
    public float generateTime = 1f;
    public List<LevelPoint> LevelPathPoints = new List<LevelPoint>();
    public LevelPoint LevelPathTruck;

    /// <summary>Becomes the instance and generates: after generateTime, takes the scene's level points
    /// (unless the host already listed some), the truck's point, and sets Generated.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Start()
    {
        Instance = this;
        if (Level == null && RunManager.instance != null) Level = RunManager.instance.levelCurrent;
        StartCoroutine(Generate());
    }

    IEnumerator Generate()
    {
        yield return new WaitForSeconds(generateTime);
        if (LevelPathPoints.Count == 0) LevelPathPoints.AddRange(FindObjectsByType<LevelPoint>(FindObjectsSortMode.None));
        if (LevelPathTruck == null) LevelPathTruck = LevelPathPoints.Find(p => p != null && p.Room != null && p.Room.Truck);
        Generated = true;
    }

    void OnDestroy() { if (Instance == this) Instance = null; }
}

/// <summary>A navigation point of the level, in a room.</summary>
public class LevelPoint : MonoBehaviour
{
    public RoomVolume Room;
}

/// <summary>A room of the level: a trigger box (the host adds a BoxCollider) that RoomVolumeCheck finds.</summary>
public class RoomVolume : MonoBehaviour
{
    public bool Truck, Extraction;
}

public class RoundDirector : MonoBehaviour
{
    public static RoundDirector instance;
    public int extractionPoints = 3, extractionPointsCompleted;
    public bool allExtractionPointsCompleted;

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }

    /// <summary>Host: one more extraction point done.</summary>
    public void ExtractionPointCompleted()
    {
        extractionPointsCompleted++;
        allExtractionPointsCompleted = extractionPointsCompleted >= extractionPoints;
    }
}

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;
    /// <summary>Interface language; the voice language when ttsLocaleCode is empty.</summary>
    public string localeCode = "en-US", ttsLocaleCode;

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }

    public string TTSLocaleGetCode() => string.IsNullOrEmpty(ttsLocaleCode) ? localeCode : ttsLocaleCode;
}
