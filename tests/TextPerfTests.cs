/*
 * Jobs 17 and 18: the mod's language (from the game, else its saved locale files, else English, and
 * plain letters or English for a font that can't draw it) and the game's physics methods rewritten
 * to the pooled queries, compared with their original bodies (Harmony reverse patches) that call
 * the allocating queries.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using HarmonyLib;
using NoiteProfunda.Example;
using TMPro;
using UnityEngine;
using Xunit;

namespace NoiteProfunda.Tests
{
    /// <summary>
    /// Both language tests set en-US again in their finally blocks, so later tests start from
    /// English. The physics test compares each rewritten method with its original on one shared
    /// scene.
    /// </summary>
    public class TextPerfTests
    {
        /// <summary>
        /// Sets the game's interface and voice locale codes, then runs the scene for 1.05 seconds.
        /// That is just past the one-second interval at which Loc reads them again, so the new
        /// codes are in effect when the caller asserts.
        /// </summary>
        static LocalizationManager Language(string ui, string voice)
        {
            LocalizationManager lm = LocalizationManager.instance;
            lm.localeCode = ui;
            lm.ttsLocaleCode = voice;
            Scene.Run(1.05f);
            return lm;
        }

        [Fact]
        public void LanguageFromTheGameElseItsSavedFilesElseEnglish()
        {
            Host.Load();
            Scene.BuildMenu();
            // Written before anything asks: Loc reads each saved file once per process.
            Directory.CreateDirectory(Application.persistentDataPath);
            // The interface file is written indented and the voice file on one line, so both
            // layouts must be read. They only matter once the game's own codes give nothing, as in
            // the empty-and-null case below.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "CurrentLocale.es3"), "{\n\t\"value\" : \"fr-FR\"\n}");
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "CurrentTTSLocale.es3"), "{\"value\":\"de_DE\"}");
            try
            {
                LocalizationManager lm = Language("es-MX", "pt-BR");
                // The game's es-MX maps to the interface language es-419, while pt-BR is kept as
                // is for both the voice language and the voice code.
                Assert.Equal(("es-419", "pt-BR", "pt-BR"), (Loc.UiLang, Loc.VoiceLang, Loc.VoiceCode));
                // Read again at most once a second.
                lm.localeCode = "it";
                // Within the same second the new code is not seen yet; after another 1.05 seconds
                // it is.
                Assert.Equal("es-419", Loc.UiLang);
                Scene.Run(1.05f);
                Assert.Equal("it", Loc.UiLang);

                // An empty interface code and no voice code fall back to the saved files. fr-FR
                // gives fr, and de_DE gives the voice language de while its voice code stays
                // de_DE.
                Language("", null);
                Assert.Equal(("fr", "de", "de_DE"), (Loc.UiLang, Loc.VoiceLang, Loc.VoiceCode));
                // Here both codes end in English: en for interface and voice, and en-US as the
                // voice code.
                Language("nl-NL", "hi-IN");
                Assert.Equal(("en", "en", "en-US"), (Loc.UiLang, Loc.VoiceLang, Loc.VoiceCode));
                // Right to left: the voice speaks it, the interface stays English.
                Language("ar", null);
                Assert.Equal(("ar", "ar"), (Loc.UiLang, Loc.VoiceLang));
                // UiLang is ar, yet interface texts come out in English. Say still answers the
                // Arabic string, which differs from the English one.
                Assert.Equal("BLACKOUT", Loc.Ui("mod.blackout"));
                Assert.Equal(Strings.Get("ar", "say.welcome"), Loc.Say("say.welcome"));
                Assert.NotEqual(Strings.Get("en", "say.welcome"), Loc.Say("say.welcome"));
            }
            finally { Language("en-US", null); }
        }

        [Fact]
        public void AFontThatCannotDrawTheLanguageGetsPlainLettersOrEnglish()
        {
            Host.Load();
            Scene.BuildMenu();
            try
            {
                Language("pt-BR", null);
                // The fonts are built from the characters pt-BR texts need: all of them, the same
                // without accents, or digits only. backed has only digits itself but reaches the
                // full set through its fallback table.
                string chars = Strings.UiChars("pt-BR");
                var all = new TMP_FontAsset("Completa", chars);
                var plain = new TMP_FontAsset("Sem acentos", Txt.Plain(chars));
                var digits = new TMP_FontAsset("Digitos", "0123456789");
                var backed = new TMP_FontAsset("Com reserva", "0123456789");
                backed.fallbackFontAssetTable.Add(all);
                // Support answers AsIs when the font or one of its fallbacks covers the language,
                // Plain when only the accent-free letters are there, and English otherwise.
                Assert.Equal(Txt.Draw.AsIs, Txt.Support("pt-BR", all));
                Assert.Equal(Txt.Draw.AsIs, Txt.Support("pt-BR", backed));
                Assert.Equal(Txt.Draw.Plain, Txt.Support("pt-BR", plain));
                Assert.Equal(Txt.Draw.English, Txt.Support("pt-BR", digits));
                // Worked case: APAGÃO is kept with the full font, loses its tilde to APAGAO with
                // the plain one, and becomes BLACKOUT with digits only.
                Assert.Equal("APAGÃO", Loc.Ui("mod.blackout", all));
                Assert.Equal("APAGAO", Loc.Ui("mod.blackout", plain));
                Assert.Equal("BLACKOUT", Loc.Ui("mod.blackout", digits));
                // Choosing Plain also writes a line to the host log naming the font and the
                // language.
                Assert.Contains(Host.Log, l => l.Contains("A fonte Sem acentos nao desenha pt-BR: textos sem acento."));

                // Not Latin: never stripped, English instead.
                Language("ru", null);
                // The same accent-free font that gave Plain for pt-BR gives English for ru.
                Assert.Equal(Txt.Draw.English, Txt.Support("ru", plain));
                Assert.Equal("BLACKOUT", Loc.Ui("mod.blackout", plain));
            }
            finally { Language("en-US", null); }
        }

        // The original bodies of some rewritten methods, as the game wrote them.
        [MethodImpl(MethodImplOptions.NoInlining)] static void Stander(PlayerPhysObjectStander s) => throw new NotImplementedException();
        /// <summary>
        /// Harmony.ReversePatch swaps each stub's body for the game method's unpatched body, with
        /// the instance coming in as the first parameter. NoInlining keeps callers from inlining
        /// the throwing stub, so calls reach the swapped body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] static void Cart(PhysGrabCart s) => throw new NotImplementedException();
        [MethodImpl(MethodImplOptions.NoInlining)] static void Tool(ToolBackAway s) => throw new NotImplementedException();
        [MethodImpl(MethodImplOptions.NoInlining)] static void Finder(PlayerPhysObjectFinder s) => throw new NotImplementedException();
        [MethodImpl(MethodImplOptions.NoInlining)] static void Rooms(RoomVolumeCheck s) => throw new NotImplementedException();
        [MethodImpl(MethodImplOptions.NoInlining)] static void Grounded(EnemyGrounded s) => throw new NotImplementedException();
        [MethodImpl(MethodImplOptions.NoInlining)] static PhysGrabObject Stuck(EnemyAttackStuckPhysObject s) => throw new NotImplementedException();
        [MethodImpl(MethodImplOptions.NoInlining)] static void Muffle(AudioLowPassLogic s) => throw new NotImplementedException();
        [MethodImpl(MethodImplOptions.NoInlining)] static void Impact(PhysGrabObjectImpactDetector s, Collision c) => throw new NotImplementedException();
        /// <summary>
        /// Set once the reverse patches exist, so a second run of the physics test in the same
        /// process does not patch the stubs again.
        /// </summary>
        static bool reversed;

        /// <summary>
        /// Fails unless Perf put a transpiler on the method. It then copies the method's original
        /// body, without that transpiler, into the stub named by stub.
        /// </summary>
        static void Reverse(Type t, string method, string stub)
        {
            var m = AccessTools.Method(t, method);
            Assert.NotEmpty(Harmony.GetPatchInfo(m).Transpilers);
            Harmony.ReversePatch(m, new HarmonyMethod(typeof(TextPerfTests), stub));
        }

        /// <summary>Runs the original body, then the rewritten one, on the same object; answers the result when both agree.</summary>
        static string Same<T>(T o, Action<T> original, Action<T> rewritten, Func<T, string> result)
        {
            // The original runs first and its result is read before the rewritten body runs on the
            // same object, so both are compared on the same scene. The agreed value is returned
            // for the caller's own expectation.
            original(o);
            string was = result(o);
            rewritten(o);
            Assert.Equal(was, result(o));
            return was;
        }

        /// <summary>
        /// Makes an object with a box collider. When T is BoxCollider that collider is returned;
        /// otherwise T is added beside it, so a RoomVolume or PhysGrabObject has the box as its
        /// collider.
        /// </summary>
        static T Box<T>(string name, Vector3 at, Vector3 size, int layer = 0, bool trigger = false) where T : Component
        {
            var g = new GameObject(name) { layer = layer };
            g.transform.position = at;
            var b = g.AddComponent<BoxCollider>();
            b.size = size;
            b.isTrigger = trigger;
            return typeof(T) == typeof(BoxCollider) ? b as T : g.AddComponent<T>();
        }

        static T User<T>(Vector3 at, Vector3 forward = default) where T : Component
        {
            var g = new GameObject(typeof(T).Name);
            g.transform.position = at;
            // A default forward leaves the identity rotation, which faces +z; when one is given,
            // the object looks along it.
            if (forward != default) g.transform.rotation = Quaternion.LookRotation(forward);
            return g.AddComponent<T>();
        }

        /// <summary>
        /// Joins names in the collection's order, so the expected strings also fix the order in
        /// which the methods fill their lists.
        /// </summary>
        static string Names<T>(System.Collections.Generic.IEnumerable<T> l) where T : Component => string.Join(",", l.Select(c => c.name));

        [Fact]
        public void RewrittenPhysicsMethodsAnswerWhatTheOriginalsAnswer()
        {
            Host.Load();
            Scene.BuildMenu(); // its camera's listener, at (0, 1.6, -5), is the only one
            // With nothing replaced there would be no transpilers, and the check in Reverse would
            // fail.
            Assert.True(Perf.Replaced > 0);
            if (!reversed)
            {
                reversed = true;
                Reverse(typeof(PlayerPhysObjectStander), "Update", nameof(Stander));
                Reverse(typeof(PhysGrabCart), "ObjectsInCart", nameof(Cart));
                Reverse(typeof(ToolBackAway), "FixedUpdate", nameof(Tool));
                Reverse(typeof(PlayerPhysObjectFinder), "Logic", nameof(Finder));
                Reverse(typeof(RoomVolumeCheck), "CheckSet", nameof(Rooms));
                Reverse(typeof(EnemyGrounded), "ColliderCheck", nameof(Grounded));
                Reverse(typeof(EnemyAttackStuckPhysObject), "Get", nameof(Stuck));
                Reverse(typeof(AudioLowPassLogic), "CheckLogic", nameof(Muffle));
                Reverse(typeof(PhysGrabObjectImpactDetector), "OnCollisionStay", nameof(Impact));
            }

            // A floor in a room, two crates, a wall and, before it, a pane that rays ignore (layer 2).
            Vector3 o = new Vector3(0f, 0f, 20f), fwd = Vector3.forward;
            // The floor top is at y 0. The crates are 0.5 cubes resting on it at z 20.75 to 21.25
            // and 21.45 to 21.95, the pane is at z 23, and the wall's near face is at z 23.9.
            Box<BoxCollider>("Chao", o + new Vector3(0f, -0.5f, 0f), new Vector3(10f, 1f, 10f));
            Box<RoomVolume>("Sala", o + new Vector3(0f, 1.5f, 0f), new Vector3(10f, 3f, 10f), trigger: true);
            var crate1 = Box<PhysGrabObject>("Caixa 1", o + new Vector3(0f, 0.25f, 1f), Vector3.one * 0.5f);
            crate1.gameObject.AddComponent<ValuableObject>().dollarValueCurrent = 700f;
            var crate2 = Box<PhysGrabObject>("Caixa 2", o + new Vector3(0f, 0.25f, 1.7f), Vector3.one * 0.5f);
            Box<BoxCollider>("Vidro", o + new Vector3(0f, 1f, 3f), new Vector3(1f, 2f, 0.2f), 2);
            Box<BoxCollider>("Parede", o + new Vector3(0f, 1f, 4f), new Vector3(4f, 2f, 0.2f));
            // Between the muffled source at z -15 and the camera's listener at z -5 lie this pane,
            // which rays ignore, and the wall at -10: one obstruction.
            Box<BoxCollider>("Vidro 2", new Vector3(0f, 1.6f, -12f), new Vector3(1f, 1f, 0.2f), 2);
            Box<BoxCollider>("Parede 2", new Vector3(0f, 1.6f, -10f), new Vector3(2f, 2f, 0.2f));

            var stander = User<PlayerPhysObjectStander>(o + new Vector3(0f, 0.55f, 1f));
            var cart = User<PhysGrabCart>(o + new Vector3(0f, 0f, 1.3f), fwd);
            var tool = User<ToolBackAway>(o + new Vector3(0f, 1f, 2f), fwd);
            var finder = User<PlayerPhysObjectFinder>(o + new Vector3(0f, 0.25f, 0f), fwd);
            var rooms = User<RoomVolumeCheck>(o);
            var grounded = User<EnemyGrounded>(o + new Vector3(0f, 0.05f, -2f));
            var stuck = User<EnemyAttackStuckPhysObject>(o + new Vector3(0f, 0f, 0.25f), fwd);
            var muffle = User<AudioLowPassLogic>(new Vector3(0f, 1.6f, -15f));
            var impact = User<PhysGrabObjectImpactDetector>(o);
            ContactPoint Contact(float x) => new ContactPoint(o + new Vector3(x, 0f, 0f), Vector3.up, crate1.GetComponent<Collider>(), null);

            // Twice: the second time with other counts at the same call sites.
            for (int round = 0; round < 2; round++)
            {
                bool first = round == 0;
                Assert.Equal(first ? "Caixa 1" : "Caixa 2", Same(stander, Stander, s => s.Update(), s => Names(s.physGrabObjects)));
                // Caixa 1 carries a value of 700 and Caixa 2 none, so the haul is 700 while both
                // sit in the cart and 0 once only Caixa 2 is left.
                Assert.Equal(first ? "Caixa 1,Caixa 2 700" : "Caixa 2 0", Same(cart, Cart, s => s.ObjectsInCart(), s => Names(s.itemsInCart) + " " + s.haulCurrent));
                // The tool at z 22 looks through the ignored pane at the wall face at 23.9, giving
                // 1.9. Moved to 23.5, it is 0.4 away and backs away.
                Assert.Equal(first ? "1.9 False False" : "0.4 False True", Same(tool, Tool, s => s.FixedUpdate(), s => $"{s.hitDistance:0.##} {s.touching} {s.backingAway}"));
                // The finder at z 20 sees the crate face at 20.75, 0.75 away; in round two Caixa 2
                // stands there instead, at the same distance.
                Assert.Equal((first ? "Caixa 1" : "Caixa 2") + " 0.75", Same(finder, Finder, s => s.Logic(), s => s.found?.name + " " + s.foundDistance.ToString("0.##")));
                Assert.Equal("Sala", Same(rooms, Rooms, s => s.CheckSet(), s => Names(s.CurrentRooms)));
                // The enemy at y 0.05 is just over the floor top at 0; lifted to 0.5, it is no
                // longer grounded.
                Assert.Equal(first ? "True" : "False", Same(grounded, Grounded, s => s.ColliderCheck(), s => s.grounded.ToString()));
                Assert.Equal(first ? "Caixa 1" : "Caixa 2", Same(stuck, s => Stuck(s), s => s.Get(), s => s.target?.name));
                // Parede 3 at z -8 adds a second wall between the source and the listener, so the
                // count goes from 1 to 2.
                Assert.Equal(first ? "1" : "2", Same(muffle, Muffle, s => s.CheckLogic(), s => s.obstructions.ToString()));

                var hit = new Collision(crate1.GetComponent<Collider>(), Enumerable.Range(0, first ? 3 : 5).Select(i => Contact(i)), Vector3.up);
                // The expected impact point's x is 1 for contacts at x 0, 1, 2 and 2 for contacts
                // at x 0 to 4, the centre of each row.
                Assert.Equal(first ? "3 (1.00, 0.00, 20.00)" : "5 (2.00, 0.00, 20.00)",
                    Same(impact, s => Impact(s, hit), s => s.OnCollisionStay(hit), s => s.contactCount + " " + s.impactPoint));
                // PhysPool.Contacts from index 0 must give the same points, in the same order, as
                // the allocating Collision.contacts.
                Assert.Equal(hit.contacts.Select(c => c.point), PhysPool.Contacts(hit, 0).Select(c => c.point));

                // Then: the first crate leaves, the second takes its place, the tool nears the
                // wall, the enemy is lifted, another wall muffles the sound.
                crate1.transform.position = o + new Vector3(3f, 0.25f, 1f);
                crate2.transform.position = o + new Vector3(0f, 0.25f, 1f);
                tool.transform.position = o + new Vector3(0f, 1f, 3.5f);
                grounded.transform.position = o + new Vector3(0f, 0.5f, -2f);
                Box<BoxCollider>("Parede 3", new Vector3(0f, 1.6f, -8f), new Vector3(2f, 2f, 0.2f));
            }
        }
    }
}
