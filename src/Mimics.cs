/*
 * Once per night, picks a few grabbable valuables as mimics and polls them; the first time a
 * player holds one, every client plays the scare locally, and the host also jolts the object,
 * sends enemies to investigate and raises its value. Tick runs Choose lazily once the night has
 * been live for 5 s. Choose ranks candidates by a hash of the night seed and an id that is the
 * same on every client in multiplayer, so all clients can arrive at the same set. Reset and OnLive
 * clear the selection so the next Tick chooses again.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

namespace NoiteProfunda;

/// <summary>Mimic valuables: from night 2 a valuable may be secretly "occupied" (one at most, 35% of nights;
/// 2–4 on a mimic night). When a player picks one up: a 3D creature vocalization, a metal scrape, a brief
/// flicker nearby, a scare, a jolt, enemies sent to investigate and an inflated value. Seed-deterministic;
/// only tiny to medium valuables away from the truck are chosen.</summary>
internal static class Mimics
{
    private sealed class Entry
    {
        public ValuableObject V;
        /// <summary>
        /// Set once an entry has triggered or its object is gone; a fired entry is never checked
        /// again.
        /// </summary>
        public bool Fired;
    }

    private static readonly List<Entry> list = new List<Entry>();
    /// <summary>
    /// Set even when zero mimics are wanted, so Choose runs only once until the next Reset or
    /// OnLive.
    /// </summary>
    private static bool chosen;
    private static float nextCheck;

    internal static void Reset() { list.Clear(); chosen = false; }
    internal static void OnLive() { list.Clear(); chosen = false; }

    private static int Wanted()
    {
        if (!Cfg.WorldOn || Night.Number <= 1) return 0;
        int h = U.StableHash("mimic|" + Night.Seed);
        // On a mimic night the count is 2 + h mod 3, so 2 to 4; otherwise h mod 100 below 35 gives
        // exactly one.
        if (Night.Mod == NightMod.Mimics) return 2 + (int)((uint)h % 3u);
        return (uint)h % 100u < 35u ? 1 : 0;
    }

    private static Vector3 TruckPos()
    {
        try
        {
            LevelGenerator lg = LevelGenerator.Instance;
            if (lg != null && lg.LevelPathTruck != null) return lg.LevelPathTruck.transform.position;
        }
        catch { }
        // A NaN x marks "no truck found"; Choose then skips the distance filter.
        return new Vector3(float.NaN, 0f, 0f);
    }

    private static void Choose()
    {
        chosen = true;
        list.Clear();
        int want = Wanted();
        if (want <= 0) return;
        ValuableDirector vd = ValuableDirector.instance;
        if (vd == null || vd.valuableList == null) return;
        Vector3 truck = TruckPos();
        bool hasTruck = !float.IsNaN(truck.x);
        // In multiplayer the id is the PhotonView ViewID rather than the list index; valuables
        // without a valid view are skipped.
        bool net = U.Multi;
        List<KeyValuePair<int, ValuableObject>> ranked = new List<KeyValuePair<int, ValuableObject>>();
        for (int i = 0; i < vd.valuableList.Count; i++)
        {
            ValuableObject v = vd.valuableList[i];
            if (v == null || v.physGrabObject == null) continue;
            // Relies on the enum order: any volume type after Medium is excluded.
            if (v.volumeType > ValuableVolume.Type.Medium) continue; // tiny to medium only
            // Valuables within 15 m of the truck are never chosen.
            if (hasTruck && Vector3.Distance(v.transform.position, truck) < 15f) continue;
            int id;
            if (net)
            {
                PhotonView pv = v.photonView;
                if (pv == null || pv.ViewID == 0) continue;
                id = pv.ViewID;
            }
            else id = i;
            int h = U.StableHash(Night.Seed + ":" + id);
            ranked.Add(new KeyValuePair<int, ValuableObject>(h, v));
        }
        // Ascending by hash; the first want entries become mimics, or fewer when there are not
        // enough candidates.
        ranked.Sort((a, b) => a.Key.CompareTo(b.Key));
        for (int i = 0; i < ranked.Count && list.Count < want; i++) list.Add(new Entry { V = ranked[i].Value });
    }

    internal static void Tick()
    {
        if (!Cfg.WorldOn) return;
        if (!chosen)
        {
            if (Night.LiveTime < 5f) return;
            Choose();
        }
        if (list.Count == 0) return;
        float now = Time.time;
        if (now < nextCheck) return;
        // Polled at most ten times per scaled-time second.
        nextCheck = now + 0.1f;
        for (int i = 0; i < list.Count; i++)
        {
            Entry e = list[i];
            if (e.Fired) continue;
            ValuableObject v = e.V;
            // A destroyed valuable or one without a grab object is marked fired so it is dropped
            // from polling.
            if (v == null || v.physGrabObject == null) { e.Fired = true; continue; }
            PhysGrabObject pgo = v.physGrabObject;
            if (pgo.playerGrabbing == null || pgo.playerGrabbing.Count == 0) continue;
            // Marked before Trigger runs, so a throwing Trigger never repeats for the same
            // valuable.
            e.Fired = true;
            // every client (host included); jolt + investigate stay host-side; the value forgery is an RPC
            try { Trigger(v, pgo); }
            catch (System.Exception ex) { Safe.Report("mimic", ex); }
        }
    }

    private static void Trigger(ValuableObject v, PhysGrabObject pgo)
    {
        Vector3 at = pgo.centerPoint;
        // A zero centre point falls back to the object's transform position.
        if (at == Vector3.zero) at = v.transform.position;

        AudioClip voice = Sfx.RandomCreature();
        if (voice != null) Sfx.Play3D(voice, at, 0.95f, Random.Range(1.15f, 1.35f), 1.4f);
        Sfx.Play3D(Sfx.Scrape, at, 0.8f, 1.6f, 1.2f);
        if (!Cfg.Gentle) LightFx.FlickerAround(at, 9f, 1.4f, false, 8, false); // brief flicker nearby
        Horror.MimicScare(at);

        // Everything below runs on the host only.
        if (!U.IsHost) return;

        try
        {
            // brief jolt: indestructible for a moment, then a kick upwards and a spin.
            pgo.OverrideIndestructible(1.5f);
            // Kinematic bodies are not pushed; VelocityChange makes the kick independent of mass.
            if (pgo.rb != null && !pgo.rb.isKinematic)
            {
                pgo.rb.AddForce(Vector3.up * 2.2f + Random.insideUnitSphere * 1.2f, ForceMode.VelocityChange);
                pgo.rb.AddTorque(Random.insideUnitSphere * 6f, ForceMode.VelocityChange);
            }
        }
        catch (System.Exception ex) { Safe.Report("mimic.jolt", ex); }

        try
        {
            EnemyDirector ed = EnemyDirector.instance;
            if (ed != null) ed.SetInvestigate(at, 18f, false);
        }
        catch (System.Exception ex) { Safe.Report("mimic.investigate", ex); }

        try
        {
            if (v.dollarValueSet && v.dollarValueCurrent > 0f)
            {
                // Value ×1.6 rounded to the nearest 100, but at least current + 100: 450 → 720 →
                // 700; 100 → 160 → 200, which equals the 200 floor.
                float display = Mathf.Round(v.dollarValueCurrent * 1.6f / 100f) * 100f;
                display = Mathf.Max(display, v.dollarValueCurrent + 100f);
                // The original value is raised too, so the current value never exceeds it.
                v.dollarValueOriginal = Mathf.Max(v.dollarValueOriginal, display);
                v.dollarValueCurrent = display;
                // Sent to the other clients only; the host has already applied the value above.
                if (U.Multi && v.photonView != null && v.photonView.ViewID != 0)
                    v.photonView.RPC("DollarValueSetRPC", RpcTarget.Others, display);
            }
        }
        catch (System.Exception ex) { Safe.Report("mimic.value", ex); }
    }
}
