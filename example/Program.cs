/*
 * The example host: `dotnet run --project example -- [nights]` (default 3). Loads the plugin the
 * way the loader does (working folder ./run, config in run/BepInEx/config), plays the main menu for
 * some simulated seconds, then the nights one after another: four simulated minutes at 30 fps each,
 * the local player wandering the level and grabbing valuables, the teammate speaking now and then,
 * extraction points completed along the way. Prints the mod's log as it comes and, per night, an
 * account read back from the stand-ins. No mod logic here.
 */
using System;
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

namespace NoiteProfunda.Example;

public static class Program
{
    /// <summary>
    /// Each night is simulated for this many seconds, so at 30 fps Scene.Run performs 240 × 30 =
    /// 7200 engine steps per night.
    /// </summary>
    const float NightSeconds = 240f;
    /// <summary>The room of the whole run (the nights' seeds follow it).</summary>
    const string Room = "sala-17";

    public static void Main(string[] args)
    {
        // A missing, non-numeric, zero or negative argument falls back to 3 nights, so "abc", "0"
        // and "-2" all give 3, while "5" gives 5.
        int nights = args.Length > 0 && int.TryParse(args[0], out int n) && n > 0 ? n : 3;
        // A fixed seed, so the host's own draws (sprints, speaking times, clip lengths) come out
        // the same on each run.
        UnityEngine.Random.InitState(2024);
        // LoadPlugin also changes the working folder to run, so the mod's config and files land
        // there rather than beside the project.
        Scene.LoadPlugin(Path.Combine(Directory.GetCurrentDirectory(), "run"));

        Menu menu = Scene.BuildMenu();
        LocalizationManager.instance.localeCode = "pt-BR";
        // The lights' starting intensities, taken before any frame runs, are the baseline the
        // dimming count compares against.
        float[] lit = menu.Lights.Select(l => l.intensity).ToArray();
        int dimmed = 0;
        // This counts light-frame pairs, not frames. One frame with two lights more than 0.01
        // below their baseline adds 2, and 20 s at 30 fps gives 600 frames to check.
        Scene.Run(20f, 30f, t => { for (int i = 0; i < lit.Length; i++) if (menu.Lights[i].intensity < lit[i] - 0.01f) dimmed++; });
        // Find only looks at direct children of the left panel, and a missing title prints as
        // "(nenhum)".
        Transform title = menu.Left.Find("NoiteProfunda.Title");
        Console.WriteLine("Menu: titulo do mod '" + (title != null ? title.GetComponent<TMPro.TextMeshProUGUI>()?.text : "(nenhum)")
            + "', quadros com luz piscando " + dimmed + ", " + Sounds());
        Console.WriteLine("Menu: evento sazonal " + GameManager.instance.currentGameEvent + ", " + OverlayLine());

        // The night index doubles as the number of completed levels, so night 0 builds the first
        // level of the run.
        for (int night = 0; night < nights; night++) PlayNight(night);
    }

