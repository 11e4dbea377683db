/*
 * Stand-in for the host game's enemies: the enemy director (which enemies a level gets, which are
 * spawned, where they are told to investigate), the enemy parent, the enemy and its parts (vision,
 * navmesh agent, investigate state, rigidbody). The Enemy and its parts share one GameObject, on or
 * under its EnemyParent's; each finds the others on demand. The vision looks every half second while
 * spawned and triggers on players in clear line of sight.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AI;

/// <summary>A kind of enemy a level may get (an asset with a name).</summary>
public class EnemySetup : UnityEngine.Object
{
    public EnemySetup() { }
    public EnemySetup(string name) { this.name = name; }
}

public enum EnemyState { None, Spawn, Roaming, Investigate, ChaseBegin, Chase, Stunned, Despawn, Sneak, Leave }

public class EnemyDirector : MonoBehaviour
{
    public static EnemyDirector instance;
    public List<EnemyParent> enemiesSpawned = new List<EnemyParent>();
    public List<EnemySetup> enemiesDifficulty1 = new List<EnemySetup>(), enemiesDifficulty2 = new List<EnemySetup>(),
        enemiesDifficulty3 = new List<EnemySetup>();
    public List<EnemySetup> enemyList = new List<EnemySetup>(), enemyListCurrent = new List<EnemySetup>();
    /// <summary>How many enemies the level gets.</summary>
    public int totalAmount = 2;
    /// <summary>Every SetInvestigate call, as received.</summary>
    public readonly List<(Vector3 position, float radius, bool pathfindOnly)> InvestigateCalls =
        new List<(Vector3, float, bool)>();

    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }

    /// <summary>Picks totalAmount enemies, cycling difficulty 1, 2, 3 (difficulty 1 when one is empty).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AmountSetup()
    {
        enemyList.Clear();
        enemyListCurrent.Clear();
        List<EnemySetup>[] byDifficulty = { enemiesDifficulty1, enemiesDifficulty2, enemiesDifficulty3 };
        for (int i = 0; i < totalAmount; i++)
        {
            List<EnemySetup> l = byDifficulty[i % 3];
            PickEnemies(l.Count > 0 ? l : enemiesDifficulty1);
        }
    }

    /// <summary>Appends a random entry of the list to enemyList and enemyListCurrent.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PickEnemies(List<EnemySetup> _enemiesList)
    {
        if (_enemiesList == null || _enemiesList.Count == 0) return;
        EnemySetup pick = _enemiesList[Random.Range(0, _enemiesList.Count)];
        enemyList.Add(pick);
        enemyListCurrent.Add(pick);
    }

    /// <summary>Keeps the call and sends every spawned enemy within radius that can investigate to the point.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetInvestigate(Vector3 position, float radius, bool pathfindOnly)
    {
        InvestigateCalls.Add((position, radius, pathfindOnly));
        foreach (EnemyParent ep in enemiesSpawned)
        {
            Enemy e = ep != null && ep.Spawned ? ep.Enemy : null;
            if (e != null && e.HasStateInvestigate && Vector3.Distance(e.transform.position, position) <= radius)
                e.StateInvestigate.Set(position, pathfindOnly);
        }
    }

    /// <summary>Host: spawns the enemy through SemiFunc.EnemySpawn and lists it as spawned.</summary>
    public bool Spawn(EnemyParent enemyParent)
    {
        if (enemyParent == null || !SemiFunc.EnemySpawn(enemyParent.Enemy)) return false;
        if (!enemiesSpawned.Contains(enemyParent)) enemiesSpawned.Add(enemyParent);
        return true;
    }
}

public class EnemyParent : MonoBehaviour
{
    public bool Spawned;
    /// <summary>The next spawn is the first, at its spawn point; spawning uses it up.</summary>
    public bool firstSpawnPointUsed = true;
    /// <summary>The room GetRoomVolume found, or null.</summary>
    public RoomVolume currentRoom;
    public Enemy Enemy => GetComponentInChildren<Enemy>(true);

    /// <summary>Finds the room the enemy's centre is in.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetRoomVolume()
    {
        Enemy e = Enemy;
        Transform t = e == null ? transform : e.CenterTransform != null ? e.CenterTransform : e.transform;
        currentRoom = null;
        foreach (Collider c in Physics.OverlapBox(t.position, new Vector3(0.25f, 0.25f, 0.25f), t.rotation))
        {
            RoomVolume r = c.GetComponentInParent<RoomVolume>();
            if (r != null) { currentRoom = r; break; }
        }
    }
}

public class Enemy : MonoBehaviour
{
    public Transform CenterTransform;
    public EnemyState CurrentState = EnemyState.Spawn;
    public Vector3 TeleportPosition;

    public EnemyParent EnemyParent => GetComponentInParent<EnemyParent>();
    public EnemyVision Vision => GetComponent<EnemyVision>();
    public bool HasVision => Vision != null;
    public EnemyStateInvestigate StateInvestigate => GetComponent<EnemyStateInvestigate>();
    public bool HasStateInvestigate => StateInvestigate != null;
    public EnemyRigidbody Rigidbody => GetComponent<EnemyRigidbody>();
    public bool HasRigidbody => Rigidbody != null;

    public bool IsStunned() => CurrentState == EnemyState.Stunned;

    /// <summary>Moves the enemy (and its navmesh agent) to the position.</summary>
    public void EnemyTeleported(Vector3 teleportPosition)
    {
        TeleportPosition = teleportPosition;
        NavMeshAgent a = GetComponent<NavMeshAgent>();
        if (a != null) a.Warp(teleportPosition);
        transform.position = teleportPosition;
    }
}

public class EnemyRigidbody : MonoBehaviour
{
    public Rigidbody rb => GetComponent<Rigidbody>();
}

public class EnemyVision : MonoBehaviour
{
    public float VisionDistance = 15f;
    /// <summary>Players seen by the last Vision pass.</summary>
    public int seenCount;
    /// <summary>The last player VisionTrigger was given, when, and how many triggers so far.</summary>
    public PlayerAvatar lastSeen;
    public float lastSeenTime;
    public int triggers;
    float next;

    public Enemy Enemy => GetComponentInParent<Enemy>();

    void Update()
    {
        Enemy e = Enemy;
        if (Time.time < next || e == null || e.EnemyParent == null || !e.EnemyParent.Spawned) return;
        next = Time.time + 0.5f;
        Vision();
    }

    /// <summary>Looks at every living, unfrozen player within VisionDistance and triggers on those no
    /// obstacle (Default layer, triggers ignored) hides.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Vision()
    {
        seenCount = 0;
        Enemy e = Enemy;
        if (e == null || GameDirector.instance == null) return;
        Vector3 from = e.CenterTransform != null ? e.CenterTransform.position : e.transform.position + Vector3.up;
        int mask = SemiFunc.LayerMaskGetVisionObstruct();
        foreach (PlayerAvatar p in GameDirector.instance.PlayerList.ToArray())
        {
            if (p == null || p.isDisabled || p.deadSet || p.enemyVisionFreezeTimer > 0f) continue;
            PlayerVisionTarget vt = p.PlayerVisionTarget;
            Vector3 to = vt != null && vt.VisionTransform != null ? vt.VisionTransform.position : p.transform.position + Vector3.up * 1.5f;
            float d = Vector3.Distance(from, to);
            if (d > VisionDistance) continue;
            bool blocked = false;
            foreach (RaycastHit h in Physics.RaycastAll(from, (to - from).normalized, d, mask, QueryTriggerInteraction.Ignore))
                if (h.collider.transform.root != p.transform.root && h.collider.transform.root != e.transform.root) { blocked = true; break; }
            if (blocked) continue;
            seenCount++;
            VisionTrigger(p.photonView != null ? p.photonView.ViewID : p.GetInstanceID(), p, false, d < 3f);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void VisionTrigger(int playerID, PlayerAvatar player, bool culled, bool playerNear)
    {
        lastSeen = player;
        lastSeenTime = Time.time;
        triggers++;
    }
}

public class EnemyNavMeshAgent : MonoBehaviour
{
    /// <summary>The last speed and acceleration given; until overrideUntil, UpdateAgent is ignored.</summary>
    public float AgentSpeed, AgentAcceleration, overrideUntil;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateAgent(float speed, float acceleration)
    {
        if (Time.time < overrideUntil) return;
        Apply(speed, acceleration);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OverrideAgent(float speed, float acceleration, float time)
    {
        overrideUntil = Time.time + time;
        Apply(speed, acceleration);
    }

    void Apply(float speed, float acceleration)
    {
        AgentSpeed = speed;
        AgentAcceleration = acceleration;
        NavMeshAgent a = GetComponent<NavMeshAgent>();
        if (a != null) a.speed = speed;
    }
}

public class EnemyStateInvestigate : MonoBehaviour
{
    public Vector3 onInvestigateTriggeredPosition;
    public bool pathfindOnly;
    public int triggered;

    /// <summary>Keeps the target, puts the enemy in Investigate and walks its agent there.</summary>
    public void Set(Vector3 position, bool pathfindOnly)
    {
        onInvestigateTriggeredPosition = position;
        this.pathfindOnly = pathfindOnly;
        triggered++;
        Enemy e = GetComponent<Enemy>();
        if (e != null) e.CurrentState = EnemyState.Investigate;
        NavMeshAgent a = GetComponent<NavMeshAgent>();
        if (a != null) a.SetDestination(position);
    }
}
