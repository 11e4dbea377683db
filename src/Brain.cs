/*
 * Per-enemy record holding an Enemy reference, last-seen player, position, velocity and time (-999
 * until set), revisit plans and tuning multipliers.
 */
using UnityEngine;

namespace NoiteProfunda;

internal sealed class Brain
{
    public Enemy E;
    public bool VisionApplied;
    public int LastSeenId;
    public Vector3 LastSeenPos;
    public Vector3 LastSeenVel;
    public bool EpisodeOpen;
    public bool RevisitPending;
    public float RevisitAt;
    public Vector3 RevisitPos;
    public float Speed = 1f;
    public float VisionMul = 1f;
    public float Persistence = 0.6f;
    public float LastSeenTime = -999f;
}