    static void PlayNight(int completed)
    {
        AudioSource.Played.Clear(); SemiFunc.FocusTexts.Clear(); PhotonNetwork.Sent.Clear();
        // Every night reuses the same room name; the level itself cycles, so a fourth night
        // (completed 3) plays the first level again.
        Level L = Scene.BuildLevel(completed, true, Room);
        int num = completed + 1;
        Console.WriteLine("Noite " + num + ": titulo '" + L.Loading.levelNumberText.text + "', linha '" + L.Loading.levelNameText.text.Replace("\n", " / ") + "'");

        // The truck point is left out of the walk, so the player loops over the eight other room
        // points.
        Vector3[] path = L.Points.Where(p => p != L.Truck).Select(p => p.transform.position).ToArray();
        int leg = 0, grabbed = -1;
        // Timers are in seconds since the night began: the teammate first speaks at 15 s, the
        // local player at 50 s, and enemies roam from the first frame.
        float nextMate = 15f, nextMe = 50f, nextRoam = 0f, sprintUntil = 0f, releaseAt = 0f, start = Time.time;
        int extractions = 0;
        Scene.Run(NightSeconds, 30f, now =>
        {
            // Time.time keeps running across the menu and earlier nights, so every timer works on
            // t, not now.
            float t = now - start;
            // The local player walks from point to point, sprinting now and then.
            Vector3 pos = L.Local.transform.position, to = path[leg % path.Length];
            // The flag uses the sprintUntil of earlier frames, so a sprint drawn this frame starts
            // on the next one. At 0.002 per frame and 30 fps, a sprint comes about every 17 s on
            // average.
            L.Local.isSprinting = t < sprintUntil;
            if (UnityEngine.Random.value < 0.002f) sprintUntil = t + 3f;
            Vector3 d = to - pos; d.y = 0f;
            // Walk and sprint speeds of 1.6 and 4 m/s become 0.053 m and 0.133 m per frame.
            float step = (L.Local.isSprinting ? 4f : 1.6f) / 30f;
            // Within one step of the target, the player snaps onto it and the next point becomes
            // the target; otherwise it moves one step and faces the way it walks.
            if (d.magnitude <= step) { leg++; Scene.Move(L.Local, to); }
            else { Scene.Move(L.Local, pos + d.normalized * step); L.Local.transform.forward = d.normalized; }
            // Grabs a valuable it passes by, holds it for ten seconds.
            if (grabbed < 0 || t > releaseAt)
            {
                // A held valuable is released after ten seconds, and the search that follows uses
                // the player's position from before this frame's move.
                if (grabbed >= 0) { L.Local.physGrabber.Release(); grabbed = -1; }
                for (int i = 0; i < L.Valuables.Count; i++)
                    if (Vector3.Distance(L.Valuables[i].transform.position, pos) < 2.5f && i != grabbed)
                    { L.Local.physGrabber.Grab(L.Valuables[i].physGrabObject); grabbed = i; releaseAt = t + 10f; break; }
            }
            // The teammate speaks every 20 to 40 s, for 1.2 to 3 s each time.
            if (t >= nextMate) { nextMate = t + UnityEngine.Random.Range(20f, 40f); Scene.Speak(L.Mate, UnityEngine.Random.Range(1.2f, 3f)); }
            if (t >= nextMe) { nextMe = t + UnityEngine.Random.Range(40f, 70f); Scene.Speak(L.Local, UnityEngine.Random.Range(1.2f, 2.5f)); }
            // Every 5 s, any idle spawned enemy gets a new roam destination.
            if (t >= nextRoam) { nextRoam = t + 5f; Scene.Roam(L); }
            // Three extractions complete, at 60, 120 and 180 s into the night.
            if (extractions < 3 && t >= 60f * (extractions + 1)) { extractions++; RoundDirector.instance.ExtractionPointCompleted(); }
        });

        Console.WriteLine("Noite " + num + ": focos " + SemiFunc.FocusTexts.Count + (SemiFunc.FocusTexts.Count > 0
            ? " (" + string.Join(" | ", SemiFunc.FocusTexts.Select(f => f.text)) + ")" : ""));
        Console.WriteLine("Noite " + num + ": evento sazonal " + GameManager.instance.currentGameEvent + ", " + Sounds());
        // Investigations sent through the director are counted apart from ones triggered directly
        // on each enemy's state, next to the enemies' vision triggers.
        Console.WriteLine("Noite " + num + ": investigacoes pedidas ao diretor " + EnemyDirector.instance.InvestigateCalls.Count
            + ", vindas direto aos inimigos " + L.Enemies.Sum(e => e.Enemy.StateInvestigate.triggered)
            + ", vistas " + L.Enemies.Sum(e => e.Enemy.Vision.triggers));
        // Each valuable prints as its built value followed by its current value.
        Console.WriteLine("Noite " + num + ": valores " + string.Join(", ", L.Valuables.Select(v => v.valueMin + "->" + v.dollarValueCurrent)));
        Console.WriteLine("Noite " + num + ": eventos de rede enviados " + PhotonNetwork.Sent.Count
            + (PhotonNetwork.Sent.Count > 0 ? " (codigos " + string.Join(",", PhotonNetwork.Sent.Select(s => s.Code)) + ")" : "")
            + ", RPCs " + L.Valuables.Sum(v => v.photonView.SentRpcs.Count));
        // Lamp light is the mean intensity as a percentage of the 1.2 it was built with, so a mean
        // of 0.9 prints 75%.
        Console.WriteLine("Noite " + num + ": glitches " + (CameraGlitch.Instance.shortCount + CameraGlitch.Instance.tinyCount)
            + ", tremores " + L.Camera.GetComponent<CameraShake>().shakes + ", vinhetas " + PostProcessing.Instance.vignetteOverrides
            + ", passos " + Materials.Instance.Impulses.Count + ", empurroes em portas " + L.Doors.Sum(p => p.physGrabObject.rb.Torques.Count)
            + ", luz das lampadas " + Mathf.RoundToInt(100f * L.Lamps.Average(l => l.lightComponent.intensity) / 1.2f) + "%, " + OverlayLine());
    }

    static string Sounds()
    {
        // The object cast tests the reference itself, not the engine's overloaded equality;
        // entries without a clip are grouped under "?". Groups keep the order of each name's first
        // play.
        var names = AudioSource.Played.GroupBy(p => (object)p.clip != null ? p.clip.name : "?").Select(g => g.Key + " x" + g.Count());
        return "sons tocados " + AudioSource.Played.Count + " (" + string.Join(", ", names) + ")";
    }

    static string OverlayLine()
    {
        GameObject root = Engine.Objects<GameObject>(true).FirstOrDefault(g => g.name == "NoiteProfunda.Overlay");
        if (root == null) return "overlay ausente";
        // Without the true argument, GetComponentsInChildren skips inactive objects, so "visible"
        // counts active layers with alpha above 0.01, while the total below counts inactive ones
        // too.
        int on = root.GetComponentsInChildren<RawImage>().Count(r => r.color.a > 0.01f);
        return "overlay com " + root.GetComponentsInChildren<RawImage>(true).Length + " camadas (" + on + " visiveis)";
    }
}
