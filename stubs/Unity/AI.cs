/*
 * Stand-in for the engine's navmesh: the host registers walkable areas as boxes (a flat floor is a
 * Bounds of zero or small height); every point inside a box is walkable, all on area 0 (mask bit 1).
 * SamplePosition gives the nearest walkable point (the query clamped into the nearest box). The agent
 * walks straight toward its destination at its speed, one engine frame at a time, with no pathfinding.
 */
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        private static readonly List<Bounds> areas = new List<Bounds>();
        /// <summary>Host: adds a walkable box (every point inside it, clamped to, is on the navmesh).</summary>
        public static void AddWalkable(Bounds area) => areas.Add(area);
        public static void ClearWalkable() => areas.Clear();

        /// <summary>Nearest walkable point within maxDistance; false when none is in reach, none is
        /// registered or areaMask leaves out area 0.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            float inf = float.PositiveInfinity;
            hit = new NavMeshHit { position = new Vector3(inf, inf, inf), distance = inf };
            if ((areaMask & 1) == 0) return false;
            foreach (Bounds b in areas)
            {
                Vector3 mn = b.min, mx = b.max, s = sourcePosition;
                Vector3 p = new Vector3(System.Math.Clamp(s.x, mn.x, mx.x), System.Math.Clamp(s.y, mn.y, mx.y), System.Math.Clamp(s.z, mn.z, mx.z));
                float d = (p - s).magnitude;
                if (d <= maxDistance && d < hit.distance)
                    hit = new NavMeshHit { position = p, distance = d, hit = true };
            }
            return hit.hit;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        public Vector3 destination { get; set; }
        public bool hasPath { get; private set; }
        /// <summary>On the navmesh when a walkable point lies within 0.5 m of the agent.</summary>
        public bool isOnNavMesh => NavMesh.SamplePosition(transform.position, out _, 0.5f, NavMesh.AllAreas);
        /// <summary>Heads for the nearest walkable point to target (within 5 m); false when off the navmesh or none.</summary>
        public bool SetDestination(Vector3 target)
        {
            NavMeshHit h = default;
            hasPath = isOnNavMesh && NavMesh.SamplePosition(target, out h, 5f, NavMesh.AllAreas);
            if (hasPath) destination = h.position;
            return hasPath;
        }
        public void ResetPath() { hasPath = false; }
        public bool Warp(Vector3 newPosition) { ResetPath(); transform.position = newPosition; return isOnNavMesh; }

        protected internal override void OnEngineFrame(float dt)
        {
            if (!hasPath || isStopped || dt <= 0f) return;
            Vector3 from = transform.position, to = destination - from;
            float step = speed * dt, left = to.magnitude;
            transform.position = left <= step ? destination : from + to * (step / left);
            if (left <= step) hasPath = false;
        }
    }
}
