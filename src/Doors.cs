/*
 * Finds physics-hinged doors and, on the host, kicks one with a torque so it swings unaided.
 * Nearest and Disturb both call Refresh first, which rebuilds a shared hinge list when Night.GenId
 * changes or its timer lapses. Disturb scores the candidates that survive filtering by distance
 * from a point and applies a velocity-change torque about the chosen hinge's axis.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NoiteProfunda
{
    // Doors that move by themselves.
    //
    // FindObjectsByType<PhysGrabHinge> is the expensive call, so results are
    // cached per night and refreshed at most every 20 seconds. Hinges can break
    // or be disabled meanwhile, which is why the cache is filtered on every use.
    internal static class Doors
    {
        private static readonly List<PhysGrabHinge> cache = new List<PhysGrabHinge>();
        /// <summary>
        /// Compared with Night.GenId; a new generation forces a rebuild even before the 20 seconds
        /// are up.
        /// </summary>
        private static int cacheGen = int.MinValue;
        private static float nextRefresh;

        private static void Refresh()
        {
            float now = Time.time;
            // The scan is skipped only while both the generation matches and the timer has not
            // expired.
            if (cacheGen == Night.GenId && now < nextRefresh) return;
            cacheGen = Night.GenId;
            nextRefresh = now + 20f;
            cache.Clear();
            PhysGrabHinge[] all = UnityEngine.Object.FindObjectsByType<PhysGrabHinge>(FindObjectsSortMode.None);
            for (int i = 0; i < all.Length; i++)
                if (all[i] != null) cache.Add(all[i]);
        }

        private static bool Usable(PhysGrabHinge h)
        {
            return h != null && h.isActiveAndEnabled && !h.dead && !h.broken;
        }

        // The closest usable door to a point, between minD and maxD, on the same floor.
        internal static PhysGrabHinge Nearest(Vector3 pos, float minD, float maxD)
        {
            Refresh();
            PhysGrabHinge best = null;
            // bestD starts at maxD, so doors at maxD or farther never qualify, and each match
            // tightens the bound.
            float bestD = maxD;
            for (int i = 0; i < cache.Count; i++)
            {
                PhysGrabHinge h = cache[i];
                if (!Usable(h)) continue;
                float d = Vector3.Distance(pos, h.transform.position);
                if (d < minD || d >= bestD) continue;
                if (Mathf.Abs(h.transform.position.y - pos.y) > 3.5f) continue; // not across floors
                best = h;
                bestD = d;
            }
            return best;
        }

        // Swing one door near the players. Returns whether anything moved.
        // Host only: clients do nothing here.
        internal static bool Disturb(Vector3 around)
        {
            if (!U.IsHost) return false;

            Refresh();
            PhysGrabHinge pick = null;
            float bestScore = float.MaxValue;
            for (int i = 0; i < cache.Count; i++)
            {
                PhysGrabHinge h = cache[i];
                if (!Usable(h) || h.joint == null) continue;

                PhysGrabObject pgo = h.physGrabObject;
                // Kinematic or unspawned bodies are skipped because torque would not move a
                // kinematic rigidbody.
                if (pgo == null || pgo.rb == null || pgo.rb.isKinematic || !pgo.spawned) continue;

                // Never an object somebody is holding.
                if (pgo.playerGrabbing != null && pgo.playerGrabbing.Count > 0) continue;

                // Between 4 and 15 units away, preferably around 8, on the same
                // floor, and not right next to any player.
                Vector3 p = h.transform.position;
                float d = Vector3.Distance(around, p);
                if (d < 4f || d > 15f) continue;
                if (Mathf.Abs(p.y - around.y) > 3.5f) continue;
                if (U.NearestPlayerDist(p) < 2.2f) continue;
                // The random term adds 0 to 3: a door at 8 units scores 0 to 3, one at 10 scores 2
                // to 5, one at 12 scores 4 to 7. A door near 8 usually wins, but one within a few
                // units can beat it.
                float score = Mathf.Abs(d - 8f) + UnityEngine.Random.value * 3f;
                if (score < bestScore) { bestScore = score; pick = h; }
            }
            if (pick == null) return false;

            Rigidbody rb = pick.physGrabObject.rb;
            // joint.axis is turned from the hinge's local space into world space before use as a
            // torque direction.
            Vector3 axis = pick.transform.TransformDirection(pick.joint.axis).normalized;
            // A zero axis normalizes to zero, so this catches a degenerate joint and nothing
            // moves.
            if (axis.sqrMagnitude < 0.5f) return false;
            float angle = pick.joint.angle;
            // A closed door, or one within 4 degrees of its rest angle, gets a kick of 0.55 to 0.9
            // in a random direction.
            if (pick.closed || Mathf.Abs(angle) < 4f)
            {
                float dir = UnityEngine.Random.value < 0.5f ? 1f : -1f;
                rb.AddTorque(axis * dir * UnityEngine.Random.Range(0.55f, 0.9f), ForceMode.VelocityChange);
            }
            else
            {
                // Already open: now and then a hard shove back toward shut,
                // otherwise a lighter push the same way.
                float mag = UnityEngine.Random.value < 0.35f
                    ? UnityEngine.Random.Range(2.2f, 3.0f)
                    : UnityEngine.Random.Range(0.9f, 1.4f);
                // Both branches push against the sign of the current angle; at an angle of -30 the
                // torque runs along +axis.
                rb.AddTorque(-axis * Mathf.Sign(angle) * mag, ForceMode.VelocityChange);
            }
            return true;
        }
    }
}
