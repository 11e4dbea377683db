/*
 * Chooses the interface and voice languages for the mod's text. It tries the game's live
 * LocalizationManager first, then the locale files the game saved, and finally English. Each code
 * goes through Strings.Match, so only languages with bundled strings are used. Refresh runs at
 * most once per real-time second from the property getters, and Ui and Say read these cached
 * results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace NoiteProfunda;

// El idioma del mod.
//
// La regla de oro: solo se escribe en un idioma si el mod trae esas palabras. Si no, el texto
// queda en inglés y seguimos derecho.
//
// Qué idioma usa el juego, en este orden:
//   1. El API del juego:
//        SemiFunc.LocaleGetCode()                        -> interfaz.
//        LocalizationManager.instance.TTSLocaleGetCode() -> voz.
//   2. Si no está listo, lo que el juego guardó en Application.persistentDataPath:
//      CurrentLocale.es3 y CurrentTTSLocale.es3.
//   3. Si tampoco hay nada, inglés para la interfaz; la voz sigue a la interfaz.
//
// Nunca se usa el idioma del sistema operativo.
internal static class Loc
{
	// Se refresca a lo sumo cada segundo.
	static string ui = "en", voice = "en", voiceCode = "en-US";
	/// <summary>
	/// Starting below any realtimeSinceStartup value makes the first read refresh immediately.
	/// </summary>
	static float next = -1f;

	/// <summary>
	/// Stores null results too, so each file is read at most once per process. Nothing here ever
	/// clears it.
	/// </summary>
	static readonly Dictionary<string, string> saved = new Dictionary<string, string>();
	/// <summary>
	/// Captures the quoted text that follows "value":.
	/// </summary>
	static readonly Regex savedValue = new Regex("\"value\"\\s*:\\s*\"([^\"]+)\"");

	// Idioma de la interfaz - lo que el jugador lee en pantalla.
	internal static string UiLang { get { Refresh(); return ui; } }
	// Idioma de la voz - lo que oye el jugador.
	internal static string VoiceLang { get { Refresh(); return voice; } }
	internal static string VoiceCode { get { Refresh(); return voiceCode; } }

	// Texto de interfaz - siempre del idioma de la interfaz.
	internal static string Ui(string key, TMP_FontAsset font = null)
	{
		string lang = UiLang;
		// Right-to-left languages always get English interface text.
		if (Strings.RightToLeft(lang)) lang = "en";

		if (font == null) font = Txt.RefFont;

		// Si la fuente no puede dibujar el idioma, se usa el texto en inglés.
		switch (Txt.Support(lang, font))
		{
			case Txt.Draw.AsIs: return Strings.Get(lang, key);
			case Txt.Draw.Plain: return Txt.PlainCached(Strings.Get(lang, key));
			default: return Strings.Get("en", key);
		}
	}

	// Voz y subtítulos - el idioma del narrador.
	internal static string Say(string key) => Strings.Get(VoiceLang, key);
	/// <summary>
	/// The upper bound of the int Range is exclusive, so every key can be picked. An empty array
	/// throws.
	/// </summary>
	internal static string SayAny(string[] keys) => Say(keys[UnityEngine.Random.Range(0, keys.Length)]);

	static void Refresh()
	{
		float now = Time.realtimeSinceStartup;
		if (now < next) return;
		// Rescheduled before the work, so a failure retries after a second. The empty catch keeps
		// the previous values.
		next = now + 1f;

		try
		{
			// Interfaz y voz pueden estar en idiomas distintos. Si no tenemos palabras para la
			// voz, queda en inglés.
			string uiCode = GameUiCode();
			ui = Strings.Match(uiCode) ?? "en";

			string vc = GameVoiceCode(uiCode);
			string m = Strings.Match(vc);
			// voice and voiceCode are set together. An unmatched code gives en with en-US.
			if (m != null) { voice = m; voiceCode = vc; }
			else { voice = "en"; voiceCode = "en-US"; }
		}
		catch { }
	}

	// El idioma de la interfaz: primero el LocalizationManager, que es el vivo; si no, el
	// archivo guardado.
	static string GameUiCode()
	{
		try
		{
			if (LocalizationManager.instance != null)
			{
				string c = SemiFunc.LocaleGetCode();
				if (!string.IsNullOrEmpty(c)) return c;
			}
		}
		catch { }

		return Saved("CurrentLocale.es3") ?? "en-US";
	}

	static string GameVoiceCode(string uiCode)
	{
		try
		{
			LocalizationManager lm = LocalizationManager.instance;
			if (lm != null)
			{
				string c = lm.TTSLocaleGetCode();
				if (!string.IsNullOrEmpty(c)) return c;
			}
		}
		catch { }

		// Falls back to the saved voice file, then to the interface code.
		return Saved("CurrentTTSLocale.es3") ?? uiCode;
	}

	// Lee el "value" que el juego guarda en un archivo ES3; el resultado queda en caché.
	static string Saved(string file)
	{
		if (saved.TryGetValue(file, out string cached)) return cached;

		string result = null;
		try
		{
			string path = Path.Combine(Application.persistentDataPath, file);
			if (File.Exists(path))
			{
				Match m = savedValue.Match(File.ReadAllText(path));
				if (m.Success) result = m.Groups[1].Value;
			}
		}
		catch { }

		saved[file] = result;
		return result;
	}
}
