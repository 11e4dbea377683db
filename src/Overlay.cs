/*
 * Builds, on first need, a persistent screen-space overlay canvas that draws a vignette, a black
 * blink, falling snow and a bottom caption above the game's own UI. Callers request effects
 * through MenuVignette, SnowWanted, Caption and Blink. Tick runs each frame, eases each layer
 * toward its target using unscaled time, and then clears the per-frame requests, so the vignette,
 * snow and caption must be requested again every frame to stay visible. The night vignette is
 * sized from Horror's paranoia and threat and is hidden while a menu is open or the local player
 * is dead. A failed creation is remembered, and the overlay then stays off.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NoiteProfunda
{
    // camada de UI vazia para efeitos de tela no overlay do jogo.
    // ScreenSpaceOverlay nao passa pelo pipeline de pos-processamento,
    // entao nao e' afetada por desfoque, chromatic aberration, etc.
    internal static class Overlay
    {
        private static GameObject root;
        private static RawImage vig, blink;
        private static RectTransform snowRoot;
        private static Texture2D vigTex;
        /// <summary>
        /// Set when creation throws, so Ensure does not retry every frame.
        /// </summary>
        private static bool failed;

        /// <summary>
        /// Current vignette alpha, eased toward the target in Tick.
        /// </summary>
        private static float vigAlpha;
        /// <summary>
        /// Unscaled-time window of the current blink; a blink is active while the clock is before
        /// blinkUntil.
        /// </summary>
        private static float blinkUntil, blinkStart;
        internal static float MenuVignette;      // vinheta externa (menu), usada fora da noite viva
        internal static Color MenuVignetteColor = new Color(0.35f, 0f, 0f);
        /// <summary>
        /// A per-frame request, cleared at the end of each Tick.
        /// </summary>
        internal static bool SnowWanted;

        // textura da vinheta: branca com alpha crescente para as bordas
        private static Texture2D MakeVignette(int size)
        {
            Texture2D t = new Texture2D(size, size, TextureFormat.RGBA32, false);
            t.wrapMode = TextureWrapMode.Clamp;
            t.filterMode = FilterMode.Bilinear;
            t.hideFlags = HideFlags.DontSave;

            Color32[] px = new Color32[size * size];
            // size must be at least 2, since cx and cy are zero at size 1; pixel coordinates are
            // mapped to -1..1 around the centre.
            float cx = (size - 1) * 0.5f, cy = (size - 1) * 0.5f;
            for (int yy = 0; yy < size; yy++)
            {
                for (int xx = 0; xx < size; xx++)
                {
                    float nx = (xx - cx) / cx;
                    float ny = (yy - cy) / cy;
                    // The weights make distance grow faster vertically, so the dark edge reaches
                    // further in at the top and bottom.
                    float dist = Mathf.Sqrt(nx * nx * 0.85f + ny * ny * 1.15f);
                    // Alpha is 0 inside distance 0.45 and full from 1.2, smoothstepped in between.
                    // The middle of the left edge (nx=1, ny=0) gives dist 0.922, a=0.629, smoothed
                    // 0.689, byte 175; the top middle gives dist 1.072, byte 235; corners reach
                    // 255.
                    float a = Mathf.Clamp01((dist - 0.45f) / 0.75f);
                    a = a * a * (3f - 2f * a);
                    px[yy * size + xx] = new Color32(255, 255, 255, (byte)(a * 255f));
                }
            }
            t.SetPixels32(px);
            // The second argument drops the CPU copy of the pixels after upload, so the texture
            // cannot be read back later.
            t.Apply(false, true);
            return t;
        }

        private static bool Ensure()
        {
            if (root != null) return true;
            if (failed) return false;
            try
            {
                root = new GameObject("NoiteProfunda.Overlay");
                // Kept across scene loads, so the canvas is built only once.
                UnityEngine.Object.DontDestroyOnLoad(root);

                Canvas c = root.AddComponent<Canvas>();
                c.renderMode = RenderMode.ScreenSpaceOverlay;
                // A high sorting order draws this canvas above the game's other overlay canvases.
                c.sortingOrder = 32000;
                CanvasScaler cs = root.AddComponent<CanvasScaler>();
                cs.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                cs.referenceResolution = new Vector2(1920, 1080);
                cs.matchWidthOrHeight = 0.5f;

                vigTex = MakeVignette(256);
                vig = FullScreen("vig", vigTex);
                vig.color = new Color(0, 0, 0, 0);
                // snow flakes (animated client-side)
                snowRoot = new GameObject("snow", typeof(RectTransform)).GetComponent<RectTransform>();
                snowRoot.SetParent(root.transform, false);
                Stretch(snowRoot);

                // Children draw in creation order: vignette, then snow, then blink, with the
                // caption added last. A blink therefore covers the snow and vignette but not the
                // caption.
                blink = FullScreen("blink", Texture2D.whiteTexture);
                blink.color = new Color(0, 0, 0, 0);
                return true;
            }
            catch (Exception ex)
            {
                // On any failure the partly built root is destroyed, and every later Ensure
                // returns false without trying again.
                failed = true;
                Safe.Report("overlay.create", ex);
                try { if (root != null) UnityEngine.Object.Destroy(root); } catch { }
                root = null;
                return false;
            }
        }

        private static void Stretch(RectTransform rt)
        {
            rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero; rt.offsetMax = Vector2.zero;
        }

        private static RawImage FullScreen(string name, Texture tex)
        {
            GameObject go = new GameObject(name, typeof(RectTransform), typeof(CanvasRenderer), typeof(RawImage));
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(root.transform, false);
            Stretch(rt);
            RawImage img = go.GetComponent<RawImage>();
            img.texture = tex;
            // Raycasts are off so the full-screen images never block clicks on the game's UI.
            img.raycastTarget = false;
            return img;
        }

        internal static void Tick()
        {
            // vinheta da noite viva tem prioridade; fora dela, vale a do menu
            bool wantOverlay = MenuVignette > 0.001f || SnowWanted;
            bool wantNight = Night.Live && Cfg.AtmosOn;
            // Nothing is built until an effect is first wanted; once the root exists, Tick keeps
            // running so active layers can fade out.
            if (!wantOverlay && !wantNight && root == null) return;
            if (!Ensure()) return;

            // Unscaled time keeps fades, blink and snow moving while the game's time scale is
            // zero.
            float dt = Time.unscaledDeltaTime;
            float targetVig = 0f;
            Color vigCol = Color.black;

            if (wantNight && !MenuOpenInLevel())
            {
                // For example, Paranoia 50 and Threat 0.5 give 0.10 + 0.16 + 0.06 = 0.32, and a
                // Blackout night adds 0.12 for 0.44; the sum is clamped to 1 before easing.
                targetVig = 0.10f + (Horror.Paranoia / 100f) * 0.32f + Horror.Threat * 0.12f;
                if (Night.Mod == NightMod.Blackout) targetVig += 0.12f;
                if (Night.Mod == NightMod.BloodMoon) vigCol = new Color(0.16f, 0f, 0f);
                // morreu: sem vinheta
                PlayerAvatar me = U.Local;
                if (me != null && !U.Alive(me)) targetVig = 0f;
            }
            else if (MenuVignette > 0.001f)
            {
                targetVig = MenuVignette;
                vigCol = MenuVignetteColor;
            }
            // Alpha moves at most 0.8 per second, so going from 0 to 0.44 takes about 0.55 s.
            vigAlpha = Mathf.MoveTowards(vigAlpha, Mathf.Clamp01(targetVig), dt * 0.8f);
            if (vig != null)
            {
                vig.color = new Color(vigCol.r, vigCol.g, vigCol.b, vigAlpha);
                // enabled is written only when it changes, and the image is switched off once it
                // is nearly transparent.
                if (vig.enabled != (vigAlpha > 0.003f)) vig.enabled = vigAlpha > 0.003f;
            }
            // a vinheta externa do menu precisa ser reafirmada todo frame
            MenuVignette = Mathf.MoveTowards(MenuVignette, 0f, dt * 2f);

            if (blink != null)
            {
                float now = Time.unscaledTime;
                float a = 0f;
                if (now < blinkUntil)
                {
                    // t runs 0..1 over the blink; the Max guards against a zero-length window.
                    float t = (now - blinkStart) / Mathf.Max(0.01f, blinkUntil - blinkStart);
                    // Rises to full over the first 30% and falls over the rest, capped at 0.92
                    // alpha: a 0.2 s blink peaks at 0.06 s and is at 0.46 at 0.13 s.
                    a = t < 0.3f ? t / 0.3f : 1f - (t - 0.3f) / 0.7f;
                    a = Mathf.Clamp01(a) * 0.92f;
                }
                blink.color = new Color(0, 0, 0, a);
                if (blink.enabled != (a > 0.003f)) blink.enabled = a > 0.003f;
            }

            SnowTick(dt);
            // Cleared only after SnowTick has read it; wantOverlay already used this frame's
            // value.
            SnowWanted = false;
            CaptionTick(dt);
        }

        // -------- neve client-side --------
        private static readonly List<RectTransform> flakes = new List<RectTransform>();
        /// <summary>
        /// flakes and flakeVel are parallel lists indexed together, and they are only ever appended
        /// in pairs.
        /// </summary>
        private static readonly List<Vector2> flakeVel = new List<Vector2>();

        // texto curto na base da tela, no mesmo Canvas do overlay; precisa ser
        // reafirmado todo frame para continuar visivel
        private static TextMeshProUGUI caption;
        private static float captionAlpha, captionWanted;

        /// <summary>
        /// Text and font are reassigned only when they differ, which avoids TextMeshPro re-layout
        /// every frame; the alpha is a request that CaptionTick consumes.
        /// </summary>
        internal static void Caption(string text, float alpha, TMP_FontAsset font)
        {
            if (!Ensure()) return;
            try
            {
                if (caption == null)
                {
                    GameObject go = new GameObject("caption", typeof(RectTransform), typeof(CanvasRenderer));
                    RectTransform rt = go.GetComponent<RectTransform>();
                    rt.SetParent(root.transform, false);
                    // Anchored at bottom centre, 46 units up, in the canvas's 1920x1080 reference
                    // units.
                    rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0f);
                    rt.pivot = new Vector2(0.5f, 0f);
                    rt.anchoredPosition = new Vector2(0, 46);
                    rt.sizeDelta = new Vector2(1500, 60);
                    caption = go.AddComponent<TextMeshProUGUI>();
                    caption.raycastTarget = false;
                    caption.alignment = TextAlignmentOptions.Center;
                    caption.fontSize = 30f;
                    caption.characterSpacing = 6f;
                    caption.fontStyle = FontStyles.Italic;
                }
                if (font != null && caption.font != font) caption.font = font;
                if (caption.text != text) caption.text = text;
                captionWanted = Mathf.Clamp01(alpha);
            }
            catch (Exception ex) { Safe.Report("overlay.caption", ex); }
        }

        private static void CaptionTick(float dt)
        {
            if (caption == null) return;
            // Fades at 1.5 per second toward the requested alpha. The request is zeroed after each
            // tick, so a full caption fades out in about two thirds of a second unless Caption is
            // called again.
            captionAlpha = Mathf.MoveTowards(captionAlpha, captionWanted, dt * 1.5f);
            caption.color = new Color(0.72f, 0.70f, 0.70f, captionAlpha);
            bool show = captionAlpha > 0.003f;
            if (caption.enabled != show) caption.enabled = show;
            captionWanted = 0f;
        }

        internal static void Blink(float duration)
        {
            // Gentle mode suppresses blinks; a new call restarts any running blink, and the
            // duration is clamped to 0.03..0.4 s.
            if (Cfg.Gentle || !Ensure()) return;
            blinkStart = Time.unscaledTime;
            blinkUntil = blinkStart + Mathf.Clamp(duration, 0.03f, 0.4f);
        }

        // um jogador que pausa DENTRO de uma noite ainda tem Live=true e veria
        // a vinheta da noite por tras do menu; le o MenuManager para suprimi-la
        private static bool MenuOpenInLevel()
        {
            try
            {
                MenuManager mm = MenuManager.instance;
                // Any open menu page counts, and an exception is treated as no menu.
                return mm != null && mm.currentMenuPage != null;
            }
            catch { return false; }
        }

        private static void SnowTick(float dt)
        {
            if (snowRoot == null) return;
            if (!SnowWanted)
            {
                // The snow is hidden rather than destroyed, so the flakes are reused the next time
                // snow is wanted.
                if (flakes.Count > 0 && snowRoot.gameObject.activeSelf) snowRoot.gameObject.SetActive(false);
                return;
            }
            if (!snowRoot.gameObject.activeSelf) snowRoot.gameObject.SetActive(true);
            Rect rt = snowRoot.rect;
            if (rt.width < 10f || rt.height < 10f) return;      // canvas ainda sem layout

            // Tops the pool up to 70 flakes; each spawns at a random point within the rect,
            // measured from its centre.
            while (flakes.Count < 70)
            {
                GameObject go = new GameObject("f", typeof(RectTransform), typeof(CanvasRenderer), typeof(RawImage));
                RectTransform f = go.GetComponent<RectTransform>();
                f.SetParent(snowRoot, false);
                f.anchorMin = f.anchorMax = new Vector2(0.5f, 0.5f);
                float s = UnityEngine.Random.Range(2f, 6f);
                f.sizeDelta = new Vector2(s, s);
                RawImage im = go.GetComponent<RawImage>();
                im.texture = Texture2D.whiteTexture;
                im.raycastTarget = false;
                im.color = new Color(1f, 1f, 1f, UnityEngine.Random.Range(0.25f, 0.75f));
                f.anchoredPosition = new Vector2(UnityEngine.Random.Range(-rt.width, rt.width) * 0.5f, UnityEngine.Random.Range(-rt.height, rt.height) * 0.5f);
                flakes.Add(f);
                // Fall speed scales with size: a 6-unit flake falls 52.5..142.5 units per second,
                // a 2-unit flake 17.5..47.5.
                flakeVel.Add(new Vector2(UnityEngine.Random.Range(-18f, 18f), -UnityEngine.Random.Range(35f, 95f) * (s / 4f)));
            }
            float now = Time.unscaledTime;
            for (int i = 0; i < flakes.Count; i++)
            {
                RectTransform f = flakes[i];
                // Null entries are skipped rather than removed, so indices stay aligned with
                // flakeVel.
                if (f == null) continue;
                Vector2 v = flakeVel[i];
                Vector2 p = f.anchoredPosition;
                // A sine sway of up to 14 units per second is added to each flake, phased by index
                // so the flakes do not move in step.
                p.x += (v.x + Mathf.Sin(now * 0.7f + i) * 14f) * dt;
                p.y += v.y * dt;
                // A flake more than 10 units below the bottom returns 10 units above the top at a
                // new random x. The horizontal wrap lands 5 units inside the opposite margin, so
                // it does not trigger again at once.
                if (p.y < -rt.height * 0.5f - 10f) { p.y = rt.height * 0.5f + 10f; p.x = UnityEngine.Random.Range(-rt.width, rt.width) * 0.5f; }
                if (p.x < -rt.width * 0.5f - 10f) p.x = rt.width * 0.5f + 5f;
                else if (p.x > rt.width * 0.5f + 10f) p.x = -rt.width * 0.5f - 5f;
                f.anchoredPosition = p;
            }
        }
    }
}
