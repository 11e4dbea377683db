/*
 * Stand-in for the host game's SemiFunc: the static helpers the mod asks about the session (room,
 * master client, run level, menu, language, photosensitivity), picks level points, checks for
 * physics objects in an enemy's way, spawns enemies and picks roam and leave points, and shows a
 * focus text (kept in FocusTexts and printed as "[Foco] text").
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;

public static class SemiFunc
{
    /// <summary>The game's photosensitivity option.</summary>
    public static bool photosensitivity;
    /// <summary>Every focus text shown, in order.</summary>
    public static readonly List<(string text, Color mainColor, Color flashColor, float time)> FocusTexts =
        new List<(string, Color, Color, float)>();

    public static bool IsMultiplayer() => PhotonNetwork.InRoom;
    public static bool IsMasterClientOrSingleplayer() => !IsMultiplayer() || PhotonNetwork.IsMasterClient;
    public static bool Photosensitivity() => photosensitivity;

    public static bool RunIsLevel(Level level)
    {
        RunManager rm = RunManager.instance;
        return rm != null && level != null && rm.levels.Contains(level);
    }

    public static bool MenuLevel()
    {
        RunManager rm = RunManager.instance;
        return rm != null && rm.levelCurrent != null && rm.levelCurrent == rm.levelMainMenu;
    }

    public static string LocaleGetCode() => LocalizationManager.instance != null ? LocalizationManager.instance.localeCode : null;

    /// <summary>What blocks an enemy's sight: the Default layer.</summary>
    public static LayerMask LayerMaskGetVisionObstruct() => 1 << 0;

    public static void UIFocusText(string message, Color mainColor, Color flashColor, float time = 3f)
    {
        FocusTexts.Add((message, mainColor, flashColor, time));
        System.Console.WriteLine("[Foco] " + message);
    }

    static List<LevelPoint> Points()
    {
        LevelGenerator g = LevelGenerator.Instance;
        return g != null ? g.LevelPathPoints : new List<LevelPoint>();
    }

    /// <summary>A random level point between minDistance and maxDistance from position, or null.</summary>
    public static LevelPoint LevelPointGet(Vector3 position, float minDistance, float maxDistance)
    {
        List<LevelPoint> ok = new List<LevelPoint>();
        foreach (LevelPoint p in Points())
        {
            if (p == null) continue;
            float d = Vector3.Distance(p.transform.position, position);
            if (d >= minDistance && d <= maxDistance) ok.Add(p);
        }
        return ok.Count > 0 ? ok[Random.Range(0, ok.Count)] : null;
    }

    /// <summary>Of the level points whose nearest living player is between minDistance and maxDistance
    /// away (truck points only when includeTruck), the one closest to position, or null.</summary>
    public static LevelPoint LevelPointGetPlayerDistance(Vector3 position, float minDistance, float maxDistance, bool includeTruck)
    {
        LevelPoint best = null;
        float bestD = float.MaxValue;
        foreach (LevelPoint p in Points())
        {
            if (p == null || (!includeTruck && p.Room != null && p.Room.Truck)) continue;
            float near = float.MaxValue;
            if (GameDirector.instance != null)
                foreach (PlayerAvatar a in GameDirector.instance.PlayerList)
                    if (a != null && !a.isDisabled && !a.deadSet)
                        near = Mathf.Min(near, Vector3.Distance(a.transform.position, p.transform.position));
            if (near < minDistance || near > maxDistance) continue;
            float d = Vector3.Distance(p.transform.position, position);
            if (d < bestD) { bestD = d; best = p; }
        }
        return best;
    }

    static bool PhysObjectIn(Collider[] found, Transform self)
    {
        foreach (Collider c in found)
            if (c != null && c.GetComponentInParent<PhysGrabObject>() != null && (self == null || c.transform.root != self.root))
                return true;
        return false;
    }

    /// <summary>True (blocked) when a physics object other than the body's own lies in the body's
    /// bounding box moved from currentPosition to checkPosition, grown by padding.</summary>
    public static bool EnemyPhysObjectBoundingBoxCheck(Vector3 currentPosition, Vector3 checkPosition, Rigidbody rigidbody, bool includeTriggers, float padding = 1f)
    {
        Bounds b = new Bounds(currentPosition, Vector3.one);
        if (rigidbody != null)
        {
            Collider[] own = rigidbody.GetComponentsInChildren<Collider>();
            if (own.Length > 0) b = own[0].bounds;
            foreach (Collider c in own) b.SetMinMax(Vector3.Min(b.min, c.bounds.min), Vector3.Max(b.max, c.bounds.max));
        }
        Collider[] found = Physics.OverlapBox(b.center + (checkPosition - currentPosition), b.extents * padding, Quaternion.identity,
            Physics.AllLayers, includeTriggers ? QueryTriggerInteraction.Collide : QueryTriggerInteraction.Ignore);
        return PhysObjectIn(found, rigidbody != null ? rigidbody.transform : null);
    }

    /// <summary>True (blocked) when a physics object lies within radius of position.</summary>
    public static bool EnemyPhysObjectSphereCheck(Vector3 position, float radius) =>
        PhysObjectIn(Physics.OverlapSphere(position, radius, Physics.AllLayers, QueryTriggerInteraction.Ignore), null);

    /// <summary>Spawns the enemy at the level point nearest to it at least 10 m from every player (any
    /// point if none): its parent becomes Spawned and its first spawn point is used up.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool EnemySpawn(Enemy enemy)
    {
        if (enemy == null || enemy.EnemyParent == null) return false;
        Vector3 at = enemy.transform.position;
        LevelPoint p = LevelPointGetPlayerDistance(at, 10f, float.MaxValue, false);
        if (p == null) p = LevelPointGet(at, 0f, float.MaxValue);
        if (p == null) return false;
        enemy.gameObject.SetActive(true);
        enemy.EnemyParent.Spawned = true;
        enemy.EnemyParent.firstSpawnPointUsed = false;
        enemy.CurrentState = EnemyState.Roaming;
        enemy.EnemyTeleported(p.transform.position);
        return true;
    }

    /// <summary>A level point 5 to 25 m from the enemy (any point if none).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool EnemyRoamPoint(Enemy enemy, out Vector3 _destination)
    {
        _destination = Vector3.zero;
        if (enemy == null) return false;
        LevelPoint p = LevelPointGet(enemy.transform.position, 5f, 25f);
        if (p == null) p = LevelPointGet(enemy.transform.position, 0f, float.MaxValue);
        if (p == null) return false;
        _destination = p.transform.position;
        return true;
    }

    /// <summary>The nearest level point at least 15 m from every player, outside the truck.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool EnemyLeavePoint(Enemy enemy, out Vector3 _destination)
    {
        _destination = Vector3.zero;
        if (enemy == null) return false;
        LevelPoint p = LevelPointGetPlayerDistance(enemy.transform.position, 15f, float.MaxValue, false);
        if (p == null) return false;
        _destination = p.transform.position;
        return true;
    }
}
