/*
 * The game's part of the example host, with no mod logic: loads the plugin the way the loader does,
 * builds the main menu and the levels with the stand-ins (run, players, room, enemies, lamps, door,
 * valuables, directors, loading screen), steps frames and makes a player speak. The run's managers,
 * the mixer groups and the TTS prefab persist across levels like the game's own; every other root
 * object except the mod's host and overlay is cleared when a new level is built. Tests use it too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace NoiteProfunda.Example;

/// <summary>
/// Handles to the menu pieces BuildMenu creates, so the host can read back what the mod changed.
/// </summary>
public class Menu
{
    public RunManager Run; public MenuManager Manager; public MenuPageMain Page;
    public RectTransform Left; public TextMeshProUGUI Title; public List<Light> Lights; public Camera Camera;
}

/// <summary>
/// The example's own level record, distinct from the game's global::Level, which it holds in
/// Current. It keeps handles to everything BuildLevel creates.
/// </summary>
public class Level
{
    public global::Level Current; public PlayerAvatar Local, Mate; public Camera Camera;
    public List<EnemyParent> Enemies = new List<EnemyParent>(); public List<PropLight> Lamps = new List<PropLight>();
    /// <summary>
    /// Door is the first of the three doors BuildLevel adds; on an empty list it throws.
    /// </summary>
    public List<PhysGrabHinge> Doors = new List<PhysGrabHinge>(); public PhysGrabHinge Door => Doors[0];
    public List<ValuableObject> Valuables = new List<ValuableObject>();
    public List<LevelPoint> Points = new List<LevelPoint>(); public LevelPoint Truck;
    public LoadingUI Loading; public LevelGenerator Generator; public FlashlightController Flashlight;
}

public static class Scene
{
    /// <summary>
    /// These groups and the font are created by Persistent and stay null until the first BuildMenu
    /// or BuildLevel call.
    /// </summary>
    public static AudioMixerGroup Sfx, Voice, Mic;
    public static TMP_FontAsset Font;
    /// <summary>
    /// Keeps LoadPlugin to a single load per process.
    /// </summary>
    static bool loaded;
    /// <summary>
    /// The two persistent roots that Clear spares.
    /// </summary>
    static GameObject run, tts;

    public static void LoadPlugin(string folder)
    {
        // If a Plugin component already exists, the plugin is only marked as loaded and the
        // working folder is left unchanged.
        if (loaded || Engine.Objects<Plugin>(true).Any()) { loaded = true; return; }
        loaded = true;
        Directory.CreateDirectory(folder);
        // The working folder and persistentDataPath are set before the load, so anything the
        // plugin resolves against them falls inside folder.
        Directory.SetCurrentDirectory(folder);
        Application.persistentDataPath = Path.Combine(folder, "persistent");
        PluginLoader.Load<Plugin>();
    }

    /// <summary>The run's managers, mixer groups, font and TTS prefab, made once.</summary>
    static RunManager Persistent()
    {
        // The engine's null rule also rebuilds the set if the run object was destroyed.
        if (run == null)
        {
            var mixer = new AudioMixer("Mixer");
            Sfx = new AudioMixerGroup("SFX", mixer); Voice = new AudioMixerGroup("Voz", mixer); Mic = new AudioMixerGroup("Microfone", mixer);
            // Range(32, 224) yields codes 32 to 255, and the filter drops 127 to 160. That leaves
            // 95 + 95 = 190 characters.
            Font = new TMP_FontAsset("Fonte", new string(Enumerable.Range(32, 224).Where(c => c < 127 || c > 160).Select(c => (char)c).ToArray()));
            run = new GameObject("Jogo", typeof(RunManager), typeof(GameManager), typeof(LocalizationManager));
            var rm = run.GetComponent<RunManager>();
            rm.levelMainMenu = new global::Level("Menu Principal");
            // BuildLevel picks among these three by levelsCompleted modulo 3.
            rm.levels.AddRange(new[] { new global::Level("Mansao"), new global::Level("Fabrica"), new global::Level("Arquivo") });
            tts = new GameObject("TTS", typeof(AudioSource), typeof(TTSVoice), typeof(AudioLowPassLogic));
            var ts = tts.GetComponent<AudioSource>();
            ts.playOnAwake = false; ts.outputAudioMixerGroup = Voice;
            // The prefab is registered under "TTS" so that a Resources lookup by that name finds
            // it.
            Resources.Register("TTS", tts);
        }
        return run.GetComponent<RunManager>();
    }

    /// <summary>Destroys every root object but the mod's host and overlay, the plugin's and the persistent ones.</summary>
    static void Clear()
    {
        // The list is copied with ToArray before anything is destroyed. Only root objects are
        // tested, and their children go with them.
        foreach (GameObject g in Engine.Objects<GameObject>(true).ToArray())
            if (g != null && g.transform.parent == null && g != run && g != tts && g.name != Plugin.GUID
                && g.name != "NoiteProfunda.Host" && g.name != "NoiteProfunda.Overlay")
                Object.DestroyImmediate(g);
        // Clears the old walkable area, so the next floor alone is walkable.
        NavMesh.ClearWalkable();
    }

    /// <summary>
    /// With worldPositionStays false, the parent is set first and the position is then written in
    /// world space, so at is a world position whether or not there is a parent.
    /// </summary>
    static T Make<T>(string name, Vector3 at, Transform parent = null) where T : Component
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.position = at;
        return g.AddComponent<T>();
    }

    /// <summary>
    /// The text gets the shared Font, which stays null until Persistent has run.
    /// </summary>
    static TextMeshProUGUI Text(string name, Transform parent)
    {
        var t = new GameObject(name, typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        t.transform.SetParent(parent, false);
        t.font = Font;
        return t;
    }

    static Camera MainCamera(Transform parent, Vector3 at)
    {
        var cam = Make<Camera>("Camera Principal", at, parent);
        // The MainCamera tag lets Camera.main find this camera.
        cam.tag = "MainCamera";
        cam.gameObject.AddComponent<AudioListener>();
        return cam;
    }

    /// <summary>
    /// Puts the run back at the main menu with zero levels completed and leaves the room, so the
    /// menu plays offline.
    /// </summary>
    public static Menu BuildMenu()
    {
        Clear();
        RunManager rm = Persistent();
        rm.levelCurrent = rm.levelMainMenu;
        rm.levelsCompleted = 0;
        PhotonNetwork.LeaveRoom();
        var m = new Menu { Run = rm, Lights = new List<Light>() };
        m.Camera = MainCamera(null, new Vector3(0f, 1.6f, -5f));
        Make<GameDirector>("Diretor", Vector3.zero).MainCamera = m.Camera;
        var canvas = new GameObject("Menu", typeof(Canvas), typeof(CanvasScaler));
        var left = new GameObject("Esquerda", typeof(RectTransform)).transform as RectTransform;
        left.SetParent(canvas.transform, false);
        // The panel's anchors cover the left 40% of the canvas at full height, and a zero
        // sizeDelta makes it fill exactly that area.
        left.anchorMin = Vector2.zero; left.anchorMax = new Vector2(0.4f, 1f); left.sizeDelta = Vector2.zero;
        m.Left = left;
        m.Page = canvas.AddComponent<MenuPageMain>();
        m.Page.rectTransformLeft = left;
        // The title text is also the page's marketingTitleText.
        m.Title = m.Page.marketingTitleText = Text("Titulo", left);
        m.Title.text = "NOVO JOGO";
        m.Manager = Make<MenuManager>("Gerente do Menu", Vector3.zero);
        m.Manager.currentMenuPage = m.Page;
        for (int i = 0; i < 3; i++)
        {
            // Three lights at x = −3, 0 and 3, with intensities 1, 1.5 and 2.
            var l = Make<Light>("Luz " + (i + 1), new Vector3(i * 3f - 3f, 3f, 0f));
            l.intensity = 1f + i * 0.5f;
            m.Lights.Add(l);
        }
        return m;
    }

    /// <summary>
    /// A seeded tone: a sine, its octave at half amplitude and noise. It is shaped by an envelope
    /// swinging between 0.6 and 1.0 every 0.2 s, so 1.5 s at 22050 Hz gives 33075 samples.
    /// </summary>
    static AudioClip Tone(string name, float seconds, float hz, float amp, float noise, int seed)
    {
        const int rate = 22050;
        int n = (int)(seconds * rate);
        var d = new float[n];
        var r = new System.Random(seed);
        for (int i = 0; i < n; i++)
        {
            float t = (float)i / rate;
            float s = Mathf.Sin(2f * Mathf.PI * hz * t) + 0.5f * Mathf.Sin(4f * Mathf.PI * hz * t) + noise * (float)(r.NextDouble() * 2 - 1);
            d[i] = s * amp * (0.6f + 0.4f * Mathf.Abs(Mathf.Sin(Mathf.PI * t / 0.2f)));
        }
        AudioClip c = AudioClip.Create(name, n, 1, rate, false);
        c.SetData(d, 0);
        return c;
    }

    static BoxCollider Box(string name, Vector3 at, Vector3 size, bool trigger = false)
    {
        var b = Make<BoxCollider>(name, at);
        b.size = size; b.isTrigger = trigger;
        return b;
    }

    /// <summary>
    /// View IDs are actor × 1000 + 1 (1001 and 2001). The local voice is 2D and the teammate's is
    /// 3D, and only the local player gets the camera, shake and flashlight.
    /// </summary>
    static PlayerAvatar Player(string name, int actor, Vector3 at, bool local)
    {
        var p = Make<PlayerAvatar>(name, at);
        p.playerName = name;
        var pv = p.gameObject.AddComponent<PhotonView>();
        pv.ViewID = actor * 1000 + 1; pv.Owner = new Photon.Realtime.Player(actor, name);
        Make<PlayerHealth>("Saude", at, p.transform);
        Make<RoomVolumeCheck>("Sala", at, p.transform);
        Make<PhysGrabber>("Mao", at, p.transform);
        var eye = Make<PlayerVisionTarget>("Olhos", at + Vector3.up * 1.6f, p.transform);
        eye.VisionTransform = eye.transform;
        var vo = Make<AudioSource>("Voz", at + Vector3.up * 1.6f, p.transform);
        vo.playOnAwake = false; vo.spatialBlend = local ? 0f : 1f; vo.outputAudioMixerGroup = Voice;
        vo.gameObject.AddComponent<PlayerVoiceChat>().mixerMicrophoneSound = Mic;
        if (local)
        {
            Camera cam = MainCamera(p.transform, at + Vector3.up * 1.6f);
            cam.gameObject.AddComponent<CameraShake>();
            var fl = Make<FlashlightController>("Lanterna", cam.transform.position, cam.transform);
            fl.spotlight = Make<Light>("Foco", cam.transform.position, fl.transform);
            fl.spotlight.type = LightType.Spot; fl.spotlight.range = 15f;
        }
        return p;
    }

    /// <summary>Moves a player (the host's part: its room is checked again).</summary>
    public static void Move(PlayerAvatar p, Vector3 to)
    {
        // Whenever a player moves, its room check runs again.
        p.transform.position = to;
        p.RoomVolumeCheck?.CheckSet();
    }

    public static Level BuildLevel(int levelsCompleted, bool multiplayer = true, string room = "sala-1")
    {
        // Build order: clear, choose the level, world, players and room, directors and interface,
        // generator start, valuables, wait for generation, enemies, then the loading animation.
        Clear();
        RunManager rm = Persistent();
        rm.levelsCompleted = levelsCompleted;
        // For example, levelsCompleted 4 gives 4 % 3 = 1, the second level.
        rm.levelCurrent = rm.levels[levelsCompleted % rm.levels.Count];
        var L = new Level { Current = rm.levelCurrent };

        // World: a 60 x 60 floor of nine 20 m rooms (the truck in one corner), walls with gaps.
        Box("Chao", new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f));
        // A flat walkable area, 60 m by 60 m, at height 0.
        NavMesh.AddWalkable(new Bounds(Vector3.zero, new Vector3(60f, 0f, 60f)));
        Box("Parede 1", new Vector3(-10f, 1.5f, 8f), new Vector3(0.4f, 3f, 44f));
        Box("Parede 2", new Vector3(10f, 1.5f, -8f), new Vector3(0.4f, 3f, 44f));
        Box("Parede 3", new Vector3(-22f, 1.5f, -10f), new Vector3(16f, 3f, 0.4f));
        Box("Parede 4", new Vector3(20f, 1.5f, 10f), new Vector3(20f, 3f, 0.4f));
        // Room centres sit at x and z of −20, 0 and 20. The corner at (−20, −20), named "Comodo
        // 11", holds the truck.
        for (int x = -1; x <= 1; x++)
            for (int z = -1; z <= 1; z++)
            {
                Vector3 c = new Vector3(x * 20f, 0f, z * 20f);
                var vol = Box("Comodo " + (x + 2) + (z + 2), c + Vector3.up * 1.5f, new Vector3(20f, 3f, 20f), true).gameObject.AddComponent<RoomVolume>();
                vol.Truck = x == -1 && z == -1;
                var lp = Make<LevelPoint>("Ponto " + (x + 2) + (z + 2), c);
                lp.Room = vol;
                L.Points.Add(lp);
                if (vol.Truck) L.Truck = lp;
            }

        // Room and players: the local player is the master, with one teammate.
        L.Local = Player("Voce", 1, new Vector3(-20f, 0f, -17f), true);
        L.Mate = Player("Marina", 2, new Vector3(-4f, 0f, -22f), false);
        L.Camera = L.Local.GetComponentInChildren<Camera>();
        L.Flashlight = L.Local.GetComponentInChildren<FlashlightController>();
        Photon.Realtime.Player me = L.Local.photonView.Owner, mate = L.Mate.photonView.Owner;
        // With multiplayer false, the room is left and the level plays offline.
        if (multiplayer) PhotonNetwork.SetRoom(room, me, me, mate); else PhotonNetwork.LeaveRoom();
        var gd = Make<GameDirector>("Diretor", Vector3.zero);
        gd.MainCamera = L.Camera; gd.CameraShake = L.Camera.GetComponent<CameraShake>();
        gd.PlayerList.Add(L.Local); gd.PlayerList.Add(L.Mate);
        // Moving each player in place only runs its room check, so both have a room before play
        // starts.
        Move(L.Local, L.Local.transform.position); Move(L.Mate, L.Mate.transform.position);

        // Directors, effects and interface.
        var ed = Make<EnemyDirector>("Diretor de Inimigos", Vector3.zero);
        var vd = Make<ValuableDirector>("Diretor de Valores", Vector3.zero);
        // The GameObject constructor adds each component; the code afterwards reaches them through
        // their instance fields.
        foreach (Type t in new[] { typeof(RoundDirector), typeof(EnvironmentDirector), typeof(MissionUI), typeof(Materials), typeof(CameraGlitch), typeof(PostProcessing) })
            new GameObject(t.Name, t);
        MissionUI.instance.Text = Text("Missao", MissionUI.instance.transform);
        L.Loading = Make<LoadingUI>("Carregando", Vector3.zero);
        L.Loading.levelNumberText = Text("Numero", L.Loading.transform);
        L.Loading.levelNameText = Text("Nome", L.Loading.transform);
        Make<LightManager>("Luzes", Vector3.zero);
        // Six lamps, one per non-truck point, offset (2, 2.8, 2). Their 1.2 intensity is the base
        // the host's percentage uses.
        foreach (LevelPoint lp in L.Points.Where(p => p != L.Truck).Take(6))
        {
            var lamp = Make<Light>("Lampada", lp.transform.position + new Vector3(2f, 2.8f, 2f));
            lamp.intensity = 1.2f; lamp.range = 9f;
            L.Lamps.Add(lamp.gameObject.AddComponent<PropLight>());
        }
        foreach (Vector3 p in new[] { new Vector3(-10f, 1f, -15f), new Vector3(10f, 1f, 15f), new Vector3(-20f, 1f, 10f) })
        {
            var door = Box("Porta", p, new Vector3(1f, 2f, 1f)).gameObject;
            door.AddComponent<Rigidbody>();
            door.AddComponent<HingeJoint>().axis = Vector3.up;
            door.AddComponent<PhysGrabObject>();
            L.Doors.Add(door.AddComponent<PhysGrabHinge>());
        }

        // The generator starts (the mod's hook runs), then what it spawns: valuables, then enemies.
        L.Generator = Make<LevelGenerator>("Gerador", Vector3.zero);
        // One step lets the generator start before any valuable exists.
        Engine.Step();
        Vector3[] at = { new(0f, 0.3f, 0f), new(20f, 0.3f, 0f), new(0f, 0.3f, 20f), new(20f, 0.3f, 20f), new(-20f, 0.3f, 20f) };
        for (int i = 0; i < at.Length; i++)
        {
            var v = Box("Valioso " + (i + 1), at[i] + new Vector3(1f, 0f, -1f), new Vector3(0.4f, 0.4f, 0.4f)).gameObject;
            v.AddComponent<Rigidbody>();
            v.AddComponent<PhysGrabObject>();
            v.AddComponent<PhotonView>().ViewID = 3001 + i;
            var vo = v.AddComponent<ValuableObject>();
            // Values run from 1000 to 5000, and volume types cycle 0, 1, 2, 3, 0.
            vo.valueMin = vo.valueMax = 1000f * (i + 1);
            vo.volumeType = (ValuableVolume.Type)(i % 4);
            L.Valuables.Add(vo);
        }
        // Valuables are registered before generation finishes; enemies are added only after it.
        vd.valuableList.AddRange(L.Valuables);
        while (!L.Generator.Generated) Engine.Step();
        string[] cries = { "Rosnado", "Guincho" };
        for (int i = 0; i < 2; i++)
        {
            // The two enemies stand at (20, 0, 20) and (20, 0, −20).
            var ep = Make<EnemyParent>("Inimigo " + (i + 1), new Vector3(20f, 0f, i == 0 ? 20f : -20f));
            var body = new GameObject("Corpo");
            body.transform.SetParent(ep.transform, false);
            // The body starts inactive. Roam skips any enemy whose parent does not report Spawned.
            body.SetActive(false);
            foreach (Type t in new[] { typeof(Rigidbody), typeof(NavMeshAgent), typeof(Enemy), typeof(EnemyVision), typeof(EnemyStateInvestigate), typeof(EnemyNavMeshAgent), typeof(EnemyRigidbody) })
                body.AddComponent(t);
            var center = new GameObject("Centro").transform;
            center.SetParent(body.transform, false);
            center.localPosition = Vector3.up;
            body.GetComponent<Enemy>().CenterTransform = center;
            var cry = body.AddComponent<AudioSource>();
            cry.playOnAwake = false; cry.spatialBlend = 1f; cry.outputAudioMixerGroup = Sfx;
            // The cries are tones at 70 Hz and 620 Hz, seeded 17 and 18.
            cry.clip = Tone(cries[i], 1.5f, i == 0 ? 70f : 620f, 0.4f, 0.6f, 17 + i);
            ed.Spawn(ep);
            L.Enemies.Add(ep);
        }
        L.Loading.LevelAnimationStart();
        gd.currentState = GameDirector.gameState.Main;
        return L;
    }

    public static void Run(float seconds, float fps = 30f, Action<float> each = null)
    {
        // The step count is rounded, so 20 s at 30 fps gives 600 steps; the callback receives the
        // absolute Time.time after each step.
        int n = Mathf.RoundToInt(seconds * fps);
        for (int i = 0; i < n; i++)
        {
            Engine.Step(1f / fps);
            each?.Invoke(Time.time);
        }
    }

    /// <summary>The enemies' own roaming (the game's AI, plainly): each spawned enemy without a path asks
    /// SemiFunc.EnemyRoamPoint for a destination and walks there at its agent's speed.</summary>
    public static void Roam(Level L)
    {
        foreach (EnemyParent ep in L.Enemies)
        {
            Enemy e = ep != null && ep.Spawned ? ep.Enemy : null;
            NavMeshAgent a = e != null ? e.GetComponent<NavMeshAgent>() : null;
            // Skips enemies that are unspawned, already on a path, or without a roam point.
            if (a == null || a.hasPath || !SemiFunc.EnemyRoamPoint(e, out Vector3 to)) continue;
            e.GetComponent<EnemyNavMeshAgent>().UpdateAgent(2.5f, 8f);
            e.CurrentState = EnemyState.Roaming;
            a.SetDestination(to);
        }
    }

    /// <summary>Plays a made voice clip (a voiced tone in syllables, RMS about 0.3) on the player's voice chat source.</summary>
    public static void Speak(PlayerAvatar p, float seconds)
    {
        AudioSource src = p.voiceChat.GetComponent<AudioSource>();
        // Each call builds a new clip. Pitch is 140 + 40 × actor, so 180 Hz for actor 1 and 220 Hz
        // for actor 2, and the actor number is also the noise seed.
        src.clip = Tone("Fala " + p.playerName, seconds, 140f + p.photonView.OwnerActorNr * 40f, 0.45f, 0.05f, p.photonView.OwnerActorNr);
        src.Play();
    }
}
