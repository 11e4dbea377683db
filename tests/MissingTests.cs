/*
 * Jobs 19-23, the classes added for issues 4-8: Sfx's made and borrowed sounds, the whisper behind
 * the player, the recorded voices replayed by calls, the phantom figure and Greed nights' values,
 * each driven through the loaded plugin, its Runner, Night's reset and its Harmony patch.
 */
using System.Collections.Generic;
using System.Linq;
using NoiteProfunda.Example;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

namespace NoiteProfunda.Tests
{
    /// <summary>
    /// The plugin's sound, whisper, voice, phantom and Greed classes, each checked through levels
    /// built for rooms whose second night has a known mod.
    /// </summary>
    public class MissingTests
    {
        // Rooms whose second night (levelsCompleted 1) draws Greed and Fog.
        const string GreedRoom = "sala-6", FogRoom = "sala-7";

        /// <summary>
        /// Root mean square over every sample of every channel. Max(1, …) keeps an empty clip at 0
        /// instead of dividing by zero. For example, samples of ±0.5 give 0.5.
        /// </summary>
        static float Rms(AudioClip c)
        {
            var d = new float[c.samples * c.channels];
            c.GetData(d, 0);
            return Mathf.Sqrt(d.Sum(x => x * x) / Mathf.Max(1, d.Length));
        }

        [Fact]
        public void SfxMadeSoundsAreHeardAndHaveTheirLengths()
        {
            Host.Load();
            AudioClip[] made = { Sfx.Boom, Sfx.Knock, Sfx.Breath, Sfx.Static, Sfx.Scrape, Sfx.Heartbeat, Sfx.Drone, Sfx.MenuPulse };
            // Lengths in seconds, paired by index with the clips above. For example, Knock is 0.35
            // s and Drone is 4 s.
            float[] lengths = { 2.6f, 0.35f, 1.8f, 1.2f, 1.6f, 1f, 4f, 1.4f };
            for (int i = 0; i < made.Length; i++)
            {
                Assert.Equal(1, made[i].channels);
                Assert.Equal(lengths[i], made[i].length, 2);
                // A mono clip with an RMS above 0.02 is not near silence. The clip's name is the
                // failure message.
                Assert.True(Rms(made[i]) > 0.02f, made[i].name);
            }
        }

        [Fact]
        public void SfxPlay3DLeavesARoutedSourceAtThePointUntilItsEnd()
        {
            Host.Load();
            Scene.BuildLevel(1, true, FogRoom);
            Scene.Run(0.5f);
            Assert.NotNull(Sfx.SfxGroup);
            int n = AudioSource.Played.Count;
            // A null clip plays nothing, and the played count stays the same.
            Sfx.Play3D(null, Vector3.zero, 1f, 1f);
            Assert.Equal(n, AudioSource.Played.Count);

            Vector3 at = new Vector3(5f, 1f, 5f), far = new Vector3(-5f, 1f, 5f);
            Sfx.Play3D(Sfx.Knock, at, 0.8f, 1f);
            // The fifth argument scales the source's max distance: 1.5 gives one and a half times
            // the default range.
            Sfx.Play3D(Sfx.Knock, far, 0.8f, 1f, 1.5f);
            AudioSource src = Engine.Objects<AudioSource>().Single(s => s.clip == Sfx.Knock && s.transform.position == at);
            AudioSource wide = Engine.Objects<AudioSource>().Single(s => s.clip == Sfx.Knock && s.transform.position == far);
            Assert.True(src.isPlaying);
            Assert.Equal(1f, src.spatialBlend);
            Assert.Same(Sfx.SfxGroup, src.outputAudioMixerGroup);
            Assert.Equal(1.5f * src.maxDistance, wide.maxDistance, 3);
            var played = AudioSource.Played[n];
            Assert.True(played.clip == Sfx.Knock && played.position == at && played.group == Sfx.SfxGroup);
            // The 0.35 s knock's source still exists at 0.2 s and is destroyed by 0.6 s. The null
            // checks rely on Unity's equality for destroyed objects.
            Scene.Run(0.2f);
            Assert.True(src != null);
            Scene.Run(0.4f);
            Assert.True(src == null);
        }

        [Fact]
        public void SfxCreatureSoundsComeFromTheLevelsEnemiesAndAreForgotten()
        {
            Host.Load();
            var L = Scene.BuildLevel(1, true, FogRoom);
            Scene.Run(2.5f);
            // Each enemy carries exactly one source, including inactive ones. Its clip is what the
            // random pick must come from.
            var cries = L.Enemies.Select(e => e.GetComponentsInChildren<AudioSource>(true).Single().clip).ToList();
            Assert.Equal(2, Sfx.CreatureCount);
            for (int i = 0; i < 10; i++) Assert.Contains(Sfx.RandomCreature(), cries);
            // Building the next level forgets the creature sounds, so nothing is picked until new
            // enemies are found.
            Scene.BuildLevel(2, true, FogRoom);
            Assert.Equal(0, Sfx.CreatureCount);
            Assert.Null(Sfx.RandomCreature());
        }

