/*
 * A dark human-sized figure at the edge of sight. TrySpawn stands one, when the level is ready and
 * none is up, on the navmesh 9 to 16 m from the local player, in clear line of sight from the eye
 * and in the half the camera faces, turned toward the player. Tick removes it when the player
 * comes within 6 m, looks straight at it for a moment or after a few seconds, with a short blink
 * and static. Reset removes it silently on a new level.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace NoiteProfunda;

// O vulto: parado, olhando pra voce, e some quando voce chega perto ou encara.
internal static class Phantom
{
    private const float Height = 1.9f;
    private static GameObject fig;
    private static Vector3 spot;
    private static float until, stare;

    internal static bool TrySpawn()
    {
        if (!U.LevelReadyForFx() || fig != null) return false;
        PlayerAvatar me = U.Local;
        Camera cam = U.Cam;
        if (me == null || cam == null) return false;
        Vector3 from = me.transform.position, eye = U.Eye(me);
        Vector3 fwd = cam.transform.forward;
        fwd.y = 0f;
        fwd = fwd.sqrMagnitude > 0.0001f ? fwd.normalized : Vector3.forward;
        for (int i = 0; i < 12; i++)
        {
            // A direction within 80 degrees of the flat forward, so the spot lies in the half in view.
            Vector3 dir = Quaternion.Euler(0f, U.Rand(-80f, 80f), 0f) * fwd;
            Vector3 p;
            if (!U.NavPoint(from + dir * U.Rand(9f, 16f), 2f, out p)) continue;
            float d = Vector3.Distance(p, from);
            Vector3 to = p - from;
            to.y = 0f;
            if (d < 9f || d > 16f || Vector3.Dot(to, fwd) <= 0f) continue;
            if (!U.Clear(eye, p + Vector3.up * (Height * 0.75f))) continue;
            return Stand(p, from);
        }
        return false;
    }

    private static bool Stand(Vector3 p, Vector3 player)
    {
        GameObject go = null;
        try
        {
            go = GameObject.CreatePrimitive(PrimitiveType.Capsule);
            go.name = "NoiteProfunda.Phantom";
            // Nothing to bump into or to block a line of sight.
            Collider col = go.GetComponent<Collider>();
            if (col != null) Object.DestroyImmediate(col);
            go.GetComponent<Renderer>().material.color = Color.black;
            // The unit capsule is 2 m tall and 1 m wide.
            go.transform.localScale = new Vector3(0.45f, Height * 0.5f, 0.45f);
            go.transform.position = p + Vector3.up * (Height * 0.5f);
            Vector3 look = player - p;
            look.y = 0f;
            if (look.sqrMagnitude > 0.0001f) go.transform.rotation = Quaternion.LookRotation(look);
        }
        catch (System.Exception e)
        {
            Safe.Report("phantom.spawn", e);
            if (go != null) Object.Destroy(go);
            return false;
        }
        fig = go;
        spot = p;
        stare = 0f;
        until = Time.time + U.Rand(3.5f, 5.5f);
        return true;
    }

    internal static void Tick()
    {
        if (fig == null) return;
        PlayerAvatar me = U.Local;
        Camera cam = U.Cam;
        bool gone = me == null || cam == null || Time.time >= until
                    || Vector3.Distance(me.transform.position, spot) < 6f;
        if (!gone)
        {
            // Straight at it (within 6 degrees) and nothing between: after 0.4 s of staring it goes.
            Vector3 at = fig.transform.position;
            Transform ct = cam.transform;
            if (Vector3.Angle(ct.forward, at - ct.position) < 6f && U.Clear(U.Eye(me), at)) stare += Time.deltaTime;
            else stare = 0f;
            gone = stare >= 0.4f;
        }
        if (!gone) return;
        Object.Destroy(fig);
        fig = null;
        Overlay.Blink(0.15f);
        Sfx.Play2D(Sfx.Static, 0.2f, U.Rand(0.9f, 1.1f));
    }

    internal static void Reset()
    {
        if (fig != null) Object.Destroy(fig);
        fig = null;
    }
}
