/*
 * Stand-in for the text renderer: a font asset that knows which characters it can draw (and its
 * fallback fonts), and the text component with the properties the mod sets. Nothing is laid out or
 * drawn; the properties simply hold what was set.
 */
using System.Collections.Generic;

namespace TMPro
{
    [System.Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }
    public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight, Justified }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }

    public class TMP_FontAsset : UnityEngine.Object
    {
        private readonly HashSet<char> characters = new HashSet<char>();
        /// <summary>Fonts searched, in order, for characters this one lacks.</summary>
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();

        public TMP_FontAsset(string name, string characters) { this.name = name; AddCharacters(characters); }

        /// <summary>Host side: adds glyphs for these characters.</summary>
        public void AddCharacters(string chars) { if (chars != null) characters.UnionWith(chars); }

        /// <summary>Whether this font (or, when asked, one of its fallbacks) draws c. Glyphs cannot be added here,
        /// since there is no source font file, so tryAddCharacter changes nothing.</summary>
        public bool HasCharacter(char c, bool searchFallbacks = false, bool tryAddCharacter = false) =>
            Has(c, searchFallbacks, new HashSet<TMP_FontAsset>());

        private bool Has(char c, bool searchFallbacks, HashSet<TMP_FontAsset> seen)
        {
            if (characters.Contains(c)) return true;
            if (!searchFallbacks || !seen.Add(this)) return false;
            foreach (TMP_FontAsset f in fallbackFontAssetTable)
                if (f != null && f.Has(c, true, seen)) return true;
            return false;
        }
    }

    public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public string text { get; set; } = "";
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public float characterSpacing { get; set; }
        public FontStyles fontStyle { get; set; } = FontStyles.Normal;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public TextOverflowModes overflowMode { get; set; } = TextOverflowModes.Overflow;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