        [Fact]
        public void WhisperIsBehindThePlayerCaptionedWhileItLastsThenClears()
        {
            Host.Load();
            var L = Scene.BuildLevel(1, true, FogRoom);
            // Horror's sequences of earlier levels outlive them on the Runner (reported); stopped
            // here so none whispers into this level.
            Runner.I.StopAllCoroutines();
            // The camera looks 40° down along +x, which fixes where "behind" is for the check
            // below.
            L.Camera.transform.rotation = Quaternion.Euler(40f, 90f, 0f);
            Scene.Run(0.2f);
            int n = AudioSource.Played.Count;
            PlayerAvatar me = PlayerAvatar.instance;
            // With no local player, or with empty text, the whisper is refused and no sound is
            // played.
            PlayerAvatar.instance = null;
            Assert.False(Whisper.SayBehind("atras de voce", 1f));
            PlayerAvatar.instance = me;
            Assert.False(Whisper.SayBehind("", 1f));
            Assert.Equal(n, AudioSource.Played.Count);

            Assert.True(Whisper.SayBehind("atras de voce", 1f));
            Assert.True(Whisper.Busy);
            // A second whisper is refused while the first is still busy.
            Assert.False(Whisper.SayBehind("outra", 1f));
            var p = AudioSource.Played.Last();
            // Looking down and along +x: a metre behind the eye, level with it.
            Assert.True(Vector3.Distance(p.position, U.Eye(me) + Vector3.left) < 0.05f);
            Assert.Same(Scene.Voice, p.group);

            // After 1 s the caption shows the whispered text. By 7 s the whisper is over and the
            // caption is hidden.
            Scene.Run(1f);
            TextMeshProUGUI cap = Engine.Objects<TextMeshProUGUI>(true).Single(t => t.name == "caption");
            Assert.True(cap.enabled && cap.color.a > 0.5f);
            Assert.Equal("atras de voce", cap.text);
            Scene.Run(6f);
            Assert.False(Whisper.Busy);
            Assert.False(cap.enabled);
        }

        [Fact]
        public void VoicesRecordATeammatesSpeechThatACallReplays()
        {
            Host.Load();
            var L = Scene.BuildLevel(1, false);
            // Earlier recordings of the teammate are held busy, so only this test's can be taken.
            var old = new List<Voices.Clip>();
            // Takes every earlier recording of player 2 and marks it busy until float.MaxValue.
            // The finally block sets them free again for later tests.
            for (Voices.Clip c; (c = Voices.Take(2)) != null;) { c.BusyUntil = float.MaxValue; old.Add(c); }
            try
            {
                Scene.Run(0.2f);
                // A 0.3 s utterance is too short to be kept as a recording.
                Scene.Speak(L.Mate, 0.3f);
                Scene.Run(1.5f);
                Assert.Null(Voices.Take(2));

                // A 2 s utterance is kept as a clip of 1.9 to 2.5 s, with a clear signal (RMS
                // above 0.1).
                Scene.Speak(L.Mate, 2f);
                Scene.Run(3f);
                Voices.Clip clip = Voices.Take(2);
                Assert.NotNull(clip);
                Assert.InRange(clip.Audio.length, 1.9f, 2.5f);
                Assert.True(Rms(clip.Audio) > 0.1f);

                // While the replay plays, the clip is busy and Take gives null. One second after
                // its end, the same clip can be taken again.
                Assert.True(Calls.PlayClip(clip, new Vector3(0f, 1.3f, 0f), null, 1f, 1f, Voices.GroupOf(2)));
                var p = AudioSource.Played.Last();
                Assert.True(p.clip == clip.Audio && p.group == Scene.Voice);
                Assert.Null(Voices.Take(2));
                Scene.Run(clip.Audio.length + 1f);
                Assert.Same(clip, Voices.Take(2));
            }
            finally { foreach (Voices.Clip c in old) c.BusyUntil = 0f; }
        }

        [Fact]
        public void VoicesMineIgnoresClipsOlderThanMaxAge()
        {
            Host.Load();
            var L = Scene.BuildLevel(1, false);
            Scene.Run(0.2f);
            // Records the local player. Mine(1f) finds it only while it is at most one second old.
            Scene.Speak(L.Local, 1.5f);
            Scene.Run(2.2f);
            Voices.Clip mine = Voices.Mine(1f);
            Assert.NotNull(mine);
            // 1.5 s later it is too old for a limit of 1 s, but not for one of 10 s.
            Scene.Run(1.5f);
            Assert.Null(Voices.Mine(1f));
            Assert.Same(mine, Voices.Mine(10f));
        }

