/*
 * Holds every translated text in memory, keyed first by language code and then by text key, and
 * resolves each lookup through the exact language, its parent dialect and English, in that order.
 * The static constructor fills the shared table once through Add, and after that the table is only
 * read. Match turns a loose language code into one of the table's codes. Get reads texts, UiChars
 * builds and caches each language's interface characters from those same lookups, and Problems
 * compares every language with the English keys. Keys beginning with "say." are spoken lines:
 * UiChars leaves them out, and they are the only keys checked for right-to-left languages.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace NoiteProfunda
{
    /// <summary>
    /// Static, and filled by its static constructor, which the runtime runs once before any member
    /// is first used. Every language table exists from the first call to Match, Get, UiChars or
    /// Problems onward. Nothing writes to the tables afterwards, so the per-language cache in
    /// uiChars never needs clearing.
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// The outer key is a table code as Match returns it, such as "pt-BR". The inner key is a
        /// text key such as "night.title", and the value is the text, which may hold a "{0}"
        /// placeholder. A language holds only the keys it sets, so an inner dictionary can be much
        /// smaller than the English one, as with pt-PT, es-419 and ar. Only Add writes here, and
        /// only during the static constructor.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> table
            = new Dictionary<string, Dictionary<string, string>>();

        // Cache dos alfabetos de interface.
        private static readonly Dictionary<string, string> uiChars
            = new Dictionary<string, string>();

        /// <summary>
        /// Lists the numbered hint keys in index order, hint.0 through hint.8. The modifier hints
        /// such as hint.fog and the one-off hint.first are left out. Each entry must have an
        /// English text, or Get returns the key string itself. A new numbered hint needs both its
        /// English text and an entry here to be reachable through this array.
        /// </summary>
        internal static readonly string[] HintKeys =
        {
            "hint.0", "hint.1", "hint.2", "hint.3", "hint.4",
            "hint.5", "hint.6", "hint.7", "hint.8"
        };

        /// <summary>
        /// Lists the menu lines menu.0 through menu.7 in index order. The rule is the same as for
        /// HintKeys: an entry with no text in the chosen language, its parent or English comes back
        /// from Get as the bare key.
        /// </summary>
        internal static readonly string[] MenuKeys =
        {
            "menu.0", "menu.1", "menu.2", "menu.3",
            "menu.4", "menu.5", "menu.6", "menu.7"
        };

        /// <summary>
        /// Lists the twelve whisper lines, say.whisper.0 to say.whisper.11. The "say." prefix makes
        /// IsSpoken true for each one. As a result, UiChars skips them, and Problems still requires
        /// them from Arabic even though it skips Arabic's interface keys.
        /// </summary>
        internal static readonly string[] WhisperKeys =
        {
            "say.whisper.0", "say.whisper.1", "say.whisper.2", "say.whisper.3",
            "say.whisper.4", "say.whisper.5", "say.whisper.6", "say.whisper.7",
            "say.whisper.8", "say.whisper.9", "say.whisper.10", "say.whisper.11"
        };

        /// <summary>
        /// Lists the eight answer lines, say.answer.0 to say.answer.7. They are spoken keys like
        /// the whispers, so the same UiChars and Problems treatment applies.
        /// </summary>
        internal static readonly string[] AnswerKeys =
        {
            "say.answer.0", "say.answer.1", "say.answer.2", "say.answer.3",
            "say.answer.4", "say.answer.5", "say.answer.6", "say.answer.7"
        };

        /// <summary>
        /// Lists the eight call lines, say.call.0 to say.call.7. These are also spoken keys. The
        /// named variant say.name_here is not in this array and is reached by its own key.
        /// </summary>
        internal static readonly string[] CallKeys =
        {
            "say.call.0", "say.call.1", "say.call.2", "say.call.3",
            "say.call.4", "say.call.5", "say.call.6", "say.call.7"
        };

        /// <summary>
        /// The order of the language calls does not change any lookup result. Parent dialects and
        /// English are consulted when Get or Problems runs, not copied in here, so pt-PT can be
        /// registered before or after pt-BR. What matters is that each method passes its own code
        /// to Add; two methods using one code would merge, with later texts winning.
        /// </summary>
        static Strings()
        {
            // English defines the full set of keys; the other languages override
            // only what they translate.
            English();
            // The full Brazilian Portuguese table, which also serves as the parent of pt-PT. Match
            // sends every code starting with "pt" here except those starting with "pt-pt", so
            // "pt", "pt-BR" and "pt_AO" all resolve to it.
            PortugueseBrazil();
            // A partial table of European Portuguese wording. For any key it lacks, Get reads
            // pt-BR through Parent. For example, Get("pt-PT", "brand") finds nothing here and
            // returns "NOITE PROFUNDA".
            PortuguesePortugal();
            // Spanish as used in Spain. Match picks it for exactly "es" or any code starting with
            // "es-es". It is also the parent table that es-419 falls back to.
            Spanish();
            // A partial table for Latin American Spanish. A key it lacks, such as "say.whisper.0",
            // resolves through Parent to the "es" text "detrás de ti", not to English.
            SpanishLatinAmerica();
            // French, stored under the bare code "fr". Match returns "fr" for any code beginning
            // with those two letters, such as "fr-CA", and Latin("fr") is true.
            French();
            // German, stored under "de". It has no parent, so a key missing here falls straight
            // back to English. Its characters such as "Ü" and "ß" appear in UiChars("de") because
            // they occur in interface texts.
            German();
            // Italian, stored under "it". Its mod.blackout text equals the English one, but it is
            // its own entry, so Problems counts the key as present.
            Italian();
            // Polish, stored under "pl" and counted by Latin. Letters such as "Ł" and "Ę" from its
            // upper-case titles and lower-case hints enter UiChars("pl") as separate characters.
            Polish();
            // Russian, stored under "ru". It is not in the Latin list, so Latin("ru") is false,
            // and it is not right-to-left.
            Russian();
            // Ukrainian, stored under "uk", which is also the code Match returns for any input
            // starting with "uk". Like Russian, it gives false from both Latin and RightToLeft.
            Ukrainian();
            // Turkish, stored under "tr" and in the Latin list. Its dotted and dotless i letters
            // only appear in texts; code matching in Match uses invariant lower-casing, so they
            // never affect which table is chosen.
            Turkish();
            // Japanese, stored under "ja". Its night.title puts the placeholder inside the text as
            // "第{0}夜". Problems only checks that "{0}" is present, not where it sits, so this
            // passes.
            Japanese();
            // Korean, stored under "ko". Its templates also move "{0}" to the front ("{0}번째 밤"),
            // which the placeholder check in Problems accepts.
            Korean();
            // Simplified Chinese. Match picks it for every "zh" code that contains none of "tw",
            // "hk", "mo" or "hant". That means "zh", "zh-CN", "zh-SG" and "zh-Hans" all land here.
            ChineseSimplified();
            // Traditional Chinese. Parent returns null for both Chinese codes, so a key missing
            // here falls straight back to English rather than to zh-CN, and Problems reports it.
            ChineseTraditional();
            // Thai, stored under "th". It is neither Latin nor right-to-left. Its say.name_here
            // template separates the name with a space instead of a comma.
            Thai();
            // Arabic is the only code for which RightToLeft is true. Its interface keys are
            // resolved by Get from English. As a result, UiChars("ar") returns English characters,
            // while the spoken lines come out in Arabic.
            Arabic();
            // Danish, stored under "da" and in the Latin list. Letters such as "Ø", "Å" and "Æ"
            // enter its UiChars string.
            Danish();
            // Finnish, stored under "fi" and in the Latin list. Like Danish and Swedish, it is a
            // full table with no parent.
            Finnish();
            // Swedish, stored under "sv" and in the Latin list. Its "Ä", "Ö" and "Å" letters
            // appear in both upper-case titles and lower-case hints, so both cases end up in
            // UiChars("sv").
            Swedish();
        }

        /// <summary>
        /// A live view of the outer table's keys. It lists exactly the codes passed to Add:
        /// twenty-one after the static constructor. Every code it yields is a valid argument to
        /// Get, UiChars, Latin and RightToLeft.
        /// </summary>
        internal static IEnumerable<string> Languages => table.Keys;

        /// <summary>
        /// Maps a loose language code to a table code, or returns null when no table fits. Regional
        /// splits are decided before the two-letter switch, because Portuguese, Spanish and Chinese
        /// each have two tables. Traced examples: "pt_PT" becomes "pt-pt" and returns "pt-PT";
        /// "es-MX" returns "es-419"; "zh-Hant-HK" returns "zh-TW"; "en-GB" returns "en".
        /// </summary>
        internal static string Match(string code)
        {
            // A null or empty code yields null, so the caller decides the default language; this
            // method never picks English on its own.
            if (string.IsNullOrEmpty(code)) return null;
            // Normalizes so one set of comparisons covers every spelling. Surrounding spaces are
            // removed, "_" becomes "-", and the code is lower-cased. ToLowerInvariant keeps
            // culture rules out; under Turkish casing, for instance, "I" would not become "i".
            string c = code.Trim().Replace('_', '-').ToLowerInvariant();
            // Guards the Substring(0, 2) below, which would throw on a one-character string. The
            // check runs after trimming, so " e " also yields null.
            if (c.Length < 2) return null;

            // These three prefix flags are computed once, so the branches below only combine them
            // with the more specific tests.
            bool pt = c.StartsWith("pt", StringComparison.Ordinal);
            bool es = c.StartsWith("es", StringComparison.Ordinal);
            bool zh = c.StartsWith("zh", StringComparison.Ordinal);
            // Every "pt" code that does not start with "pt-pt" goes to the Brazilian table. This
            // includes the bare "pt".
            if (pt && !c.StartsWith("pt-pt", StringComparison.Ordinal)) return "pt-BR";
            // Only codes starting with "pt-pt" reach this line, such as "pt-pt" or "pt-pt-x".
            if (pt) return "pt-PT";
            // Spain's table is chosen only for exactly "es" or an "es-es" prefix. Any other
            // region, such as "es-ar", falls through to the next line.
            if (es && (c.StartsWith("es-es", StringComparison.Ordinal) || c == "es")) return "es";
            // Every remaining "es" code returns the Latin American table, for example "es-mx",
            // "es-419" and "es-us".
            if (es) return "es-419";
            // Searches for these markers anywhere in the normalized code. This covers region forms
            // ("zh-tw", "zh-hk", "zh-mo") and the script form ("zh-hant", "zh-hant-cn"). The "zh"
            // flag is tested first, so the markers only matter for Chinese codes.
            if (zh && (c.Contains("tw") || c.Contains("hk") || c.Contains("mo")
                || c.Contains("hant"))) return "zh-TW";
            // Any other Chinese code, including the bare "zh", gets the Simplified table.
            if (zh) return "zh-CN";
            // The length check above guarantees two characters here. Only the first two letters
            // are kept, so "de-at", "de_CH" and "de" all give "de".
            string two = c.Substring(0, 2);
            // Acts as a whitelist: a two-letter prefix is returned only if a table exists under
            // that exact code. A whole word works when its first two letters happen to match;
            // "English" lowers to "english" and returns "en".
            switch (two)
            {
                // English, French, Turkish, Arabic, German and Italian codes are stored under
                // their bare prefixes.
                case "en": case "fr": case "tr": case "ar": case "de": case "it":
                // Polish, Russian, Ukrainian, Japanese, Danish and Korean codes are also stored
                // under their bare prefixes.
                case "pl": case "ru": case "uk": case "ja": case "da": case "ko":
                // Thai, Finnish and Swedish complete the fifteen bare codes; together with the six
                // regional codes above they make up all twenty-one tables.
                case "th": case "fi": case "sv":
                    // Returns the prefix itself, which is exactly the key the language's method
                    // passed to Add.
                    return two;
            }
            // Any unsupported code, such as "nl" or "hi", ends here with null, just like the empty
            // input at the top.
            return null;
        }

        /// <summary>
        /// True only for "ar". The comparison is an exact string match, so it expects a table code
        /// as Match returns it; "AR" or null give false.
        /// </summary>
        internal static bool RightToLeft(string lang) =>
            lang == "ar";

        /// <summary>
        /// True for the thirteen codes whose texts use the Latin alphabet. Russian, Ukrainian,
        /// Japanese, Korean, both Chinese tables, Thai and Arabic give false. So do null and any
        /// code with no table.
        /// </summary>
        internal static bool Latin(string lang) =>
            lang == "en" || lang == "es" || lang == "fr" || lang == "tr"
            || lang == "de" || lang == "it" || lang == "pl" || lang == "da"
            || lang == "fi" || lang == "sv" || lang == "pt-BR" || lang == "pt-PT"
            || lang == "es-419";

        // Busca: idioma exato, depois o idioma-pai, depois o ingles; sem nada, a propria chave.
        internal static string Get(string lang, string key)
        {
            // Tries up to three lookups and stops at the first non-empty text. Find rejects a null
            // code, so when Parent returns null the middle step is simply skipped; a null lang
            // goes straight to English. Examples: Get("pt-PT", "hint.2") misses pt-PT and returns
            // the pt-BR text; Get("ar", "menu.0") returns "they remember you".
            string v;
            // Evaluation is left to right with short-circuiting. A language's own text always wins
            // over its parent's, and the parent's wins over English.
            if (Find(lang, key, out v) || Find(Parent(lang), key, out v) || Find("en", key, out v)) return v;
            // Returns the key rather than null, so callers never get null back. A text missing
            // everywhere shows up as its key, for example "menu.9".
            return key;
        }

        // The set of glyphs the interface texts of a language use (spoken lines excluded).
        internal static string UiChars(string lang)
        {
            // A null code is treated as English and cached under "en", so UiChars(null) and
            // UiChars("en") return the same string.
            if (lang == null) lang = "en";
            string cached;
            // Each language is computed once. Later calls return the cached string, which stays
            // valid because the table never changes after the static constructor. Unknown codes
            // are cached too, under their own name.
            if (uiChars.TryGetValue(lang, out cached)) return cached;
            // The set detects characters already seen; the builder keeps them in first-seen order.
            // The result holds each character once.
            HashSet<char> set = new HashSet<char>();
            StringBuilder sb = new StringBuilder(128);
            Dictionary<string, string> en;
            if (!table.TryGetValue("en", out en)) en = new Dictionary<string, string>();
            // English drives the iteration because it holds the full key set. A key defined only
            // in another language is never read here.
            foreach (string key in en.Keys)
            {
                // Spoken lines are skipped, so characters that appear only in "say." texts are not
                // in the result.
                if (IsSpoken(key)) continue;
                // Reads through Get, so characters from inherited texts are counted. For "pt-PT"
                // the pt-BR texts it falls back to contribute, and for "ar" every interface text
                // is English. A key missing everywhere contributes the characters of the key name
                // itself.
                string s = Get(lang, key);
                for (int i = 0; i < s.Length; i++)
                {
                    char ch = s[i];
                    // HashSet.Add returns false for a character already present, so each character
                    // is appended only once. The check works on UTF-16 chars, and upper and lower
                    // case count separately. Templates are read raw, so "{", "0" and "}" from
                    // "NIGHT {0}" are included.
                    if (set.Add(ch)) sb.Append(ch);
                }
            }
            string chars = sb.ToString();
            // The string is stored before it is returned, so the loop above runs at most once per
            // language code.
            uiChars[lang] = chars;
            return chars;
        }

        // Checks every language against the English keys: missing keys, lost {0}
        // placeholders and unknown keys.
        internal static List<string> Problems()
        {
            // Collects one human-readable line per problem. An empty list means every language
            // passed every check.
            List<string> problems = new List<string>();
            Dictionary<string, string> en;
            // Nothing can be compared without English, so this single message is returned at once.
            if (!table.TryGetValue("en", out en)) { problems.Add("en: tabela inglesa ausente"); return problems; }
            // Checks every table, including the partial dialects, against the English key set.
            foreach (KeyValuePair<string, Dictionary<string, string>> lang in table)
            {
                // English is the reference and is not compared with itself.
                if (lang.Key == "en") continue;
                // Missing keys are gathered per language so that they appear as one combined line
                // instead of one line each.
                List<string> missing = new List<string>();
                foreach (string key in en.Keys)
                {
                    // Right-to-left languages only carry the spoken lines.
                    if (RightToLeft(lang.Key) && !IsSpoken(key)) continue;
                    string own;
                    // A key counts as present if the language or its parent has a non-empty text.
                    // The English fallback is not consulted, so a key that only English would
                    // supply is reported. Example: pt-PT lacks "brand", but pt-BR has it, so
                    // nothing is reported. A key absent from both would be listed.
                    if (!Find(lang.Key, key, out own) && !Find(Parent(lang.Key), key, out own))
                    {
                        // The key is recorded; continue skips the placeholder check, since there
                        // is no text to inspect.
                        missing.Add(key);
                        continue;
                    }
                    // Only checks that "{0}" is present, not where it sits or whether it appears
                    // more than once. night.title and say.name_here are the English texts with the
                    // placeholder. Texts inherited from the parent are checked too, so a pt-BR
                    // text without "{0}" would be reported under pt-PT as well.
                    if (en[key].Contains("{0}") && !own.Contains("{0}"))
                        problems.Add(lang.Key + ": " + key + " perdeu o {0}");
                }
                // Produces one combined line per language, with the key names joined by ", " in
                // the order the English keys were enumerated.
                if (missing.Count > 0)
                    problems.Add(lang.Key + ": falta " + string.Join(", ", missing.ToArray()));
                // Reports keys the language sets that English lacks. Get would still return them
                // for that language, but UiChars and this method's main loop never visit them,
                // since both iterate the English keys.
                foreach (string key in lang.Value.Keys)
                    if (!en.ContainsKey(key))
                        problems.Add(lang.Key + ": chave desconhecida " + key);
            }
            // Problems from all languages come back in one list, in the order the languages and
            // keys were enumerated.
            return problems;
        }

        /// <summary>
        /// An ordinal prefix test, so only keys starting with the exact lower-case "say." count.
        /// Every entry of WhisperKeys, AnswerKeys and CallKeys matches, as do say.welcome,
        /// say.cantleave and say.name_here.
        /// </summary>
        private static bool IsSpoken(string key) => key.StartsWith("say.", StringComparison.Ordinal);

        /// <summary>
        /// Gives one fallback step. Only the two partial tables have a parent, and both parents are
        /// full tables, so a lookup never goes more than one step before English. A new partial
        /// dialect needs a line here, or its missing keys fall straight to English and Problems
        /// lists them.
        /// </summary>
        private static string Parent(string lang)
        {
            // European Portuguese falls back to Brazilian Portuguese.
            if (lang == "pt-PT") return "pt-BR";
            // Latin American Spanish falls back to Spain's Spanish.
            if (lang == "es-419") return "es";
            // Every other code, including null, has no parent. Find turns that null into a miss.
            return null;
        }

        /// <summary>
        /// Succeeds only when the language exists, has the key and the text is non-empty. An empty
        /// string in a table therefore acts like an absent key and lets Get fall through. The null
        /// check comes first because Dictionary.TryGetValue throws on a null key, and Parent
        /// returns null for most languages. Read s only when the result is true.
        /// </summary>
        private static bool Find(string lang, string key, out string s)
        {
            // s is assigned up front so that the out parameter has a value on the paths where the
            // language lookup fails.
            s = null;
            Dictionary<string, string> d;
            // On the empty-text path, the inner TryGetValue has already stored "" in s before
            // IsNullOrEmpty makes the result false.
            return lang != null && table.TryGetValue(lang, out d)
                && d.TryGetValue(key, out s) && !string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Takes alternating arguments: kv[0] is a key, kv[1] its text, and so on. Creates the
        /// language's dictionary on first use and merges into it on later calls, so two Add calls
        /// for one code combine. A repeated key keeps the last text it was given.
        /// </summary>
        private static void Add(string lang, params string[] kv)
        {
            Dictionary<string, string> d;
            // The chained assignment stores the new dictionary in the table and keeps it in d for
            // the loop below.
            if (!table.TryGetValue(lang, out d)) table[lang] = d = new Dictionary<string, string>();
            // Steps through the pairs two at a time; a trailing element without a partner is
            // dropped. Example: five arguments give the pairs (0, 1) and (2, 3); index 4 fails i +
            // 1 < 5 and is ignored.
            for (int i = 0; i + 1 < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
        }

        // ---------------------------------------------------------------- English

        private static void English() => Add("en",
            "brand", "DEEP NIGHT",
            "night.title", "NIGHT {0}",
            "mod.blackout", "BLACKOUT",
            "mod.fog", "FOG",
            "mod.hunt", "THE HUNT",
            "mod.greed", "GREED",
            "mod.infestation", "INFESTATION",
            "mod.whispers", "WHISPERS",
            "mod.bloodmoon", "BLOOD MOON",
            "mod.mimics", "SOMETHING IS WRONG",
            "hint.blackout", "the lights won't save you",
            "hint.fog", "you won't see them coming",
            "hint.hunt", "they are hungry",
            "hint.greed", "everything is worth more tonight",
            "hint.infestation", "there are more of them tonight",
            "hint.whispers", "don't listen",
            "hint.bloodmoon", "the moon is watching",
            "hint.mimics", "not everything that shines is yours",
            "hint.first", "they know you're here",
            "hint.0", "don't look back",
            "hint.1", "count how many of you there are",
            "hint.2", "silence lies too",
            "hint.3", "something changed in here",
            "hint.4", "they learn from you",
            "hint.5", "not every door closes by itself",
            "hint.6", "breathe slowly",
            "hint.7", "speak softly",
            "hint.8", "not every voice is who it seems",
            "menu.0", "they remember you",
            "menu.1", "the last crew also thought it was just a job",
            "menu.2", "don't trust the silence",
            "menu.3", "count the flashlights before going in",
            "menu.4", "something answered when you called",
            "menu.5", "the truck waits. so do they",
            "menu.6", "did you hear that?",
            "menu.7", "nobody comes back the same",
            "focus.heard", "THEY HEARD THAT.",
            "focus.run", "RUN.",
            "say.welcome", "welcome back",
            "say.cantleave", "you can't leave",
            "say.whisper.0", "behind you",
            "say.whisper.1", "i can see you",
            "say.whisper.2", "don't turn around",
            "say.whisper.3", "they are coming",
            "say.whisper.4", "it's dark in here",
            "say.whisper.5", "stay with me",
            "say.whisper.6", "you left someone behind",
            "say.whisper.7", "come closer",
            "say.whisper.8", "why are you running",
            "say.whisper.9", "i'm still here",
            "say.whisper.10", "help me",
            "say.whisper.11", "not alone",
            "say.answer.0", "shhh",
            "say.answer.1", "quiet",
            "say.answer.2", "i heard you",
            "say.answer.3", "say it again",
            "say.answer.4", "who are you talking to",
            "say.answer.5", "they heard you",
            "say.answer.6", "again",
            "say.answer.7", "nobody is coming",
            "say.call.0", "over here",
            "say.call.1", "come here",
            "say.call.2", "help",
            "say.call.3", "help me",
            "say.call.4", "hey",
            "say.call.5", "here",
            "say.call.6", "wait for me",
            "say.call.7", "i found something",
            "say.name_here", "{0}, over here"
        );

        // ------------------------------------------------------------- Portuguese

        private static void PortugueseBrazil() => Add("pt-BR",
            "brand", "NOITE PROFUNDA",
            "night.title", "NOITE {0}",
            "mod.blackout", "APAGÃO",
            "mod.fog", "NÉVOA",
            "mod.hunt", "A CAÇADA",
            "mod.greed", "GANÂNCIA",
            "mod.infestation", "INFESTAÇÃO",
            "mod.whispers", "SUSSURROS",
            "mod.bloodmoon", "LUA DE SANGUE",
            "mod.mimics", "ALGO ESTÁ ERRADO",
            "hint.blackout", "as luzes não vão te salvar",
            "hint.fog", "você não vai ver eles chegando",
            "hint.hunt", "eles estão com fome",
            "hint.greed", "tudo vale mais esta noite",
            "hint.infestation", "há mais deles esta noite",
            "hint.whispers", "não dê ouvidos",
            "hint.bloodmoon", "a lua está olhando",
            "hint.mimics", "nem tudo que brilha é seu",
            "hint.first", "eles sabem que você chegou",
            "hint.0", "não olhe para trás",
            "hint.1", "conte quantos vocês são",
            "hint.2", "o silêncio também mente",
            "hint.3", "algo mudou aqui dentro",
            "hint.4", "eles aprendem com você",
            "hint.5", "nem toda porta fecha sozinha",
            "hint.6", "respire devagar",
            "hint.7", "fale baixo",
            "hint.8", "nem toda voz é de quem parece",
            "menu.0", "eles lembram de você",
            "menu.1", "a última equipe também achou que era só um trabalho",
            "menu.2", "não confie no silêncio",
            "menu.3", "conte as lanternas antes de entrar",
            "menu.4", "algo respondeu quando você chamou",
            "menu.5", "o caminhão espera. eles também",
            "menu.6", "você ouviu isso?",
            "menu.7", "ninguém volta igual",
            "focus.heard", "ELES OUVIRAM.",
            "focus.run", "CORRA.",
            "say.welcome", "bem-vindo de volta",
            "say.cantleave", "você não pode sair",
            "say.whisper.0", "atrás de você",
            "say.whisper.1", "eu estou te vendo",
            "say.whisper.2", "não se vire",
            "say.whisper.3", "eles estão vindo",
            "say.whisper.4", "está escuro aqui",
            "say.whisper.5", "fica comigo",
            "say.whisper.6", "você deixou alguém para trás",
            "say.whisper.7", "chega mais perto",
            "say.whisper.8", "por que você está correndo",
            "say.whisper.9", "eu ainda estou aqui",
            "say.whisper.10", "me ajuda",
            "say.whisper.11", "você não está sozinho",
            "say.answer.0", "shhh",
            "say.answer.1", "silêncio",
            "say.answer.2", "eu te ouvi",
            "say.answer.3", "fala de novo",
            "say.answer.4", "com quem você está falando",
            "say.answer.5", "eles te ouviram",
            "say.answer.6", "de novo",
            "say.answer.7", "ninguém vem",
            "say.call.0", "por aqui",
            "say.call.1", "vem cá",
            "say.call.2", "socorro",
            "say.call.3", "me ajuda",
            "say.call.4", "ei",
            "say.call.5", "aqui",
            "say.call.6", "me espera",
            "say.call.7", "achei uma coisa",
            "say.name_here", "{0}, por aqui"
        );

        /// <summary>
        /// Holds only the texts whose European wording differs. Keys such as brand, night.title and
        /// most mod titles come from pt-BR through Parent. Removing a line here brings back the
        /// Brazilian text for that key, not the English one, and Problems still counts the key as
        /// present.
        /// </summary>
        private static void PortuguesePortugal() => Add("pt-PT",
            "mod.fog", "NEVOEIRO",
            "hint.blackout", "as luzes não te vão salvar",
            "hint.fog", "não os vais ver a chegar",
            "hint.whispers", "não lhes dês ouvidos",
            "hint.bloodmoon", "a lua está a olhar",
            "hint.mimics", "nem tudo o que brilha é teu",
            "hint.first", "eles sabem que chegaste",
            "hint.0", "não olhes para trás",
            "hint.1", "contem quantos são",
            "hint.4", "eles aprendem contigo",
            "hint.5", "nem todas as portas se fecham sozinhas",
            "hint.6", "respira devagar",
            "hint.7", "fala baixo",
            "hint.8", "nem todas as vozes são de quem parecem",
            "menu.0", "eles lembram-se de ti",
            "menu.1", "a última equipa também achou que era só um trabalho",
            "menu.2", "não confies no silêncio",
            "menu.3", "conta as lanternas antes de entrar",
            "menu.4", "algo respondeu quando chamaste",
            "menu.5", "o camião espera. eles também",
            "menu.6", "ouviste isto?",
            "focus.run", "CORRE.",
            "say.cantleave", "não podes sair",
            "say.whisper.0", "atrás de ti",
            "say.whisper.1", "eu consigo ver-te",
            "say.whisper.2", "não te vires",
            "say.whisper.3", "eles estão a chegar",
            "say.whisper.6", "deixaste alguém para trás",
            "say.whisper.7", "chega-te mais perto",
            "say.whisper.8", "porque estás a correr",
            "say.whisper.10", "ajuda-me",
            "say.whisper.11", "não estás sozinho",
            "say.answer.2", "eu ouvi-te",
            "say.answer.3", "diz outra vez",
            "say.answer.4", "com quem estás a falar",
            "say.answer.5", "eles ouviram-te",
            "say.answer.6", "outra vez",
            "say.call.1", "anda cá",
            "say.call.3", "ajuda-me",
            "say.call.6", "espera por mim",
            "say.call.7", "encontrei uma coisa"
        );

        /// <summary>
        /// A full table, because es-419 depends on it through Parent. A key removed here would
        /// appear in English for both Spanish codes unless es-419 defines it, and Problems would
        /// list it for both languages.
        /// </summary>
        private static void Spanish() => Add("es",
            "brand", "NOCHE PROFUNDA",
            "night.title", "NOCHE {0}",
            "mod.blackout", "APAGÓN",
            "mod.fog", "NIEBLA",
            "mod.hunt", "LA CACERÍA",
            "mod.greed", "CODICIA",
            "mod.infestation", "INFESTACIÓN",
            "mod.whispers", "SUSURROS",
            "mod.bloodmoon", "LUNA DE SANGRE",
            "mod.mimics", "ALGO VA MAL",
            "hint.blackout", "las luces no te salvarán",
            "hint.fog", "no los verás venir",
            "hint.hunt", "tienen hambre",
            "hint.greed", "todo vale más esta noche",
            "hint.infestation", "esta noche hay más",
            "hint.whispers", "no escuches",
            "hint.bloodmoon", "la luna está mirando",
            "hint.mimics", "no todo lo que brilla es tuyo",
            "hint.first", "saben que has llegado",
            "hint.0", "no mires atrás",
            "hint.1", "contad cuántos sois",
            "hint.2", "el silencio también miente",
            "hint.3", "algo ha cambiado aquí dentro",
            "hint.4", "aprenden de ti",
            "hint.5", "no todas las puertas se cierran solas",
            "hint.6", "respira despacio",
            "hint.7", "habla bajo",
            "hint.8", "no toda voz es de quien parece",
            "menu.0", "te recuerdan",
            "menu.1", "el último equipo también creyó que era solo un trabajo",
            "menu.2", "no confíes en el silencio",
            "menu.3", "cuenta las linternas antes de entrar",
            "menu.4", "algo respondió cuando llamaste",
            "menu.5", "el camión espera. ellos también",
            "menu.6", "¿has oído eso?",
            "menu.7", "nadie vuelve igual",
            "focus.heard", "LO HAN OÍDO.",
            "focus.run", "CORRE.",
            "say.welcome", "bienvenido de nuevo",
            "say.cantleave", "no puedes irte",
            "say.whisper.0", "detrás de ti",
            "say.whisper.1", "puedo verte",
            "say.whisper.2", "no te gires",
            "say.whisper.3", "ya vienen",
            "say.whisper.4", "aquí está oscuro",
            "say.whisper.5", "quédate conmigo",
            "say.whisper.6", "dejaste a alguien atrás",
            "say.whisper.7", "acércate",
            "say.whisper.8", "por qué corres",
            "say.whisper.9", "sigo aquí",
            "say.whisper.10", "ayúdame",
            "say.whisper.11", "no estás solo",
            "say.answer.0", "shhh",
            "say.answer.1", "silencio",
            "say.answer.2", "te he oído",
            "say.answer.3", "dilo otra vez",
            "say.answer.4", "con quién hablas",
            "say.answer.5", "te han oído",
            "say.answer.6", "otra vez",
            "say.answer.7", "no viene nadie",
            "say.call.0", "por aquí",
            "say.call.1", "ven aquí",
            "say.call.2", "socorro",
            "say.call.3", "ayúdame",
            "say.call.4", "oye",
            "say.call.5", "aquí",
            "say.call.6", "espérame",
            "say.call.7", "he encontrado algo",
            "say.name_here", "{0}, por aquí"
        );

        // Latin American Spanish (es-419) overrides Spanish only where it differs.
        private static void SpanishLatinAmerica() => Add("es-419",
            "mod.mimics", "ALGO ANDA MAL",
            "hint.first", "saben que llegaste",
            "hint.1", "cuenten cuántos son",
            "hint.3", "algo cambió aquí adentro",
            "menu.6", "¿oíste eso?",
            "focus.heard", "LO OYERON.",
            "say.whisper.2", "no voltees",
            "say.answer.2", "te oí",
            "say.answer.5", "te oyeron",
            "say.call.1", "ven acá",
            "say.call.7", "encontré algo"
        );

        // --------------------------------------------------------------- French

        private static void French() => Add("fr",
            "brand", "NUIT PROFONDE",
            "night.title", "NUIT {0}",
            "mod.blackout", "PANNE DE COURANT",
            "mod.fog", "BROUILLARD",
            "mod.hunt", "LA TRAQUE",
            "mod.greed", "CUPIDITÉ",
            "mod.infestation", "INFESTATION",
            "mod.whispers", "MURMURES",
            "mod.bloodmoon", "LUNE DE SANG",
            "mod.mimics", "QUELQUE CHOSE CLOCHE",
            "hint.blackout", "les lumières ne te sauveront pas",
            "hint.fog", "tu ne les verras pas venir",
            "hint.hunt", "ils ont faim",
            "hint.greed", "tout vaut plus cher cette nuit",
            "hint.infestation", "ils sont plus nombreux cette nuit",
            "hint.whispers", "n'écoute pas",
            "hint.bloodmoon", "la lune regarde",
            "hint.mimics", "tout ce qui brille n'est pas à toi",
            "hint.first", "ils savent que tu es là",
            "hint.0", "ne te retourne pas",
            "hint.1", "comptez combien vous êtes",
            "hint.2", "le silence ment aussi",
            "hint.3", "quelque chose a changé ici",
            "hint.4", "ils apprennent de toi",
            "hint.5", "les portes ne se ferment pas toutes seules",
            "hint.6", "respire lentement",
            "hint.7", "parle doucement",
            "hint.8", "une voix n'est pas toujours celle qu'on croit",
            "menu.0", "ils se souviennent de toi",
            "menu.1", "la dernière équipe aussi croyait que ce n'était qu'un boulot",
            "menu.2", "ne fais pas confiance au silence",
            "menu.3", "compte les lampes torches avant d'entrer",
            "menu.4", "quelque chose a répondu quand tu as appelé",
            "menu.5", "le camion attend. eux aussi",
            "menu.6", "tu as entendu ça ?",
            "menu.7", "personne ne revient pareil",
            "focus.heard", "ILS ONT ENTENDU.",
            "focus.run", "COURS.",
            "say.welcome", "bon retour",
            "say.cantleave", "tu ne peux pas partir",
            "say.whisper.0", "derrière toi",
            "say.whisper.1", "je te vois",
            "say.whisper.2", "ne te retourne pas",
            "say.whisper.3", "ils arrivent",
            "say.whisper.4", "il fait noir ici",
            "say.whisper.5", "reste avec moi",
            "say.whisper.6", "tu as laissé quelqu'un derrière",
            "say.whisper.7", "approche",
            "say.whisper.8", "pourquoi tu cours",
            "say.whisper.9", "je suis encore là",
            "say.whisper.10", "aide-moi",
            "say.whisper.11", "tu n'es pas seul",
            "say.answer.0", "chut",
            "say.answer.1", "silence",
            "say.answer.2", "je t'ai entendu",
            "say.answer.3", "redis-le",
            "say.answer.4", "à qui tu parles",
            "say.answer.5", "ils t'ont entendu",
            "say.answer.6", "encore",
            "say.answer.7", "personne ne viendra",
            "say.call.0", "par ici",
            "say.call.1", "viens ici",
            "say.call.2", "au secours",
            "say.call.3", "aide-moi",
            "say.call.4", "hé",
            "say.call.5", "ici",
            "say.call.6", "attends-moi",
            "say.call.7", "j'ai trouvé quelque chose",
            "say.name_here", "{0}, par ici"
        );

        // --------------------------------------------------------------- German

        private static void German() => Add("de",
            "brand", "TIEFE NACHT",
            "night.title", "NACHT {0}",
            "mod.blackout", "STROMAUSFALL",
            "mod.fog", "NEBEL",
            "mod.hunt", "DIE JAGD",
            "mod.greed", "GIER",
            "mod.infestation", "PLAGE",
            "mod.whispers", "GEFLÜSTER",
            "mod.bloodmoon", "BLUTMOND",
            "mod.mimics", "ETWAS STIMMT NICHT",
            "hint.blackout", "das licht wird dich nicht retten",
            "hint.fog", "du wirst sie nicht kommen sehen",
            "hint.hunt", "sie sind hungrig",
            "hint.greed", "heute nacht ist alles mehr wert",
            "hint.infestation", "heute nacht sind es mehr",
            "hint.whispers", "hör nicht hin",
            "hint.bloodmoon", "der mond sieht zu",
            "hint.mimics", "nicht alles, was glänzt, gehört dir",
            "hint.first", "sie wissen, dass du hier bist",
            "hint.0", "schau nicht zurück",
            "hint.1", "zählt, wie viele ihr seid",
            "hint.2", "auch die stille lügt",
            "hint.3", "hier drin hat sich etwas verändert",
            "hint.4", "sie lernen von dir",
            "hint.5", "nicht jede tür schließt sich von selbst",
            "hint.6", "atme langsam",
            "hint.7", "sprich leise",
            "hint.8", "nicht jede stimme gehört dem, der sie zu sein scheint",
            "menu.0", "sie erinnern sich an dich",
            "menu.1", "die letzte crew dachte auch, es wäre nur ein job",
            "menu.2", "trau der stille nicht",
            "menu.3", "zähl die taschenlampen, bevor du reingehst",
            "menu.4", "etwas hat geantwortet, als du gerufen hast",
            "menu.5", "der truck wartet. sie auch",
            "menu.6", "hast du das gehört?",
            "menu.7", "niemand kommt zurück, wie er ging",
            "focus.heard", "SIE HABEN ES GEHÖRT.",
            "focus.run", "LAUF.",
            "say.welcome", "willkommen zurück",
            "say.cantleave", "du kannst nicht gehen",
            "say.whisper.0", "hinter dir",
            "say.whisper.1", "ich sehe dich",
            "say.whisper.2", "dreh dich nicht um",
            "say.whisper.3", "sie kommen",
            "say.whisper.4", "es ist dunkel hier",
            "say.whisper.5", "bleib bei mir",
            "say.whisper.6", "du hast jemanden zurückgelassen",
            "say.whisper.7", "komm näher",
            "say.whisper.8", "warum rennst du",
            "say.whisper.9", "ich bin noch hier",
            "say.whisper.10", "hilf mir",
            "say.whisper.11", "du bist nicht allein",
            "say.answer.0", "pssst",
            "say.answer.1", "ruhe",
            "say.answer.2", "ich habe dich gehört",
            "say.answer.3", "sag das nochmal",
            "say.answer.4", "mit wem redest du",
            "say.answer.5", "sie haben dich gehört",
            "say.answer.6", "nochmal",
            "say.answer.7", "niemand kommt",
            "say.call.0", "hier drüben",
            "say.call.1", "komm her",
            "say.call.2", "hilfe",
            "say.call.3", "hilf mir",
            "say.call.4", "hey",
            "say.call.5", "hier",
            "say.call.6", "warte auf mich",
            "say.call.7", "ich hab was gefunden",
            "say.name_here", "{0}, hier drüben"
        );

        // -------------------------------------------------------------- Italian

        private static void Italian() => Add("it",
            "brand", "NOTTE PROFONDA",
            "night.title", "NOTTE {0}",
            "mod.blackout", "BLACKOUT",
            "mod.fog", "NEBBIA",
            "mod.hunt", "LA CACCIA",
            "mod.greed", "AVIDITÀ",
            "mod.infestation", "INFESTAZIONE",
            "mod.whispers", "SUSSURRI",
            "mod.bloodmoon", "LUNA DI SANGUE",
            "mod.mimics", "QUALCOSA NON VA",
            "hint.blackout", "le luci non ti salveranno",
            "hint.fog", "non li vedrai arrivare",
            "hint.hunt", "hanno fame",
            "hint.greed", "stanotte tutto vale di più",
            "hint.infestation", "stanotte sono di più",
            "hint.whispers", "non ascoltare",
            "hint.bloodmoon", "la luna sta guardando",
            "hint.mimics", "non è tuo tutto ciò che luccica",
            "hint.first", "sanno che sei qui",
            "hint.0", "non voltarti",
            "hint.1", "contate quanti siete",
            "hint.2", "anche il silenzio mente",
            "hint.3", "qualcosa è cambiato qui dentro",
            "hint.4", "imparano da te",
            "hint.5", "non tutte le porte si chiudono da sole",
            "hint.6", "respira piano",
            "hint.7", "parla piano",
            "hint.8", "non ogni voce è di chi sembra",
            "menu.0", "si ricordano di te",
            "menu.1", "anche l'ultima squadra pensava fosse solo un lavoro",
            "menu.2", "non fidarti del silenzio",
            "menu.3", "conta le torce prima di entrare",
            "menu.4", "qualcosa ha risposto quando hai chiamato",
            "menu.5", "il camion aspetta. anche loro",
            "menu.6", "hai sentito?",
            "menu.7", "nessuno torna uguale",
            "focus.heard", "HANNO SENTITO.",
            "focus.run", "CORRI.",
            "say.welcome", "bentornato",
            "say.cantleave", "non puoi andartene",
            "say.whisper.0", "dietro di te",
            "say.whisper.1", "ti vedo",
            "say.whisper.2", "non voltarti",
            "say.whisper.3", "stanno arrivando",
            "say.whisper.4", "è buio qui dentro",
            "say.whisper.5", "resta con me",
            "say.whisper.6", "hai lasciato indietro qualcuno",
            "say.whisper.7", "avvicinati",
            "say.whisper.8", "perché corri",
            "say.whisper.9", "sono ancora qui",
            "say.whisper.10", "aiutami",
            "say.whisper.11", "non sei solo",
            "say.answer.0", "shhh",
            "say.answer.1", "silenzio",
            "say.answer.2", "ti ho sentito",
            "say.answer.3", "ripetilo",
            "say.answer.4", "con chi stai parlando",
            "say.answer.5", "ti hanno sentito",
            "say.answer.6", "ancora",
            "say.answer.7", "non verrà nessuno",
            "say.call.0", "da questa parte",
            "say.call.1", "vieni qui",
            "say.call.2", "aiuto",
            "say.call.3", "aiutami",
            "say.call.4", "ehi",
            "say.call.5", "qui",
            "say.call.6", "aspettami",
            "say.call.7", "ho trovato qualcosa",
            "say.name_here", "{0}, da questa parte"
        );

        // --------------------------------------------------------------- Polish

        private static void Polish() => Add("pl",
            "brand", "GŁĘBOKA NOC",
            "night.title", "NOC {0}",
            "mod.blackout", "ZACIEMNIENIE",
            "mod.fog", "MGŁA",
            "mod.hunt", "POLOWANIE",
            "mod.greed", "CHCIWOŚĆ",
            "mod.infestation", "PLAGA",
            "mod.whispers", "SZEPTY",
            "mod.bloodmoon", "KRWAWY KSIĘŻYC",
            "mod.mimics", "COŚ JEST NIE TAK",
            "hint.blackout", "światła cię nie uratują",
            "hint.fog", "nie zobaczysz, jak nadchodzą",
            "hint.hunt", "są głodne",
            "hint.greed", "tej nocy wszystko jest warte więcej",
            "hint.infestation", "tej nocy jest ich więcej",
            "hint.whispers", "nie słuchaj",
            "hint.bloodmoon", "księżyc patrzy",
            "hint.mimics", "nie wszystko, co się świeci, jest twoje",
            "hint.first", "wiedzą, że tu jesteś",
            "hint.0", "nie oglądaj się",
            "hint.1", "policzcie, ilu was jest",
            "hint.2", "cisza też kłamie",
            "hint.3", "coś się tu zmieniło",
            "hint.4", "uczą się od ciebie",
            "hint.5", "nie wszystkie drzwi zamykają się same",
            "hint.6", "oddychaj powoli",
            "hint.7", "mów cicho",
            "hint.8", "nie każdy głos należy do tego, do kogo się wydaje",
            "menu.0", "one cię pamiętają",
            "menu.1", "ostatnia ekipa też myślała, że to tylko robota",
            "menu.2", "nie ufaj ciszy",
            "menu.3", "policz latarki, zanim wejdziesz",
            "menu.4", "coś odpowiedziało, kiedy zawołałeś",
            "menu.5", "ciężarówka czeka. one też",
            "menu.6", "słyszałeś to?",
            "menu.7", "nikt nie wraca taki sam",
            "focus.heard", "USŁYSZAŁY TO.",
            "focus.run", "UCIEKAJ.",
            "say.welcome", "witaj z powrotem",
            "say.cantleave", "nie możesz odejść",
            "say.whisper.0", "za tobą",
            "say.whisper.1", "widzę cię",
            "say.whisper.2", "nie odwracaj się",
            "say.whisper.3", "nadchodzą",
            "say.whisper.4", "ciemno tu",
            "say.whisper.5", "zostań ze mną",
            "say.whisper.6", "zostawiłeś kogoś",
            "say.whisper.7", "podejdź bliżej",
            "say.whisper.8", "czemu uciekasz",
            "say.whisper.9", "wciąż tu jestem",
            "say.whisper.10", "pomóż mi",
            "say.whisper.11", "nie jesteś sam",
            "say.answer.0", "ćśś",
            "say.answer.1", "cisza",
            "say.answer.2", "słyszałem cię",
            "say.answer.3", "powiedz to jeszcze raz",
            "say.answer.4", "do kogo mówisz",
            "say.answer.5", "usłyszały cię",
            "say.answer.6", "jeszcze raz",
            "say.answer.7", "nikt nie przyjdzie",
            "say.call.0", "tutaj",
            "say.call.1", "chodź tu",
            "say.call.2", "pomocy",
            "say.call.3", "pomóż mi",
            "say.call.4", "hej",
            "say.call.5", "tu",
            "say.call.6", "zaczekaj na mnie",
            "say.call.7", "coś znalazłem",
            "say.name_here", "{0}, tutaj"
        );

        // -------------------------------------------------------------- Russian

        private static void Russian() => Add("ru",
            "brand", "ГЛУБОКАЯ НОЧЬ",
            "night.title", "НОЧЬ {0}",
            "mod.blackout", "БЕЗ СВЕТА",
            "mod.fog", "ТУМАН",
            "mod.hunt", "ОХОТА",
            "mod.greed", "АЛЧНОСТЬ",
            "mod.infestation", "НАШЕСТВИЕ",
            "mod.whispers", "ШЁПОТ",
            "mod.bloodmoon", "КРОВАВАЯ ЛУНА",
            "mod.mimics", "ЧТО-ТО НЕ ТАК",
            "hint.blackout", "свет тебя не спасёт",
            "hint.fog", "ты не увидишь, как они подойдут",
            "hint.hunt", "они голодны",
            "hint.greed", "этой ночью всё стоит дороже",
            "hint.infestation", "этой ночью их больше",
            "hint.whispers", "не слушай",
            "hint.bloodmoon", "луна смотрит",
            "hint.mimics", "не всё, что блестит, твоё",
            "hint.first", "они знают, что ты здесь",
            "hint.0", "не оглядывайся",
            "hint.1", "посчитайте, сколько вас",
            "hint.2", "тишина тоже лжёт",
            "hint.3", "здесь что-то изменилось",
            "hint.4", "они учатся у тебя",
            "hint.5", "не каждая дверь закрывается сама",
            "hint.6", "дыши медленно",
            "hint.7", "говори тише",
            "hint.8", "не каждый голос принадлежит тому, кому кажется",
            "menu.0", "они помнят тебя",
            "menu.1", "прошлая команда тоже думала, что это просто работа",
            "menu.2", "не доверяй тишине",
            "menu.3", "пересчитай фонарики, прежде чем войти",
            "menu.4", "что-то ответило, когда ты позвал",
            "menu.5", "грузовик ждёт. они тоже",
            "menu.6", "ты это слышал?",
            "menu.7", "никто не возвращается прежним",
            "focus.heard", "ОНИ УСЛЫШАЛИ.",
            "focus.run", "БЕГИ.",
            "say.welcome", "с возвращением",
            "say.cantleave", "тебе не уйти",
            "say.whisper.0", "за тобой",
            "say.whisper.1", "я тебя вижу",
            "say.whisper.2", "не оборачивайся",
            "say.whisper.3", "они идут",
            "say.whisper.4", "здесь темно",
            "say.whisper.5", "останься со мной",
            "say.whisper.6", "ты кого-то бросил",
            "say.whisper.7", "подойди ближе",
            "say.whisper.8", "почему ты бежишь",
            "say.whisper.9", "я всё ещё здесь",
            "say.whisper.10", "помоги мне",
            "say.whisper.11", "ты не один",
            "say.answer.0", "тсс",
            "say.answer.1", "тише",
            "say.answer.2", "я тебя слышал",
            "say.answer.3", "скажи ещё раз",
            "say.answer.4", "с кем ты говоришь",
            "say.answer.5", "они тебя услышали",
            "say.answer.6", "ещё",
            "say.answer.7", "никто не придёт",
            "say.call.0", "сюда",
            "say.call.1", "иди сюда",
            "say.call.2", "помогите",
            "say.call.3", "помоги мне",
            "say.call.4", "эй",
            "say.call.5", "здесь",
            "say.call.6", "подожди меня",
            "say.call.7", "я кое-что нашёл",
            "say.name_here", "{0}, сюда"
        );

        // ------------------------------------------------------------- Ukrainian
        private static void Ukrainian() => Add("uk",
            "brand", "ГЛИБОКА НІЧ",
            "night.title", "НІЧ {0}",
            "mod.blackout", "БЕЗ СВІТЛА",
            "mod.fog", "ТУМАН",
            "mod.hunt", "ПОЛЮВАННЯ",
            "mod.greed", "ЖАДІБНІСТЬ",
            "mod.infestation", "НАВАЛА",
            "mod.whispers", "ШЕПІТ",
            "mod.bloodmoon", "КРИВАВИЙ МІСЯЦЬ",
            "mod.mimics", "ЩОСЬ НЕ ТАК",
            "hint.blackout", "світло тебе не врятує",
            "hint.fog", "ти не побачиш, як вони підходять",
            "hint.hunt", "вони голодні",
            "hint.greed", "цієї ночі все коштує дорожче",
            "hint.infestation", "цієї ночі їх більше",
            "hint.whispers", "не слухай",
            "hint.bloodmoon", "місяць дивиться",
            "hint.mimics", "не все, що блищить, твоє",
            "hint.first", "вони знають, що ти тут",
            "hint.0", "не озирайся",
            "hint.1", "порахуйте, скільки вас",
            "hint.2", "тиша теж бреше",
            "hint.3", "тут щось змінилося",
            "hint.4", "вони вчаться у тебе",
            "hint.5", "не всі двері зачиняються самі",
            "hint.6", "дихай повільно",
            "hint.7", "говори тихо",
            "hint.8", "не кожен голос належить тому, кому здається",
            "menu.0", "вони пам'ятають тебе",
            "menu.1", "попередня команда теж думала, що це просто робота",
            "menu.2", "не довіряй тиші",
            "menu.3", "порахуй ліхтарики, перш ніж увійти",
            "menu.4", "щось відповіло, коли ти покликав",
            "menu.5", "вантажівка чекає. вони теж",
            "menu.6", "ти це чув?",
            "menu.7", "ніхто не повертається таким, як був",
            "focus.heard", "ВОНИ ПОЧУЛИ.",
            "focus.run", "ТІКАЙ.",
            "say.welcome", "з поверненням",
            "say.cantleave", "тобі не піти",
            "say.whisper.0", "позаду тебе",
            "say.whisper.1", "я тебе бачу",
            "say.whisper.2", "не обертайся",
            "say.whisper.3", "вони йдуть",
            "say.whisper.4", "тут темно",
            "say.whisper.5", "залишся зі мною",
            "say.whisper.6", "ти когось покинув",
            "say.whisper.7", "підійди ближче",
            "say.whisper.8", "чому ти тікаєш",
            "say.whisper.9", "я досі тут",
            "say.whisper.10", "допоможи мені",
            "say.whisper.11", "ти не сам",
            "say.answer.0", "тсс",
            "say.answer.1", "тихо",
            "say.answer.2", "я тебе чув",
            "say.answer.3", "скажи ще раз",
            "say.answer.4", "з ким ти говориш",
            "say.answer.5", "вони тебе почули",
            "say.answer.6", "ще раз",
            "say.answer.7", "ніхто не прийде",
            "say.call.0", "сюди",
            "say.call.1", "іди сюди",
            "say.call.2", "допоможіть",
            "say.call.3", "допоможи мені",
            "say.call.4", "гей",
            "say.call.5", "тут",
            "say.call.6", "зачекай на мене",
            "say.call.7", "я дещо знайшов",
            "say.name_here", "{0}, сюди"
        );

        // ---------------------------------------------------------------- Turkish

        private static void Turkish() => Add("tr",
            "brand", "DERİN GECE",
            "night.title", "GECE {0}",
            "mod.blackout", "KARARTMA",
            "mod.fog", "SİS",
            "mod.hunt", "AV",
            "mod.greed", "AÇGÖZLÜLÜK",
            "mod.infestation", "İSTİLA",
            "mod.whispers", "FISILTILAR",
            "mod.bloodmoon", "KANLI AY",
            "mod.mimics", "BİR ŞEYLER YANLIŞ",
            "hint.blackout", "ışıklar seni kurtarmayacak",
            "hint.fog", "geldiklerini görmeyeceksin",
            "hint.hunt", "açlar",
            "hint.greed", "bu gece her şey daha değerli",
            "hint.infestation", "bu gece daha kalabalıklar",
            "hint.whispers", "dinleme",
            "hint.bloodmoon", "ay izliyor",
            "hint.mimics", "parlayan her şey senin değil",
            "hint.first", "geldiğini biliyorlar",
            "hint.0", "arkana bakma",
            "hint.1", "kaç kişi olduğunuzu sayın",
            "hint.2", "sessizlik de yalan söyler",
            "hint.3", "burada bir şey değişti",
            "hint.4", "senden öğreniyorlar",
            "hint.5", "her kapı kendiliğinden kapanmaz",
            "hint.6", "yavaş nefes al",
            "hint.7", "alçak sesle konuş",
            "hint.8", "her ses göründüğü kişiye ait değil",
            "menu.0", "seni hatırlıyorlar",
            "menu.1", "son ekip de bunun sadece bir iş olduğunu sanmıştı",
            "menu.2", "sessizliğe güvenme",
            "menu.3", "içeri girmeden önce fenerleri say",
            "menu.4", "seslendiğinde bir şey cevap verdi",
            "menu.5", "kamyon bekliyor. onlar da",
            "menu.6", "bunu duydun mu?",
            "menu.7", "kimse aynı dönmez",
            "focus.heard", "DUYDULAR.",
            "focus.run", "KOŞ.",
            "say.welcome", "tekrar hoş geldin",
            "say.cantleave", "gidemezsin",
            "say.whisper.0", "arkanda",
            "say.whisper.1", "seni görüyorum",
            "say.whisper.2", "arkanı dönme",
            "say.whisper.3", "geliyorlar",
            "say.whisper.4", "burası karanlık",
            "say.whisper.5", "benimle kal",
            "say.whisper.6", "birini geride bıraktın",
            "say.whisper.7", "yaklaş",
            "say.whisper.8", "neden kaçıyorsun",
            "say.whisper.9", "hâlâ buradayım",
            "say.whisper.10", "bana yardım et",
            "say.whisper.11", "yalnız değilsin",
            "say.answer.0", "şşş",
            "say.answer.1", "sessiz ol",
            "say.answer.2", "seni duydum",
            "say.answer.3", "tekrar söyle",
            "say.answer.4", "kiminle konuşuyorsun",
            "say.answer.5", "seni duydular",
            "say.answer.6", "yine",
            "say.answer.7", "kimse gelmiyor",
            "say.call.0", "buraya",
            "say.call.1", "gel buraya",
            "say.call.2", "imdat",
            "say.call.3", "yardım et",
            "say.call.4", "hey",
            "say.call.5", "burada",
            "say.call.6", "beni bekle",
            "say.call.7", "bir şey buldum",
            "say.name_here", "{0}, buraya"
        );

        // -------------------------------------------------------------- Japanese

        private static void Japanese() => Add("ja",
            "brand", "深い夜",
            "night.title", "第{0}夜",
            "mod.blackout", "停電",
            "mod.fog", "霧",
            "mod.hunt", "狩り",
            "mod.greed", "強欲",
            "mod.infestation", "大量発生",
            "mod.whispers", "囁き",
            "mod.bloodmoon", "血の月",
            "mod.mimics", "何かがおかしい",
            "hint.blackout", "明かりは助けてくれない",
            "hint.fog", "近づいてきても見えない",
            "hint.hunt", "奴らは飢えている",
            "hint.greed", "今夜はすべての価値が上がる",
            "hint.infestation", "今夜は数が多い",
            "hint.whispers", "耳を貸すな",
            "hint.bloodmoon", "月が見ている",
            "hint.mimics", "光るものがすべて君のものとは限らない",
            "hint.first", "奴らは君が来たことを知っている",
            "hint.0", "振り返るな",
            "hint.1", "何人いるか数えろ",
            "hint.2", "静寂も嘘をつく",
            "hint.3", "ここで何かが変わった",
            "hint.4", "奴らは君から学ぶ",
            "hint.5", "すべての扉がひとりでに閉まるわけではない",
            "hint.6", "ゆっくり息をして",
            "hint.7", "小声で話せ",
            "hint.8", "その声の主は、見かけ通りとは限らない",
            "menu.0", "奴らは君を覚えている",
            "menu.1", "前のチームも、ただの仕事だと思っていた",
            "menu.2", "静寂を信じるな",
            "menu.3", "入る前に懐中電灯を数えろ",
            "menu.4", "呼んだとき、何かが答えた",
            "menu.5", "トラックは待っている。奴らも",
            "menu.6", "今の、聞こえた？",
            "menu.7", "誰も元のままでは戻らない",
            "focus.heard", "聞かれた。",
            "focus.run", "走れ。",
            "say.welcome", "おかえり",
            "say.cantleave", "逃げられないよ",
            "say.whisper.0", "後ろにいるよ",
            "say.whisper.1", "見えてるよ",
            "say.whisper.2", "振り向かないで",
            "say.whisper.3", "来るよ",
            "say.whisper.4", "ここは暗いね",
            "say.whisper.5", "そばにいて",
            "say.whisper.6", "誰かを置いてきたね",
            "say.whisper.7", "もっと近くに",
            "say.whisper.8", "なんで逃げるの",
            "say.whisper.9", "まだここにいるよ",
            "say.whisper.10", "助けて",
            "say.whisper.11", "一人じゃないよ",
            "say.answer.0", "しーっ",
            "say.answer.1", "静かに",
            "say.answer.2", "聞こえたよ",
            "say.answer.3", "もう一回言って",
            "say.answer.4", "誰と話してるの",
            "say.answer.5", "聞かれたよ",
            "say.answer.6", "もう一回",
            "say.answer.7", "誰も来ないよ",
            "say.call.0", "こっちだよ",
            "say.call.1", "こっち来て",
            "say.call.2", "助けて",
            "say.call.3", "助けてよ",
            "say.call.4", "ねえ",
            "say.call.5", "ここだよ",
            "say.call.6", "待って",
            "say.call.7", "何か見つけた",
            "say.name_here", "{0}、こっちだよ"
        );

        // ---------------------------------------------------------------- Korean

        private static void Korean() => Add("ko",
            "brand", "깊은 밤",
            "night.title", "{0}번째 밤",
            "mod.blackout", "정전",
            "mod.fog", "안개",
            "mod.hunt", "사냥",
            "mod.greed", "탐욕",
            "mod.infestation", "창궐",
            "mod.whispers", "속삭임",
            "mod.bloodmoon", "핏빛 달",
            "mod.mimics", "뭔가 잘못됐다",
            "hint.blackout", "불빛은 너를 구해주지 않는다",
            "hint.fog", "그것들이 다가오는 걸 보지 못할 것이다",
            "hint.hunt", "그것들은 굶주려 있다",
            "hint.greed", "오늘 밤은 모든 것의 가치가 오른다",
            "hint.infestation", "오늘 밤은 그것들이 더 많다",
            "hint.whispers", "귀 기울이지 마라",
            "hint.bloodmoon", "달이 지켜보고 있다",
            "hint.mimics", "빛난다고 다 네 것은 아니다",
            "hint.first", "그것들은 네가 온 걸 알고 있다",
            "hint.0", "뒤돌아보지 마라",
            "hint.1", "몇 명인지 세어 봐라",
            "hint.2", "침묵도 거짓말을 한다",
            "hint.3", "이 안에서 뭔가 바뀌었다",
            "hint.4", "그것들은 너에게서 배운다",
            "hint.5", "모든 문이 저절로 닫히는 건 아니다",
            "hint.6", "천천히 숨 쉬어라",
            "hint.7", "작게 말해라",
            "hint.8", "모든 목소리가 보이는 그대로는 아니다",
            "menu.0", "그것들은 너를 기억한다",
            "menu.1", "지난 팀도 그냥 일일 뿐이라고 생각했다",
            "menu.2", "침묵을 믿지 마라",
            "menu.3", "들어가기 전에 손전등을 세어 둬라",
            "menu.4", "네가 불렀을 때 무언가 대답했다",
            "menu.5", "트럭이 기다린다. 그것들도",
            "menu.6", "방금 그거 들었어?",
            "menu.7", "아무도 예전 그대로 돌아오지 않는다",
            "focus.heard", "그것들이 들었다.",
            "focus.run", "뛰어.",
            "say.welcome", "다시 왔구나",
            "say.cantleave", "넌 못 나가",
            "say.whisper.0", "네 뒤에 있어",
            "say.whisper.1", "네가 보여",
            "say.whisper.2", "돌아보지 마",
            "say.whisper.3", "그것들이 오고 있어",
            "say.whisper.4", "여긴 어두워",
            "say.whisper.5", "내 곁에 있어",
            "say.whisper.6", "누군가를 두고 왔지",
            "say.whisper.7", "더 가까이 와",
            "say.whisper.8", "왜 도망쳐",
            "say.whisper.9", "난 아직 여기 있어",
            "say.whisper.10", "도와줘",
            "say.whisper.11", "넌 혼자가 아니야",
            "say.answer.0", "쉿",
            "say.answer.1", "조용히",
            "say.answer.2", "다 들었어",
            "say.answer.3", "다시 말해 봐",
            "say.answer.4", "누구랑 얘기해",
            "say.answer.5", "그것들이 들었어",
            "say.answer.6", "또",
            "say.answer.7", "아무도 안 와",
            "say.call.0", "여기야",
            "say.call.1", "이리 와",
            "say.call.2", "살려줘",
            "say.call.3", "도와줘",
            "say.call.4", "저기",
            "say.call.5", "여기",
            "say.call.6", "기다려",
            "say.call.7", "뭔가 찾았어",
            "say.name_here", "{0}, 여기야"
        );

        // ------------------------------------------------------ Simplified Chinese

        private static void ChineseSimplified() => Add("zh-CN",
            "brand", "深夜",
            "night.title", "第{0}夜",
            "mod.blackout", "停电",
            "mod.fog", "迷雾",
            "mod.hunt", "狩猎",
            "mod.greed", "贪婪",
            "mod.infestation", "泛滥",
            "mod.whispers", "低语",
            "mod.bloodmoon", "血月",
            "mod.mimics", "有什么不对劲",
            "hint.blackout", "灯光救不了你",
            "hint.fog", "你不会看见它们靠近",
            "hint.hunt", "它们饿了",
            "hint.greed", "今晚一切都更值钱",
            "hint.infestation", "今晚它们更多",
            "hint.whispers", "别去听",
            "hint.bloodmoon", "月亮在注视着",
            "hint.mimics", "闪光的不一定都是你的",
            "hint.first", "它们知道你来了",
            "hint.0", "别回头",
            "hint.1", "数数你们有几个人",
            "hint.2", "寂静也会说谎",
            "hint.3", "这里有什么变了",
            "hint.4", "它们在向你学习",
            "hint.5", "不是每扇门都会自己关上",
            "hint.6", "慢慢呼吸",
            "hint.7", "小声说话",
            "hint.8", "不是每个声音都属于它看起来的主人",
            "menu.0", "它们记得你",
            "menu.1", "上一支队伍也以为这只是份工作",
            "menu.2", "别相信寂静",
            "menu.3", "进去之前，数一数手电筒",
            "menu.4", "你呼喊时，有东西回应了",
            "menu.5", "卡车在等。它们也是",
            "menu.6", "你听到了吗？",
            "menu.7", "没有人能原样回来",
            "focus.heard", "它们听到了。",
            "focus.run", "快跑。",
            "say.welcome", "欢迎回来",
            "say.cantleave", "你走不了的",
            "say.whisper.0", "在你身后",
            "say.whisper.1", "我看见你了",
            "say.whisper.2", "别回头",
            "say.whisper.3", "它们来了",
            "say.whisper.4", "这里好黑",
            "say.whisper.5", "陪着我",
            "say.whisper.6", "你丢下了一个人",
            "say.whisper.7", "再靠近一点",
            "say.whisper.8", "你为什么要跑",
            "say.whisper.9", "我还在这里",
            "say.whisper.10", "救救我",
            "say.whisper.11", "你不是一个人",
            "say.answer.0", "嘘",
            "say.answer.1", "安静",
            "say.answer.2", "我听见你了",
            "say.answer.3", "再说一遍",
            "say.answer.4", "你在跟谁说话",
            "say.answer.5", "它们听见你了",
            "say.answer.6", "再来",
            "say.answer.7", "没有人会来",
            "say.call.0", "这边",
            "say.call.1", "过来",
            "say.call.2", "救命",
            "say.call.3", "帮帮我",
            "say.call.4", "喂",
            "say.call.5", "这里",
            "say.call.6", "等等我",
            "say.call.7", "我找到东西了",
            "say.name_here", "{0}，这边"
        );

        // ----------------------------------------------------- Traditional Chinese

        private static void ChineseTraditional() => Add("zh-TW",
            "brand", "深夜",
            "night.title", "第{0}夜",
            "mod.blackout", "停電",
            "mod.fog", "迷霧",
            "mod.hunt", "狩獵",
            "mod.greed", "貪婪",
            "mod.infestation", "氾濫",
            "mod.whispers", "低語",
            "mod.bloodmoon", "血月",
            "mod.mimics", "有什麼不對勁",
            "hint.blackout", "燈光救不了你",
            "hint.fog", "你不會看見它們靠近",
            "hint.hunt", "它們餓了",
            "hint.greed", "今晚一切都更值錢",
            "hint.infestation", "今晚它們更多",
            "hint.whispers", "別去聽",
            "hint.bloodmoon", "月亮在注視著",
            "hint.mimics", "閃光的不一定都是你的",
            "hint.first", "它們知道你來了",
            "hint.0", "別回頭",
            "hint.1", "數數你們有幾個人",
            "hint.2", "寂靜也會說謊",
            "hint.3", "這裡有什麼變了",
            "hint.4", "它們在向你學習",
            "hint.5", "不是每扇門都會自己關上",
            "hint.6", "慢慢呼吸",
            "hint.7", "小聲說話",
            "hint.8", "不是每個聲音都屬於它看起來的主人",
            "menu.0", "它們記得你",
            "menu.1", "上一支隊伍也以為這只是份工作",
            "menu.2", "別相信寂靜",
            "menu.3", "進去之前，數一數手電筒",
            "menu.4", "你呼喊時，有東西回應了",
            "menu.5", "卡車在等。它們也是",
            "menu.6", "你聽到了嗎？",
            "menu.7", "沒有人能原樣回來",
            "focus.heard", "它們聽到了。",
            "focus.run", "快跑。",
            "say.welcome", "歡迎回來",
            "say.cantleave", "你走不了的",
            "say.whisper.0", "在你身後",
            "say.whisper.1", "我看見你了",
            "say.whisper.2", "別回頭",
            "say.whisper.3", "它們來了",
            "say.whisper.4", "這裡好黑",
            "say.whisper.5", "陪著我",
            "say.whisper.6", "你丟下了一個人",
            "say.whisper.7", "再靠近一點",
            "say.whisper.8", "你為什麼要跑",
            "say.whisper.9", "我還在這裡",
            "say.whisper.10", "救救我",
            "say.whisper.11", "你不是一個人",
            "say.answer.0", "噓",
            "say.answer.1", "安靜",
            "say.answer.2", "我聽見你了",
            "say.answer.3", "再說一遍",
            "say.answer.4", "你在跟誰說話",
            "say.answer.5", "它們聽見你了",
            "say.answer.6", "再來",
            "say.answer.7", "沒有人會來",
            "say.call.0", "這邊",
            "say.call.1", "過來",
            "say.call.2", "救命",
            "say.call.3", "幫幫我",
            "say.call.4", "喂",
            "say.call.5", "這裡",
            "say.call.6", "等等我",
            "say.call.7", "我找到東西了",
            "say.name_here", "{0}，這邊"
        );

        // ------------------------------------------------------------------ Thai

        private static void Thai() => Add("th",
            "brand", "ราตรีมืดมิด",
            "night.title", "คืนที่ {0}",
            "mod.blackout", "ไฟดับ",
            "mod.fog", "หมอก",
            "mod.hunt", "การล่า",
            "mod.greed", "ความโลภ",
            "mod.infestation", "การระบาด",
            "mod.whispers", "เสียงกระซิบ",
            "mod.bloodmoon", "จันทร์สีเลือด",
            "mod.mimics", "มีบางอย่างผิดปกติ",
            "hint.blackout", "แสงไฟช่วยคุณไม่ได้",
            "hint.fog", "คุณจะไม่เห็นพวกมันเข้ามา",
            "hint.hunt", "พวกมันหิว",
            "hint.greed", "คืนนี้ทุกอย่างมีค่ามากขึ้น",
            "hint.infestation", "คืนนี้พวกมันมีมากกว่าเดิม",
            "hint.whispers", "อย่าฟัง",
            "hint.bloodmoon", "ดวงจันทร์กำลังจ้องมอง",
            "hint.mimics", "ไม่ใช่ทุกอย่างที่เปล่งประกายจะเป็นของคุณ",
            "hint.first", "พวกมันรู้ว่าคุณมาแล้ว",
            "hint.0", "อย่าหันกลับไปมอง",
            "hint.1", "นับดูว่าพวกคุณมีกี่คน",
            "hint.2", "ความเงียบก็โกหกได้",
            "hint.3", "มีบางอย่างในนี้เปลี่ยนไป",
            "hint.4", "พวกมันเรียนรู้จากคุณ",
            "hint.5", "ไม่ใช่ทุกประตูที่ปิดเองได้",
            "hint.6", "หายใจช้าๆ",
            "hint.7", "พูดเบาๆ",
            "hint.8", "ไม่ใช่ทุกเสียงที่เป็นของคนที่คุณคิด",
            "menu.0", "พวกมันจำคุณได้",
            "menu.1", "ทีมก่อนหน้าก็คิดว่าเป็นแค่งานเหมือนกัน",
            "menu.2", "อย่าไว้ใจความเงียบ",
            "menu.3", "นับไฟฉายก่อนเข้าไป",
            "menu.4", "มีบางอย่างตอบกลับตอนที่คุณเรียก",
            "menu.5", "รถบรรทุกรออยู่ พวกมันก็เช่นกัน",
            "menu.6", "คุณได้ยินไหม?",
            "menu.7", "ไม่มีใครกลับมาเหมือนเดิม",
            "focus.heard", "พวกมันได้ยินแล้ว",
            "focus.run", "วิ่ง!",
            "say.welcome", "ยินดีต้อนรับกลับมา",
            "say.cantleave", "คุณออกไปไม่ได้",
            "say.whisper.0", "ข้างหลังคุณ",
            "say.whisper.1", "ฉันเห็นคุณนะ",
            "say.whisper.2", "อย่าหันมา",
            "say.whisper.3", "พวกมันกำลังมา",
            "say.whisper.4", "ในนี้มืดจัง",
            "say.whisper.5", "อยู่กับฉันนะ",
            "say.whisper.6", "คุณทิ้งใครบางคนไว้ข้างหลัง",
            "say.whisper.7", "เข้ามาใกล้อีกหน่อย",
            "say.whisper.8", "วิ่งหนีทำไม",
            "say.whisper.9", "ฉันยังอยู่ตรงนี้",
            "say.whisper.10", "ช่วยฉันด้วย",
            "say.whisper.11", "คุณไม่ได้อยู่คนเดียว",
            "say.answer.0", "ชู่ว",
            "say.answer.1", "เงียบ",
            "say.answer.2", "ฉันได้ยินนะ",
            "say.answer.3", "พูดอีกที",
            "say.answer.4", "คุยกับใครอยู่",
            "say.answer.5", "พวกมันได้ยินคุณแล้ว",
            "say.answer.6", "อีกแล้ว",
            "say.answer.7", "ไม่มีใครมาหรอก",
            "say.call.0", "ทางนี้",
            "say.call.1", "มานี่",
            "say.call.2", "ช่วยด้วย",
            "say.call.3", "ช่วยฉันที",
            "say.call.4", "เฮ้",
            "say.call.5", "ตรงนี้",
            "say.call.6", "รอฉันด้วย",
            "say.call.7", "ฉันเจออะไรบางอย่าง",
            "say.name_here", "{0} ทางนี้"
        );

        // ---------------------------------------------------------------- Arabic

        // Right-to-left script: only the spoken lines are translated.
        private static void Arabic() => Add("ar",
            "say.welcome", "مرحبا بعودتك",
            "say.cantleave", "لا يمكنك المغادرة",
            "say.whisper.0", "خلفك",
            "say.whisper.1", "أستطيع رؤيتك",
            "say.whisper.2", "لا تلتفت",
            "say.whisper.3", "إنهم قادمون",
            "say.whisper.4", "المكان مظلم هنا",
            "say.whisper.5", "ابق معي",
            "say.whisper.6", "تركت أحدا خلفك",
            "say.whisper.7", "اقترب أكثر",
            "say.whisper.8", "لماذا تركض",
            "say.whisper.9", "ما زلت هنا",
            "say.whisper.10", "ساعدني",
            "say.whisper.11", "لست وحدك",
            "say.answer.0", "صه",
            "say.answer.1", "اصمت",
            "say.answer.2", "سمعتك",
            "say.answer.3", "قلها مرة أخرى",
            "say.answer.4", "مع من تتكلم",
            "say.answer.5", "لقد سمعوك",
            "say.answer.6", "مرة أخرى",
            "say.answer.7", "لن يأتي أحد",
            "say.call.0", "من هنا",
            "say.call.1", "تعال إلى هنا",
            "say.call.2", "النجدة",
            "say.call.3", "ساعدني",
            "say.call.4", "يا",
            "say.call.5", "هنا",
            "say.call.6", "انتظرني",
            "say.call.7", "وجدت شيئا",
            "say.name_here", "{0}، من هنا"
        );

        // -------------------------------------------------------------- Danish

        private static void Danish() => Add("da",
            "brand", "DYB NAT",
            "night.title", "NAT {0}",
            "mod.blackout", "STRØMSVIGT",
            "mod.fog", "TÅGE",
            "mod.hunt", "JAGTEN",
            "mod.greed", "GRÅDIGHED",
            "mod.infestation", "PLAGE",
            "mod.whispers", "HVISKEN",
            "mod.bloodmoon", "BLODMÅNE",
            "mod.mimics", "NOGET ER GALT",
            "hint.blackout", "lyset vil ikke redde dig",
            "hint.fog", "du vil ikke se dem komme",
            "hint.hunt", "de er sultne",
            "hint.greed", "alt er mere værd i nat",
            "hint.infestation", "der er flere af dem i nat",
            "hint.whispers", "lyt ikke",
            "hint.bloodmoon", "månen holder øje",
            "hint.mimics", "ikke alt, der glimter, er dit",
            "hint.first", "de ved, at du er her",
            "hint.0", "kig ikke tilbage",
            "hint.1", "tæl, hvor mange I er",
            "hint.2", "stilheden lyver også",
            "hint.3", "noget har ændret sig herinde",
            "hint.4", "de lærer af dig",
            "hint.5", "ikke alle døre lukker af sig selv",
            "hint.6", "træk vejret langsomt",
            "hint.7", "tal lavt",
            "hint.8", "ikke alle stemmer er dem, de lyder som",
            "menu.0", "de husker dig",
            "menu.1", "det sidste hold troede også, at det bare var et job",
            "menu.2", "stol ikke på stilheden",
            "menu.3", "tæl lommelygterne, før du går ind",
            "menu.4", "noget svarede, da du kaldte",
            "menu.5", "lastbilen venter. det gør de også",
            "menu.6", "hørte du det?",
            "menu.7", "ingen kommer tilbage som før",
            "focus.heard", "DE HØRTE DET.",
            "focus.run", "LØB.",
            "say.welcome", "velkommen tilbage",
            "say.cantleave", "du kan ikke gå",
            "say.whisper.0", "bag dig",
            "say.whisper.1", "jeg kan se dig",
            "say.whisper.2", "vend dig ikke om",
            "say.whisper.3", "de kommer",
            "say.whisper.4", "det er mørkt herinde",
            "say.whisper.5", "bliv hos mig",
            "say.whisper.6", "du efterlod nogen",
            "say.whisper.7", "kom nærmere",
            "say.whisper.8", "hvorfor løber du",
            "say.whisper.9", "jeg er her stadig",
            "say.whisper.10", "hjælp mig",
            "say.whisper.11", "du er ikke alene",
            "say.answer.0", "shhh",
            "say.answer.1", "stille",
            "say.answer.2", "jeg hørte dig",
            "say.answer.3", "sig det igen",
            "say.answer.4", "hvem taler du med",
            "say.answer.5", "de hørte dig",
            "say.answer.6", "igen",
            "say.answer.7", "ingen kommer",
            "say.call.0", "herovre",
            "say.call.1", "kom her",
            "say.call.2", "hjælp",
            "say.call.3", "hjælp mig",
            "say.call.4", "hej",
            "say.call.5", "her",
            "say.call.6", "vent på mig",
            "say.call.7", "jeg fandt noget",
            "say.name_here", "{0}, herovre"
        );

        // -------------------------------------------------------------- Finnish

        private static void Finnish() => Add("fi",
            "brand", "SYVÄ YÖ",
            "night.title", "YÖ {0}",
            "mod.blackout", "SÄHKÖKATKO",
            "mod.fog", "SUMU",
            "mod.hunt", "JAHTI",
            "mod.greed", "AHNEUS",
            "mod.infestation", "VITSAUS",
            "mod.whispers", "KUISKAUKSET",
            "mod.bloodmoon", "VERIKUU",
            "mod.mimics", "JOKIN ON VIALLA",
            "hint.blackout", "valot eivät pelasta sinua",
            "hint.fog", "et näe niiden tulevan",
            "hint.hunt", "niillä on nälkä",
            "hint.greed", "tänä yönä kaikki on arvokkaampaa",
            "hint.infestation", "tänä yönä niitä on enemmän",
            "hint.whispers", "älä kuuntele",
            "hint.bloodmoon", "kuu katselee",
            "hint.mimics", "kaikki mikä kiiltää ei ole sinun",
            "hint.first", "ne tietävät, että olet täällä",
            "hint.0", "älä katso taaksesi",
            "hint.1", "laskekaa, montako teitä on",
            "hint.2", "hiljaisuuskin valehtelee",
            "hint.3", "jokin on muuttunut täällä",
            "hint.4", "ne oppivat sinusta",
            "hint.5", "kaikki ovet eivät sulkeudu itsestään",
            "hint.6", "hengitä hitaasti",
            "hint.7", "puhu hiljaa",
            "hint.8", "kaikki äänet eivät ole sitä, miltä kuulostavat",
            "menu.0", "ne muistavat sinut",
            "menu.1", "edellinenkin tiimi luuli, että tämä on vain työtä",
            "menu.2", "älä luota hiljaisuuteen",
            "menu.3", "laske taskulamput ennen kuin menet sisään",
            "menu.4", "jokin vastasi, kun huusit",
            "menu.5", "rekka odottaa. niin ne myös",
            "menu.6", "kuulitko tuon?",
            "menu.7", "kukaan ei palaa samana",
            "focus.heard", "NE KUULIVAT.",
            "focus.run", "JUOKSE.",
            "say.welcome", "tervetuloa takaisin",
            "say.cantleave", "et voi lähteä",
            "say.whisper.0", "takanasi",
            "say.whisper.1", "minä näen sinut",
            "say.whisper.2", "älä käänny",
            "say.whisper.3", "ne tulevat",
            "say.whisper.4", "täällä on pimeää",
            "say.whisper.5", "jää minun luokseni",
            "say.whisper.6", "jätit jonkun jälkeesi",
            "say.whisper.7", "tule lähemmäs",
            "say.whisper.8", "miksi juokset",
            "say.whisper.9", "olen yhä täällä",
            "say.whisper.10", "auta minua",
            "say.whisper.11", "et ole yksin",
            "say.answer.0", "shhh",
            "say.answer.1", "hiljaa",
            "say.answer.2", "minä kuulin sinut",
            "say.answer.3", "sano se uudestaan",
            "say.answer.4", "kenelle puhut",
            "say.answer.5", "ne kuulivat sinut",
            "say.answer.6", "taas",
            "say.answer.7", "kukaan ei tule",
            "say.call.0", "täällä",
            "say.call.1", "tule tänne",
            "say.call.2", "apua",
            "say.call.3", "auta minua",
            "say.call.4", "hei",
            "say.call.5", "tässä",
            "say.call.6", "odota minua",
            "say.call.7", "löysin jotain",
            "say.name_here", "{0}, täällä"
        );

        // -------------------------------------------------------------- Swedish

        private static void Swedish() => Add("sv",
            "brand", "DJUP NATT",
            "night.title", "NATT {0}",
            "mod.blackout", "STRÖMAVBROTT",
            "mod.fog", "DIMMA",
            "mod.hunt", "JAKTEN",
            "mod.greed", "GIRIGHET",
            "mod.infestation", "INVASION",
            "mod.whispers", "VISKNINGAR",
            "mod.bloodmoon", "BLODMÅNE",
            "mod.mimics", "NÅGOT ÄR FEL",
            "hint.blackout", "ljuset kommer inte att rädda dig",
            "hint.fog", "du kommer inte att se dem komma",
            "hint.hunt", "de är hungriga",
            "hint.greed", "allt är värt mer i natt",
            "hint.infestation", "de är fler i natt",
            "hint.whispers", "lyssna inte",
            "hint.bloodmoon", "månen ser på",
            "hint.mimics", "allt som glimmar är inte ditt",
            "hint.first", "de vet att du är här",
            "hint.0", "se dig inte om",
            "hint.1", "räkna hur många ni är",
            "hint.2", "tystnaden ljuger också",
            "hint.3", "något har förändrats här inne",
            "hint.4", "de lär sig av dig",
            "hint.5", "inte alla dörrar stängs av sig själva",
            "hint.6", "andas långsamt",
            "hint.7", "tala tyst",
            "hint.8", "inte varje röst är den den verkar vara",
            "menu.0", "de minns dig",
            "menu.1", "det förra laget trodde också att det bara var ett jobb",
            "menu.2", "lita inte på tystnaden",
            "menu.3", "räkna ficklamporna innan du går in",
            "menu.4", "något svarade när du ropade",
            "menu.5", "lastbilen väntar. det gör de också",
            "menu.6", "hörde du det där?",
            "menu.7", "ingen kommer tillbaka som förut",
            "focus.heard", "DE HÖRDE DET.",
            "focus.run", "SPRING.",
            "say.welcome", "välkommen tillbaka",
            "say.cantleave", "du kan inte gå",
            "say.whisper.0", "bakom dig",
            "say.whisper.1", "jag ser dig",
            "say.whisper.2", "vänd dig inte om",
            "say.whisper.3", "de kommer",
            "say.whisper.4", "det är mörkt här inne",
            "say.whisper.5", "stanna hos mig",
            "say.whisper.6", "du lämnade någon kvar",
            "say.whisper.7", "kom närmare",
            "say.whisper.8", "varför springer du",
            "say.whisper.9", "jag är fortfarande här",
            "say.whisper.10", "hjälp mig",
            "say.whisper.11", "du är inte ensam",
            "say.answer.0", "shhh",
            "say.answer.1", "tyst",
            "say.answer.2", "jag hörde dig",
            "say.answer.3", "säg det igen",
            "say.answer.4", "vem pratar du med",
            "say.answer.5", "de hörde dig",
            "say.answer.6", "igen",
            "say.answer.7", "ingen kommer",
            "say.call.0", "här borta",
            "say.call.1", "kom hit",
            "say.call.2", "hjälp",
            "say.call.3", "hjälp mig",
            "say.call.4", "hallå",
            "say.call.5", "här",
            "say.call.6", "vänta på mig",
            "say.call.7", "jag hittade något",
            "say.name_here", "{0}, här borta"
        );
    }
}
