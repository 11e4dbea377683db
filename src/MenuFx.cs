/*
 * Drives the main-menu mood every frame from Tick: a breathing vignette with timed pulses and a
 * sound, a looping drone that fades in and out, a glitching title and an optional snow strip
 * parented under the menu logo, one rotating caption, and short flickers of the scene's lights.
 * All state is static and kept between frames. When the menu is not showing, Tick fades the drone,
 * restores any dimmed lights and forgets the page, so the next visit builds everything again.
 * Attach must succeed before the title can animate or lights can flicker, because it creates the
 * title and collects the lights.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace NoiteProfunda;

/// <summary>Menu: deep-red pulses every 7–13 s, emergency lights that flicker with fake failures, and a
/// handful of chilling lines shown one at a time at the bottom of the screen.</summary>
internal static class MenuFx
{
    /// <summary>
    /// The page Attach last built onto; cleared on leaving the menu so a return triggers a fresh
    /// Attach.
    /// </summary>
    private static MenuPageMain page;
    private static RectTransform logo, titleRt;
    private static TextMeshProUGUI title;
    private static RawImage snowCap;
    private static Texture2D snowTex;
    private static AudioSource drone;
    private static float droneVol;
    /// <summary>
    /// All timers are in unscaled seconds. pulseAt starts at -10 so the pulse term is zero at
    /// start: at now = 0, 1 - (0 - (-10)) / 1.6 = -5.25, which clamps to 0.
    /// </summary>
    private static float nextGlitch, glitchUntil, nextPulse, lineSince, attachTry, nextFlicker, flickerUntil, flickerSeed, pulseAt = -10f;
    private static bool flickering;
    /// <summary>
    /// -1 means no caption picked yet, which forces a pick on the first Lines call.
    /// </summary>
    private static int lineIdx = -1;

    private static bool InMenu()
    {
        // Any exception while querying the game's run state counts as not in the menu, so the
        // check never breaks the frame.
        try
        {
            RunManager rm = RunManager.instance;
            if (rm == null || rm.levelCurrent == null) return false;
            return SemiFunc.MenuLevel();
        }
        catch { return false; }
    }

    internal static void Tick()
    {
        SeasonLate.Tick();

        // With the opening effects off this is false, so the drone fades out and the cleanup below
        // runs just as when leaving the menu.
        bool menu = Cfg.OpeningOn && InMenu();
        DroneTick(menu);
        if (!menu)
        {
            // Intensities are restored before the lists are dropped; otherwise a light dimmed
            // mid-burst would stay dimmed.
            if (flickering) EndFlicker();
            if (lights.Count > 0) { lights.Clear(); lightBase.Clear(); }
            page = null;
            return;
        }

        float now = Time.unscaledTime;
        // The pulse falls linearly from 1 to 0 over 1.6 s after pulseAt; 0.8 s after a pulse it is
        // 0.5.
        float pulse = Mathf.Clamp01(1f - (now - pulseAt) / 1.6f);
        // Breathing alone keeps the vignette between 0.24 and 0.36; a fresh pulse adds up to 0.25,
        // for a peak near 0.61.
        Overlay.MenuVignette = 0.30f + 0.06f * Mathf.Sin(now * 1.3f) + pulse * 0.25f;
        Overlay.MenuVignetteColor = Seasonal.IsWinter
            ? new Color(0.05f, 0.08f, 0.16f)
            : new Color(0.32f, 0f, 0f);
        // nextPulse starts at 0, so the first menu frame fires a pulse at once.
        if (now >= nextPulse)
        {
            nextPulse = now + Random.Range(7f, 13f);
            pulseAt = now;
            Sfx.Play2D(Sfx.MenuPulse, 0.18f, Random.Range(0.92f, 1.05f));
        }

        if (Seasonal.IsWinter) Overlay.SnowWanted = true;

        MenuPageMain pm = MenuPageMain.instance;
        // Attach is retried at most every 0.5 s while the page changed or the title is missing,
        // including when an earlier Attach returned early because layout was not ready.
        if (pm != null && (pm != page || title == null) && now >= attachTry)
        {
            attachTry = now + 0.5f;
            Attach(pm);
        }
        if (title != null) AnimateTitle(now);
        Lines(now, pm != null);
        LightsTick(now);
    }

    private static void DroneTick(bool menu)
    {
        float target = menu ? 0.12f : 0f;
        // Fades in at 0.05 per second (about 2.4 s to reach 0.12) and out at 0.25 per second
        // (about 0.5 s).
        droneVol = Mathf.MoveTowards(droneVol, target, Time.unscaledDeltaTime * (menu ? 0.05f : 0.25f));
        // Near silence stops playback but keeps the AudioSource for reuse.
        if (droneVol <= 0.001f) { if (drone != null && drone.isPlaying) drone.Stop(); return; }
        if (drone == null)
        {
            GameObject host = Plugin.Host;
            // Without a host object nothing is created and the next frame tries again.
            if (host == null) return;
            drone = host.AddComponent<AudioSource>();
            drone.playOnAwake = false;
            drone.loop = true;
            drone.spatialBlend = 0f;
            drone.clip = Sfx.Drone;
            drone.ignoreListenerPause = true;
        }
        // Checked every frame, so a group that was null when the source was created is filled in
        // later.
        if (drone.outputAudioMixerGroup == null) drone.outputAudioMixerGroup = Sfx.SfxGroup;
        drone.volume = droneVol;
        if (!drone.isPlaying) drone.Play();
    }

    private static RectTransform FindLogo(MenuPageMain p)
    {
        try
        {
            // Prefers the first MenuLogoHalloweenOverlay in the scene when its transform is a
            // RectTransform; a lookup failure falls through to the page's left panel.
            MenuLogoHalloweenOverlay ov = Object.FindFirstObjectByType<MenuLogoHalloweenOverlay>();
            if (ov != null && ov.transform is RectTransform rt) return rt;
        }
        catch { }
        return p.rectTransformLeft;
    }

    /// <summary>Builds the title + snow cap under the Halloween logo if present, else under the page's left
    /// panel. The vanilla logo is never destroyed; ours are thin children.</summary>
    private static void Attach(MenuPageMain p)
    {
        try
        {
            RectTransform hostRt = FindLogo(p);
            if (hostRt == null) return;
            float lh = hostRt.rect.height;
            if (lh < 1f) return; // not laid out yet
            // page and logo are set only after the height check, so an unlaid host leaves page
            // unchanged and Tick retries.
            page = p;
            logo = hostRt;
            // The game's marketing title font, or null when that text is missing; the title keeps
            // TMP's default font in that case.
            TMP_FontAsset font = p.marketingTitleText == null ? null : p.marketingTitleText.font;
            Txt.SetReferenceFont(font);

            // The previous title is destroyed so repeated Attach calls never stack copies.
            if (title != null) Object.Destroy(title.gameObject);
            GameObject go = new GameObject("NoiteProfunda.Title", typeof(RectTransform), typeof(CanvasRenderer)) { layer = hostRt.gameObject.layer };
            titleRt = go.GetComponent<RectTransform>();
            titleRt.SetParent(hostRt, false);
            // Stretched across the host's bottom edge, 24% of its height tall and raised 2%; with
            // lh = 200 that is 48 units tall, 4 up.
            titleRt.anchorMin = new Vector2(0f, 0f); titleRt.anchorMax = new Vector2(1f, 0f);
            titleRt.pivot = new Vector2(0.5f, 0.5f);
            titleRt.sizeDelta = new Vector2(0f, lh * 0.24f);
            titleRt.anchoredPosition = new Vector2(0f, lh * 0.02f);
            title = go.AddComponent<TextMeshProUGUI>();
            if (font != null) title.font = font;
            title.raycastTarget = false;
            title.alignment = TextAlignmentOptions.Center;
            title.enableAutoSizing = true;
            title.fontSizeMin = 4f;
            title.fontSizeMax = Mathf.Max(8f, lh * 0.20f);
            title.characterSpacing = 14f;
            title.fontStyle = FontStyles.Bold;
            title.text = Loc.Ui("brand", font);
            title.color = new Color(0.82f, 0.07f, 0.07f, 1f);

            // The snow strip is rebuilt on each Attach and exists only in winter.
            if (snowCap != null) Object.Destroy(snowCap.gameObject);
            snowCap = null;
            if (Seasonal.IsWinter)
            {
                GameObject sn = new GameObject("NoiteProfunda.Snow", typeof(RectTransform), typeof(CanvasRenderer), typeof(RawImage)) { layer = hostRt.gameObject.layer };
                RectTransform rt = sn.GetComponent<RectTransform>();
                rt.SetParent(hostRt, false);
                rt.anchorMin = new Vector2(0f, 1f); rt.anchorMax = new Vector2(1f, 1f);
                rt.pivot = new Vector2(0.5f, 0.5f);
                // Anchors already span the full width, so the x size adds 4% of host width on top;
                // height is 16% of lh, nudged down 2% so it sits on the logo's top edge.
                rt.sizeDelta = new Vector2(hostRt.rect.width * 0.04f, lh * 0.16f);
                rt.anchoredPosition = new Vector2(0f, -lh * 0.02f);
                snowCap = sn.GetComponent<RawImage>();
                snowCap.raycastTarget = false;
                snowCap.texture = SnowTexture();
            }

            // Lights are collected on every Attach, so they match the scene the page belongs to.
            CollectLights();
        }
        catch (System.Exception e) { Safe.Report("menu.attach", e); }
    }

    /// <summary>Procedural snow strip: per-column jagged heights (deterministic), one lit clean tier of 2.</summary>
    private static Texture2D SnowTexture()
    {
        // Built once and cached; the hide flag keeps it from being unloaded as unused between menu
        // visits.
        if (snowTex != null) return snowTex;
        const int W = 160, H = 20;
        snowTex = new Texture2D(W, H, TextureFormat.RGBA32, false);
        snowTex.filterMode = FilterMode.Point;
        snowTex.wrapMode = TextureWrapMode.Clamp;
        snowTex.hideFlags = HideFlags.DontUnloadUnusedAsset;
        Color32[] px = new Color32[W * H];
        // Fixed seed, so the strip has the same shape every time it is built.
        System.Random rng = new System.Random(1225);
        for (int x = 0; x < W; x++)
        {
            // Lowest snow row of this column: 6 plus two sine waves, clamped to 2..16; at x = 0 it
            // is 6 + 0 + 2·sin 1.3 ≈ 7.9, truncated to 7.
            int bottom = Mathf.Clamp((int)(6 + 3f * Mathf.Sin(x * 0.21f) + 2f * Mathf.Sin(x * 0.53f + 1.3f)), 2, 16);
            // About 6% of columns get that lower bound dropped by 3 to 6 rows, floored at 0.
            if (rng.NextDouble() < 0.06) bottom = Mathf.Max(0, bottom - rng.Next(3, 7)); // the odd chunk gone
            // Top snow row varies from 15 to 18; at x = 0 it is 18 - (int)1.5 = 17.
            int top = 18 - (int)(1.5f + Mathf.Sin(x * 0.37f) * 1.5f);
            for (int y = 0; y < H; y++) // y low→high (texture coords bottom-up = UI bottom-up)
            {
                // Pixels outside bottom..top (inclusive) are fully transparent.
                bool snow = y >= bottom && y <= top;
                // The top two filled rows are white; lower rows use 232 for red and green while
                // blue stays 255.
                byte tint = (byte)(y > top - 2 ? 255 : 232); // 2 lit rows, rest shadowed
                px[y * W + x] = snow ? new Color32(tint, tint, 255, 255) : new Color32(0, 0, 0, 0);
            }
        }
        snowTex.SetPixels32(px);
        // Uploads without mipmaps and drops the CPU-side pixel copy, so the pixels can't be read
        // or edited after this.
        snowTex.Apply(false, true);
        return snowTex;
    }

    /// <summary>The logo glitch: bursts every 1.8–5.5 s lasting 120–350 ms — random letter swaps, a small
    /// jitter and a pale/dark-red colour flip — then straight back to the slowly breathing red.</summary>
    private static void AnimateTitle(float now)
    {
        if (title == null || titleRt == null) return;
        // 100 is used as the height when the logo reference is gone.
        float lh = logo != null ? logo.rect.height : 100f;
        if (now >= nextGlitch)
        {
            // nextGlitch starts at 0, so a burst is scheduled on the first animated frame.
            nextGlitch = now + Random.Range(1.8f, 5.5f);
            glitchUntil = now + Random.Range(0.12f, 0.35f);
        }
        // Gentle mode keeps the schedule but never shows a burst.
        bool glitch = now < glitchUntil && !Cfg.Gentle;
        // Rebuilt each frame and compared below, so the plain text returns on the first frame
        // after a burst.
        string baseline = Loc.Ui("brand", title.font);
        if (glitch)
        {
            _sb.Length = 0;
            for (int i = 0; i < baseline.Length; i++)
            {
                char c = baseline[i];
                // Spaces are kept; every other character has a 25% chance per frame of becoming a
                // random glitch symbol.
                if (c != ' ' && Random.value < 0.25f) c = GlitchChars[Random.Range(0, GlitchChars.Length)];
                _sb.Append(c);
            }
            title.text = _sb.ToString();
            // Jitter up to 1.5% of logo height on each axis; lh = 200 gives ±3 around the resting
            // offset.
            float off = lh * 0.015f;
            titleRt.anchoredPosition = new Vector2(Random.Range(-off, off), lh * 0.02f + Random.Range(-off, off));
            title.color = Random.value < 0.5f ? new Color(1f, 0.9f, 0.9f, 1f) : new Color(0.6f, 0f, 0f, 0.8f);
        }
        else
        {
            if (title.text != baseline) title.text = baseline;
            titleRt.anchoredPosition = new Vector2(0f, lh * 0.02f);
            // Perlin noise keeps the alpha breathing between about 0.78 and 1.0.
            float t = 0.78f + 0.22f * Mathf.PerlinNoise(now * 0.8f, 3.7f);
            title.color = new Color(0.82f, 0.07f, 0.07f, t);
        }
    }

    /// <summary>One chilling line on screen every ~10 s, faded in and out.</summary>
    private static void Lines(float now, bool mainPage)
    {
        if (!mainPage) return;
        // A new line is picked on the first call and then every 10 s.
        if (lineIdx < 0 || now - lineSince > 10f)
        {
            int n = Strings.MenuKeys.Length;
            int pick = Random.Range(0, n);
            // Steps to the next index to avoid repeating the current line; with a single key the
            // same line repeats.
            if (pick == lineIdx) pick = (pick + 1) % n;
            lineIdx = pick;
            lineSince = now;
        }
        float age = now - lineSince;
        // Alpha ramps up over the first second, holds to 5.5 s and fades out by 6.5 s, then stays
        // 0 until the next pick; at age 6 it is 0.5, shown at 0.5 × 0.85.
        float a = age < 1f ? age : age < 5.5f ? 1f : Mathf.Clamp01(6.5f - age);
        Overlay.Caption(Loc.Ui(Strings.MenuKeys[lineIdx], Txt.RefFont), a * 0.85f, Txt.RefFont);
    }

    // ----------------------------------------------------------------- light flicker

    private static void CollectLights()
    {
        // A running flicker is restored before the lists are replaced, so no light keeps a dimmed
        // intensity.
        if (flickering) EndFlicker();
        lights.Clear(); lightBase.Clear();
        try
        {
            Light[] all = Object.FindObjectsByType<Light>(FindObjectsSortMode.None);
            for (int i = 0; i < all.Length; i++)
            {
                Light l = all[i];
                // Inactive lights and those at or below 0.01 intensity are skipped; each kept
                // light's intensity goes into lightBase at the same index.
                if (l == null || !l.isActiveAndEnabled || l.intensity <= 0.01f) continue;
                lights.Add(l);
                lightBase.Add(l.intensity);
            }
        }
        catch (System.Exception e) { Safe.Report("menu.lights", e); }
        // The first flicker comes 4 to 8 s after collection.
        nextFlicker = Time.unscaledTime + Random.Range(4f, 8f);
    }

    private static void LightsTick(float now)
    {
        if (lights.Count == 0) return;
        if (!flickering)
        {
            if (now < nextFlicker) return;
            flickering = true;
            flickerUntil = now + Random.Range(0.35f, 1.1f);
            flickerSeed = Random.Range(0f, 100f);
            // re-base in case the lights changed since they were collected.
            for (int i = 0; i < lights.Count; i++) if (lights[i] != null) lightBase[i] = lights[i].intensity;
            return;
        }
        // At the end of a burst every light gets its base back and the next burst is 6 to 14 s
        // away.
        if (now >= flickerUntil) { EndFlicker(); nextFlicker = now + Random.Range(6f, 14f); return; }
        // A random row of Perlin noise is read along time: 4 per second in gentle mode, 24
        // otherwise.
        float n = Mathf.PerlinNoise(flickerSeed, now * (Cfg.Gentle ? 4f : 24f));
        // Harsh mode snaps to three levels: n above 0.5 gives full light, 0.38 to 0.5 gives 35%
        // and below that 3%, so n = 0.4 gives 0.35; gentle mode dims smoothly to no less than 45%.
        float mult = Cfg.Gentle ? Mathf.Lerp(0.45f, 1f, n) : (n > 0.5f ? 1f : n > 0.38f ? 0.35f : 0.03f);
        for (int i = 0; i < lights.Count; i++)
        {
            Light l = lights[i];
            if (l != null) l.intensity = lightBase[i] * mult;
        }
    }

    private static void EndFlicker()
    {
        flickering = false;
        for (int i = 0; i < lights.Count; i++)
        {
            Light l = lights[i];
            if (l != null) l.intensity = lightBase[i];
        }
    }

    // ----------------------------------------------------------------- state

    private const string GlitchChars = "#%&@$?!/\\|<>*=+";
    /// <summary>
    /// Reused between glitch frames so each one needs no new builder.
    /// </summary>
    private static readonly StringBuilder _sb = new StringBuilder(32);
    /// <summary>
    /// lights and lightBase are parallel: lightBase[i] is the undimmed intensity of lights[i], and
    /// both are cleared and filled together.
    /// </summary>
    private static readonly System.Collections.Generic.List<Light> lights = new System.Collections.Generic.List<Light>();
    private static readonly System.Collections.Generic.List<float> lightBase = new System.Collections.Generic.List<float>();
}
