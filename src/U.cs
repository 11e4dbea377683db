/*
 * Shared helpers for the other files. These are host and multiplayer checks that read as false
 * when the game's calls throw, lookups of players and camera through GameDirector, tests for
 * alive, in-truck and health, and queries for line of sight, navmesh points and distances. Every
 * scan over players skips anyone who fails Alive, and distance searches return 9999 when nothing
 * qualifies.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NoiteProfunda
{
    internal static class U
    {
        internal static bool IsHost
        {
            // An exception reads as not host, so host-only callers such as Doors.Disturb and
            // Hearing.Active stay off.
            get { try { return SemiFunc.IsMasterClientOrSingleplayer(); } catch { return false; } }
        }

        internal static bool Multi
        {
            get { try { return SemiFunc.IsMultiplayer(); } catch { return false; } }
        }

        internal static PlayerAvatar Local
        {
            get { try { return PlayerAvatar.instance; } catch { return null; } }
        }

        // Everyone present, alive or not.
        internal static List<PlayerAvatar> Players
        {
            get
            {
                GameDirector gd = GameDirector.instance;
                // Null when there is no GameDirector, so callers check before looping.
                return gd != null ? gd.PlayerList : null;
            }
        }

        internal static Camera Cam
        {
            get
            {
                GameDirector gd = GameDirector.instance;
                if (gd != null && gd.MainCamera != null) return gd.MainCamera;
                // Falls back to Camera.main when the director or its camera is missing.
                return Camera.main;
            }
        }

        internal static bool Alive(PlayerAvatar p)
        {
            return p != null && !p.isDisabled && !p.deadSet;
        }

        internal static bool InTruck(PlayerAvatar p)
        {
            return p != null && p.RoomVolumeCheck != null && p.RoomVolumeCheck.inTruck;
        }

        internal static float Rand(float a, float b) { return UnityEngine.Random.Range(a, b); }
        internal static bool Chance(float p) { return UnityEngine.Random.value < p; }

        internal static float Health01(PlayerAvatar p)
        {
            // A missing player or health component counts as full health, 1.
            if (p == null || p.playerHealth == null) return 1f;
            // The Max keeps a maxHealth of 0 from dividing by zero; 30 of 100 gives 0.3, and
            // health above max clamps to 1.
            return Mathf.Clamp01(p.playerHealth.health / (float)Mathf.Max(1, p.playerHealth.maxHealth));
        }

        internal static Vector3 Eye(PlayerAvatar p)
        {
            if (p != null && p.PlayerVisionTarget != null && p.PlayerVisionTarget.VisionTransform != null)
                return p.PlayerVisionTarget.VisionTransform.position;
            // Without a vision transform this uses 1.5 units above the avatar's origin; a null
            // player gives the world origin.
            return p != null ? p.transform.position + Vector3.up * 1.5f : Vector3.zero;
        }

        internal static int StableHash(string s)
        {
            unchecked
            {
                // FNV-1a over the string's UTF-16 chars. unchecked lets the multiply wrap, and the
                // result depends only on the characters, so it matches on every run. Null hashes
                // to the start value.
                int h = -2128831035;
                if (s != null)
                    for (int i = 0; i < s.Length; i++) { h ^= s[i]; h *= 16777619; }
                return h;
            }
        }

        /// <summary>
        /// -2 means not looked up yet; the mask is resolved on first use and then reused.
        /// </summary>
        private static int visionMask = -2;

        internal static int VisionMask
        {
            get
            {
                if (visionMask == -2)
                {
                    // If the game's lookup throws, every layer counts as an obstruction.
                    try { visionMask = SemiFunc.LayerMaskGetVisionObstruct(); }
                    catch { visionMask = Physics.AllLayers; }
                }
                return visionMask;
            }
        }

        // True if a straight line between the two points is not blocked by world
        // geometry. It says nothing about whether anyone is actually looking.
        internal static bool Clear(Vector3 a, Vector3 b)
        {
            // Trigger colliders are ignored, so only solid geometry blocks the line.
            return !Physics.Linecast(a, b, VisionMask, QueryTriggerInteraction.Ignore);
        }

        // A walkable point near a world position.
        internal static bool NavPoint(Vector3 around, float radius, out Vector3 result)
        {
            UnityEngine.AI.NavMeshHit hit;
            // Only a navmesh point within radius counts; otherwise result is the input position
            // unchanged and the method returns false.
            if (UnityEngine.AI.NavMesh.SamplePosition(around, out hit, radius, UnityEngine.AI.NavMesh.AllAreas))
            {
                result = hit.position;
                return true;
            }
            result = around;
            return false;
        }

        internal static float NearestPlayerDist(Vector3 pos)
        {
            // Stays 9999 when there are no living players.
            float best = 9999f;
            List<PlayerAvatar> pl = Players;
            if (pl == null) return best;
            for (int i = 0; i < pl.Count; i++)
            {
                PlayerAvatar p = pl[i];
                if (!Alive(p)) continue;
                float d = Vector3.Distance(pos, p.transform.position);
                if (d < best) best = d;
            }
            return best;
        }

        internal static bool VisibleToAnyPlayer(Vector3 pos, float maxDist = 45f)
        {
            List<PlayerAvatar> pl = Players;
            if (pl == null) return false;
            for (int i = 0; i < pl.Count; i++)
            {
                PlayerAvatar p = pl[i];
                if (!Alive(p)) continue;
                Vector3 eye = Eye(p);
                // Compares squared distances to avoid a square root; the default 45 becomes 2025.
                if ((eye - pos).sqrMagnitude > maxDist * maxDist) continue;
                // One living player in range with a clear line is enough; which way they face is
                // not checked.
                if (Clear(eye, pos)) return true;
            }
            return false;
        }

        internal static float NearestEnemyDist(Vector3 pos, out Enemy nearest)
        {
            nearest = null;
            float best = 9999f;
            EnemyDirector ed = EnemyDirector.instance;
            // With no director or list, nearest stays null and 9999 is returned.
            if (ed == null || ed.enemiesSpawned == null) return best;
            for (int i = 0; i < ed.enemiesSpawned.Count; i++)
            {
                EnemyParent ep = ed.enemiesSpawned[i];
                if (ep == null || !ep.Spawned || ep.Enemy == null) continue;
                // Prefers the center transform, the same rule EnemyPos uses.
                Vector3 epos = ep.Enemy.CenterTransform != null ? ep.Enemy.CenterTransform.position : ep.Enemy.transform.position;
                float d = Vector3.Distance(pos, epos);
                if (d < best) { best = d; nearest = ep.Enemy; }
            }
            return best;
        }

        internal static Vector3 EnemyPos(Enemy e)
        {
            if (e == null) return Vector3.zero;
            return e.CenterTransform != null ? e.CenterTransform.position : e.transform.position;
        }

        internal static bool LevelReadyForFx()
        {
            GameDirector gd = GameDirector.instance;
            // Only the Main state counts as ready.
            return gd != null && gd.currentState == GameDirector.gameState.Main;
        }
    }
}
