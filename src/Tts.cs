/*
 * Prepares a text for speech with TTSFormatting, then runs the letter translation of the TTSVoice
 * prefab. Each step keeps the previous text if it fails or returns nothing. Units estimates a
 * text's length by weighting characters.
 */
namespace NoiteProfunda
{
    // Antes de falar um trecho, passa pelo mesmo preparo que o TTS nativo usa, e
    // depois pela troca das letras especiais da voz. Assim as duas rotas caem no
    // mesmo ponto e quem le em silencio ve o texto original.
    internal static class Tts
    {
        private static TTSVoice voice;
        private static bool looked;

        internal static string Spoken(string text, string code)
        {
            string s = text;
            try
            {
                string r = TTSFormatting.GetSpeechText(text, code,
                    TTSFormatting.Reading.Default);
                if (!string.IsNullOrWhiteSpace(r)) s = r;
            }
            catch { }
            try
            {
                TTSVoice v = Voice();
                if (v != null)
                {
                    string t = v.TranslateSpecialLetters(s);
                    if (!string.IsNullOrEmpty(t)) s = t;
                }
            }
            catch { }
            return s;
        }

        private static TTSVoice Voice()
        {
            // The looked flag makes the Resources lookup happen only once, even when no prefab or
            // component is found.
            if (voice != null || looked) return voice;
            looked = true;
            try
            {
                UnityEngine.GameObject g = UnityEngine.Resources.Load<UnityEngine.GameObject>("TTS");
                if (g != null) voice = g.GetComponent<TTSVoice>();
            }
            catch { }
            return voice;
        }

        internal static float Units(string text)
        {
            if (string.IsNullOrEmpty(text)) return 0f;
            float u = 0f;
            // Kana, CJK and Hangul characters weigh 2.2 and all others 1, so "ab" gives 2 and "あい"
            // gives 4.4.
            foreach (char c in text) u += Dense(c) ? 2.2f : 1f;
            return u;
        }

        private static bool Dense(char c)
        {
            return (c >= '\u3040' && c <= '\u30ff') || (c >= '\u3400' && c <= '\u9fff') || (c >= '\uac00' && c <= '\ud7af');
        }
    }
}