        [Fact]
        public void PhantomStandsInViewAndGoesOnApproachWithABlink()
        {
            Host.Load();
            var L = Scene.BuildLevel(1, true, FogRoom);
            // Photosensitivity is off, the setting under which the blink is checked below.
            SemiFunc.photosensitivity = false;
            // An open room ahead: walls at x = 10 and z = 10, the player facing +z.
            Scene.Move(L.Local, new Vector3(20f, 0f, -28f));
            Scene.Run(0.2f);
            // A fixed seed makes the spawn spot the same on every run.
            UnityEngine.Random.InitState(19);
            // With no walkable area there is nowhere to stand the figure, so it does not spawn.
            NavMesh.ClearWalkable();
            Assert.False(Phantom.TrySpawn());
            NavMesh.AddWalkable(new Bounds(Vector3.zero, new Vector3(60f, 0f, 60f)));
            Assert.True(Phantom.TrySpawn());
            // A second spawn is refused while the first figure stands.
            Assert.False(Phantom.TrySpawn());

            GameObject fig = Engine.Objects<GameObject>().Single(g => g.name == "NoiteProfunda.Phantom");
            // The feet are 0.95 m below the figure's pivot. They must be 9 to 16 m away, ahead
            // along +z, with a clear line from the eye.
            Vector3 me = L.Local.transform.position, feet = fig.transform.position - Vector3.up * 0.95f;
            Assert.InRange(Vector3.Distance(feet, me), 9f, 16f);
            Assert.True(feet.z > me.z);
            Assert.True(U.Clear(U.Eye(L.Local), fig.transform.position));
            Assert.Null(fig.GetComponent<Collider>());
            Scene.Run(0.2f);
            Assert.True(fig != null);

            int n = AudioSource.Played.Count;
            // Moves the player to 4 m from the figure's feet, along the line between them. Within
            // 0.3 s this removes the figure with a blink and static.
            Scene.Move(L.Local, feet + (me - feet).normalized * 4f);
            RawImage blink = Engine.Objects<RawImage>(true).Single(r => r.name == "blink");
            float peak = 0f;
            // Tracks the blink image's highest alpha while it is shown.
            Scene.Run(0.3f, each: _ => { if (blink.enabled) peak = Mathf.Max(peak, blink.color.a); });
            Assert.True(fig == null);
            Assert.True(peak > 0.3f);
            Assert.Contains(AudioSource.Played.Skip(n), s => s.clip == Sfx.Static);
        }

        [Fact]
        public void GreedNightRaisesTheHostsValuablesOnceAndTellsTheOthers()
        {
            Host.Load();
            var L = Scene.BuildLevel(1, true, GreedRoom);
            Assert.Equal(NightMod.Greed, Night.Mod);
            for (int i = 0; i < L.Valuables.Count; i++)
            {
                ValuableObject v = L.Valuables[i];
                // Expected worth after the Greed rise: 1500, 3000, 4500 … for the first, second
                // and third valuable.
                float worth = 1500f * (i + 1);
                v.DollarValueSetLogic();
                Assert.Equal(worth, v.dollarValueCurrent);
                Assert.Equal(worth, v.dollarValueOriginal);
                var rpcs = v.photonView.SentRpcs.Where(r => r.Method == "DollarValueSetRPC" && r.Target == RpcTarget.Others).ToList();
                Assert.Equal(worth, (float)rpcs.Last().Parameters[0]);
                // Exactly one RPC to the others carries that worth, and it is the last one sent,
                // so the rise is applied and told once.
                Assert.Single(rpcs, r => (float)r.Parameters[0] == worth);
            }
        }

        [Theory]
        [InlineData(FogRoom, true)]
        [InlineData(GreedRoom, false)]
        public void OtherNightsAndClientsKeepTheGamesValues(string room, bool host)
        {
            Host.Load();
            var L = Scene.BuildLevel(1, true, room);
            // In the Greed case, the teammate becomes master and the local player becomes a
            // client.
            if (!host) PhotonNetwork.SetRoom(room, L.Local.photonView.Owner, L.Mate.photonView.Owner, L.Mate.photonView.Owner);
            var v = new GameObject("Valioso", typeof(PhotonView)).AddComponent<ValuableObject>();
            // A view id of its own for the freshly made valuable.
            v.photonView.ViewID = 3100;
            v.valueMin = v.valueMax = 1000f;
            v.DollarValueSetLogic();
            Scene.Run(0.1f);
            Assert.Equal(1000f, v.dollarValueCurrent);
            Assert.Equal(1000f, v.dollarValueOriginal);
            // No RPC may carry any value other than the game's 1000.
            Assert.DoesNotContain(v.photonView.SentRpcs, r => (float)r.Parameters[0] != 1000f);
        }
    }
}
