/*
 * Chooses, per language and font, whether UI text is shown as is, with accents stripped, or in
 * English, and caches each verdict. MissionFont prefers the font of the mission text and falls
 * back to the font given to SetReferenceFont. Support tests the language's characters against that
 * font one glyph at a time through Has. When they fail and Strings.Latin allows it, it retries a
 * copy stripped by Plain, the same stripping PlainCached applies to text shown later.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;

namespace NoiteProfunda
{
    // O mod cria o seu proprio texto por cima do da interface. Aqui escolhemos a fonte
    // que o proprio jogo usa na missao, e medimos antes de mostrar se ela desenha os
    // caracteres do idioma, para nao resultar em quadrados no texto.
    internal static class Txt
    {
        internal enum Draw
        {
            AsIs,       // a fonte de referencia desenha este idioma
            Plain,      // usa apenas os caracteres que ela desenha
            English,    // nao desenha nada do idioma, usa o ingles
        }

        /// <summary>
        /// Keyed by language and font instance ID, so the glyph test and its log line run once per
        /// pair.
        /// </summary>
        private static readonly Dictionary<(string, int), Draw> support = new Dictionary<(string, int), Draw>();
        private static readonly Dictionary<string, string> plain = new Dictionary<string, string>();
        private static TMP_FontAsset refFont;

        internal static void SetReferenceFont(TMP_FontAsset f)
        {
            // A null argument is ignored, so a font registered earlier stays in use.
            if (f != null) refFont = f;
        }

        internal static TMP_FontAsset RefFont => refFont;

        internal static TMP_FontAsset MissionFont
        {
            get
            {
                // Any failure reading the mission text, or a missing font, falls back to the
                // reference font, which may itself still be null.
                try
                {
                    MissionUI m = MissionUI.instance;
                    if (m != null && m.Text != null && m.Text.font != null) return m.Text.font;
                }
                catch { }
                return refFont;
            }
        }

        internal static Draw Support(string lang, TMP_FontAsset font)
        {
            // Without a font there is nothing to measure, so text is shown unchanged and nothing
            // is cached.
            if (font == null) return Draw.AsIs;
            (string, int) key = (lang, font.GetInstanceID());
            if (support.TryGetValue(key, out Draw d)) return d;
            d = Draw.English;
            try
            {
                string chars = Strings.UiChars(lang);
                // The stripped test runs only after the full set fails. For example, a font with
                // 'a' but no 'ã' gives Plain for a set containing 'ã'.
                if (Has(font, chars)) d = Draw.AsIs;
                else if (Strings.Latin(lang) && Has(font, Plain(chars))) d = Draw.Plain;
            }
            catch (Exception ex)
            {
                // On an exception the text is shown unchanged, and that verdict is cached like any
                // other, so the pair is not tested again.
                d = Draw.AsIs;
                Safe.Report("txt.support", ex);
            }
            support[key] = d;
            if (d != Draw.AsIs && Plugin.Log != null)
                Plugin.Log.LogInfo($"A fonte {font.name} nao desenha {lang}: " +
                    (d == Draw.Plain ? "textos sem acento." : "textos em ingles."));
            return d;
        }

        private static bool Has(TMP_FontAsset font, string chars)
        {
            // Whitespace and control characters need no glyph. HasCharacter is asked to search
            // fallback fonts and to try adding the glyph, and the first missing character ends the
            // test.
            foreach (char ch in chars)
                if (!char.IsWhiteSpace(ch) && !char.IsControl(ch) && !font.HasCharacter(ch, true, true))
                    return false;
            return true;
        }

        internal static string PlainCached(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            // Null or empty input returns before the lookup, so it never becomes a key.
            if (!plain.TryGetValue(s, out string p)) { p = Plain(s); plain[s] = p; }
            return p;
        }

        // Troca os acentos pelas letras de base e descarta pontuacao invertida.
        internal static string Plain(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            StringBuilder sb = new StringBuilder(s.Length + 4);
            foreach (char ch in s)
            {
                // Accented letters become their base letter and ligatures and 'ß' become two
                // letters, while unlisted characters pass through. So '¿Qué año?' becomes 'Que
                // ano?' and 'Straße' becomes 'Strasse'.
                switch (ch)
                {
                    case '¡': case '¿': break;
                    case 'À': case 'Á': case 'Â': case 'Ã': case 'Ä': case 'Å': case 'Ą': sb.Append('A'); break;
                    case 'à': case 'á': case 'â': case 'ã': case 'ä': case 'å': case 'ą': sb.Append('a'); break;
                    case 'Æ': sb.Append("AE"); break;
                    case 'æ': sb.Append("ae"); break;
                    case 'Ç': case 'Ć': sb.Append('C'); break;
                    case 'ç': case 'ć': sb.Append('c'); break;
                    case 'È': case 'É': case 'Ê': case 'Ë': case 'Ę': sb.Append('E'); break;
                    case 'è': case 'é': case 'ê': case 'ë': case 'ę': sb.Append('e'); break;
                    case 'Ğ': sb.Append('G'); break;
                    case 'ğ': sb.Append('g'); break;
                    case 'Ì': case 'Í': case 'Î': case 'Ï': case 'İ': sb.Append('I'); break;
                    case 'ì': case 'í': case 'î': case 'ï': case 'ı': sb.Append('i'); break;
                    case 'Ł': sb.Append('L'); break;
                    case 'ł': sb.Append('l'); break;
                    case 'Ñ': case 'Ń': sb.Append('N'); break;
                    case 'ñ': case 'ń': sb.Append('n'); break;
                    case 'Ò': case 'Ó': case 'Ô': case 'Õ': case 'Ö': case 'Ø': sb.Append('O'); break;
                    case 'ò': case 'ó': case 'ô': case 'õ': case 'ö': case 'ø': sb.Append('o'); break;
                    case 'Œ': sb.Append("OE"); break;
                    case 'œ': sb.Append("oe"); break;
                    case 'Ś': case 'Ş': sb.Append('S'); break;
                    case 'ś': case 'ş': sb.Append('s'); break;
                    case 'ß': sb.Append("ss"); break;
                    case 'Ù': case 'Ú': case 'Û': case 'Ü': sb.Append('U'); break;
                    case 'ù': case 'ú': case 'û': case 'ü': sb.Append('u'); break;
                    case 'Ý': case 'Ÿ': sb.Append('Y'); break;
                    case 'ý': case 'ÿ': sb.Append('y'); break;
                    case 'Ź': case 'Ż': sb.Append('Z'); break;
                    case 'ź': case 'ż': sb.Append('z'); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }
    }
}
