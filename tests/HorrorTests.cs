/*
 * Jobs 9, 10 and 11: the horror director (paranoia, threat, heartbeat, vignette, scare events and
 * their gates, arrival, extractions) and the doors that move, the calls (a teammate's voice, the
 * answer, the host's group events replayed alike) and the mod's network messages.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using NoiteProfunda.Example;
using Photon.Pun;
using Photon.Realtime;
using Strobotnik.Klattersynth;
using UnityEngine;
using Xunit;

namespace NoiteProfunda.Tests
{
    /// <summary>
    /// Horror director, moving doors, calls and the mod's network messages, each checked on a live
    /// level.
    /// </summary>
    public class HorrorTests
    {
        [Fact]
        public void ACreatureCloseByRaisesThreatHeartbeatAndRedVignette()
        {
            var L = Live.Level();
            Scene.Move(L.Local, Live.Dark);
            Enemy e = L.Enemies[0].Enemy;
            // A creature 3 m from the local player, who stands alone in the dark.
            e.EnemyTeleported(Live.Dark + new Vector3(0f, 0f, 3f));
            Scene.Run(3f);
            Assert.Equal(1f, Horror.Threat);
            Assert.True(Horror.Paranoia > 20f);   // from 8, alone in the dark with it
            // Exactly one of the host object's sources plays the heartbeat clip. Single throws if
            // there are none or several.
            AudioSource heart = Plugin.Host.GetComponents<AudioSource>().Single(s => s.clip == Sfx.Heartbeat);
            Assert.True(heart.isPlaying);
            Assert.Equal(0.55f, heart.volume, 3);
            var v = PostProcessing.Instance.vignette;
            // The red vignette must be owned by the host object, so checking the owner tells the
            // mod's tint apart from one set by anything else.
            Assert.Equal((new Color(0.28f, 0f, 0f), Plugin.Host), (v.color, v.owner));

            // Moving the creature 20 m off brings threat back to 0 and stops the heartbeat within
            // 3 s.
            e.EnemyTeleported(new Vector3(20f, 0f, 20f));
            Scene.Run(3f);
            Assert.Equal(0f, Horror.Threat);
            Assert.False(heart.isPlaying);
        }

        [Fact]
        public void ScareEventsFireOnceTheNightIsTwentySecondsOld()
        {
            var L = Live.Level();
            Scene.Move(L.Local, Live.Dark);
            // 13 s in, the night is still too young for scares. The 20 forced frames inside Fired
            // add too little time to reach 20 s.
            Scene.Run(13f);
            float start = Horror.LastEvent, paranoia = Horror.Paranoia;
            // Due every frame; a draw that had no effect is retried on the next.
            bool Fired()
            {
                // Forces the private event timer each frame for up to 20 frames and stops at the
                // first frame where LastEvent changes.
                for (int i = 0; i < 20 && Horror.LastEvent == start; i++)
                {
                    Live.Set(typeof(Horror), "nextEvent", Time.time);
                    Engine.Step();
                }
                return Horror.LastEvent != start;
            }
            Assert.False(Fired());
            // Seven more seconds make the night about 20 s old, and a scare must then fire and
            // raise paranoia by more than 5.
            Scene.Run(7f);
            Assert.True(Fired());
            Assert.True(Horror.Paranoia > paranoia + 5f);
        }

        [Fact]
        public void NoScareOnLowHealthHighThreatOrWithinTwelveSeconds()
        {
            var L = Live.Level();
            Scene.Move(L.Local, Live.Dark);
            // CanFire is private. It is called through reflection with the local player, so each
            // gate is tested on its own.
            MethodInfo canFire = typeof(Horror).GetMethod("CanFire", BindingFlags.NonPublic | BindingFlags.Static);
            bool Can() => (bool)canFire.Invoke(null, new object[] { L.Local });
            Scene.Run(12.5f);
            // Moving LiveSince back makes the night count as 42.5 s old. The first gate then
            // passes, while 12.5 s of game time has still gone by.
            Night.LiveSince -= 30f;
            Assert.True(Can());
            // At 24 health the scare is refused. Health goes back to 100 before the next gate is
            // tried.
            L.Local.playerHealth.health = 24;
            Assert.False(Can());
            L.Local.playerHealth.health = 100;
            Horror.Threat = 0.8f;
            Assert.False(Can());
            Horror.Threat = 0f;
            // Mark records an event now, so the 12 s spacing blocks the next scare.
            Horror.Mark();
            Assert.False(Can());
        }

        [Fact]
        public void ArrivalShowsTheTitleThenTheHint()
        {
            Live.Level();
            SemiFunc.FocusTexts.Clear();
            // At 1.3 s nothing is shown yet. The title and the mod's name come by 1.5 s, and the
            // hint follows after 4.3 s more.
            Scene.Run(1.3f);
            Assert.Empty(SemiFunc.FocusTexts);
            Scene.Run(0.2f);
            TMPro.TMP_FontAsset font = Txt.MissionFont;
            Assert.Equal(Night.Title(font) + "  ·  " + Night.ModName(font), Assert.Single(SemiFunc.FocusTexts).text);
            Scene.Run(4.3f);
            Assert.Equal(Night.ModHint(font), SemiFunc.FocusTexts[1].text);
        }

        [Fact]
        public void ExtractionsAreHeardAndTheLastOneStartsTheRun()
        {
            Live.Level();
            RoundDirector rd = RoundDirector.instance;
            // 20 points, so the loop's completions never reach the last one.
            rd.extractionPoints = 20;
            Scene.Run(0.5f);
            string heard = Loc.Ui("focus.heard", Txt.MissionFont);
            float jump = 0f, last = Horror.Paranoia;
            // Heard 2 to 4 s after an extraction, now and then.
            for (int i = 0; i < 15 && jump == 0f; i++)
            {
                rd.ExtractionPointCompleted();
                Scene.Run(4.1f, 30f, t =>
                {
                    // Takes the paranoia rise of the very frame in which the "heard" text appears,
                    // measured against the previous frame.
                    if (jump == 0f && SemiFunc.FocusTexts.Count > 0 && SemiFunc.FocusTexts[^1].text == heard) jump = Horror.Paranoia - last;
                    last = Horror.Paranoia;
                });
            }
            Assert.InRange(jump, 11f, 16f);

            // Leaves exactly one point to go, so the next completion is the last one.
            rd.extractionPoints = rd.extractionPointsCompleted + 1;
            rd.ExtractionPointCompleted();
            Scene.Run(0.5f);
            Assert.Equal(Phase.Peak, Pacing.Phase);
            Scene.Run(2.5f);
            Assert.Equal(Loc.Ui("focus.run", Txt.MissionFont), SemiFunc.FocusTexts[^1].text);
        }

        [Fact]
        public void TheHostKicksANearbyDoor()
        {
            var L = Live.Level();
            // The door's recorded torques. Each Disturb that kicks adds one entry.
            List<(Vector3 value, ForceMode mode)> torques = L.Door.physGrabObject.rb.Torques;
            Vector3 around = new Vector3(-18f, 0f, -15f);
            Live.AsClient(L);
            // As a client the door is left alone. As host it is kicked.
            Assert.False(Doors.Disturb(around));
            Live.AsClient(L, false);
            Assert.True(Doors.Disturb(around));
            var kick = Assert.Single(torques);
            Assert.Equal(ForceMode.VelocityChange, kick.mode);
            Assert.InRange(Mathf.Abs(kick.value.y), 0.55f, 0.9f);
            // Magnitude equal to |y| means the kick has no x or z part: it turns the door about
            // its vertical axis only.
            Assert.Equal(Mathf.Abs(kick.value.y), kick.value.magnitude, 4);
            // An open door is pushed back toward shut.
            L.Door.closed = false;
            L.Door.joint.angle = 30f;
            Assert.True(Doors.Disturb(around));
            // The door is open at 30°, and the push is negative about y, between −3 and −0.9.
            Assert.InRange(torques[1].value.y, -3f, -0.9f);
        }

        [Fact]
        public void ATeammatesVoiceCallsTheLonelyPlayer()
        {
            var L = Live.Level();
            Scene.Move(L.Local, new Vector3(-20f, 0f, 0f));
            Scene.Move(L.Mate, Live.Dark);
            Scene.Speak(L.Mate, 1.5f);
            // The teammate speaks 1.5 s so that a recording of player 2 exists before any call.
            Scene.Run(2.5f);
            Assert.True(Voices.Has(2));
            // Makes the night 100 s older, so the night's age blocks no call.
            Night.LiveSince -= 100f;
            int n = 0;
            void Call()
            {
                Horror.Paranoia = 50f;
                Live.Set(typeof(Horror), "lastEventTime", -100f);
                Live.Set(typeof(Calls), "nextCall", Time.time);
                n = AudioSource.Played.Count;
                Engine.Step();
            }
            // Her recorded voice, through her voice group.
            Call();
            Assert.Contains(AudioSource.Played.Skip(n), p => p.clip.name == "NoiteProfunda.Voz2" && p.group == Scene.Voice);
            // Without a recording, the game's voice.
            Live.Get<List<Voices.Clip>>(typeof(Voices), "clips").Clear();
            Call();
            Assert.Contains(Engine.Objects<TTSVoice>(), v => v.name == "NoiteProfunda.Mate" && v.lastText.Length > 0);
            Assert.Contains(AudioSource.Played.Skip(n), p => p.clip.name == "TTS");
            // Without the game's voice, the synthetic one.
            GameObject prefab = Resources.Load<GameObject>("TTS");
            // Removes the TTS prefab and the mod's cached copy, so the synthetic voice is used.
            // The finally block puts the prefab back for later tests.
            Resources.Register("TTS", null);
            Live.Set(typeof(Voices), "ttsPrefab", null);
            try
            {
                Call();
                Assert.Contains(Engine.Objects<Speech>(), s => s.name == "NoiteProfunda.Call" && s.voiceBaseFrequency == 110);
            }
            finally { Resources.Register("TTS", prefab); }
        }

        [Fact]
        public void SomethingAnswersAfterYouSpeakAlone()
        {
            var L = Live.Level();
            Scene.Move(L.Local, Live.Dark);
            // Older night and a cleared last event, so the answer is blocked only by its own
            // timers and chance.
            Night.LiveSince -= 100f;
            Live.Set(typeof(Horror), "lastEventTime", -100f);
            Live.Set(typeof(Calls), "nextAnswer", 0f);
            int n = AudioSource.Played.Count;
            Scene.Speak(L.Local, 1.5f);
            Scene.Run(2.3f);
            // Speaking alone for 1.5 s arms the answer.
            Assert.True(Live.Get<bool>(typeof(Calls), "armed"));
            // The answer rolls its chance: re-armed until it comes.
            for (int i = 0; i < 60 && Horror.LastEvent < 0f; i++)
            {
                Live.Set(typeof(Calls), "armed", true);
                Live.Set(typeof(Calls), "replyAt", 0f);
                Live.Set(typeof(Calls), "nextAnswer", 0f);
                Engine.Step();
            }
            Assert.True(Horror.LastEvent > 0f);
            // Your own voice back through your microphone, or a whisper.
            Assert.True(Whisper.Busy || AudioSource.Played.Skip(n).Any(p => p.clip.name == "NoiteProfunda.Voz1" && p.group == Scene.Mic));
        }

        [Fact]
        public void TheHostsGroupEventPlaysTheSameForTheSamePayload()
        {
            var L = Live.Level();
            Scene.Move(L.Local, Live.Dark);
            Scene.Move(L.Mate, Live.Dark + new Vector3(0f, 0f, -5f));
            Night.LiveSince -= 100f;
            // Pushes scare events out of reach, so only the group event can send a message.
            Live.Set(typeof(Horror), "nextEvent", float.MaxValue);
            int sent = PhotonNetwork.Sent.Count;
            // Makes the group event due each frame, for up to 30 frames, until the host sends one
            // message.
            for (int i = 0; i < 30 && PhotonNetwork.Sent.Count == sent; i++)
            {
                Live.Set(typeof(Calls), "nextGroup", 0f);
                Engine.Step();
            }
            var d = (object[])PhotonNetwork.Sent[^1].Content;
            // Index 0 of the payload holds 1 and index 6 holds the night's seed.
            Assert.Equal(new object[] { 1, Night.Seed }, new[] { d[0], d[6] });

            var seen = new HashSet<Speech>();
            List<string> Replay(int kind, int seed)
            {
                // Copies the host's payload with the kind at index 1, 2 at index 5 and the given
                // seed at index 7, then plays it locally as a received event.
                var p = (object[])d.Clone();
                p[1] = kind; p[5] = 2; p[7] = seed;
                int n = AudioSource.Played.Count;
                var heard = new List<string>();
                Calls.OnGroup(p);
                Scene.Run(4.5f, 30f, t =>
                {
                    foreach (Speech s in Engine.Objects<Speech>())
                        if (s.voiceBaseFrequency < 85 && seen.Add(s)) heard.Add(s.LastDisplayText + " " + s.voiceBaseFrequency);
                });
                // Adds each 3D knock or boom as clip name, position and pitch, so a different seed
                // shows up as a difference.
                heard.AddRange(AudioSource.Played.Skip(n).Where(x => x.spatialBlend == 1f && (x.clip == Sfx.Knock || x.clip == Sfx.Boom))
                    .Select(x => x.clip.name + " " + x.position + " " + x.pitch));
                return heard;
            }
            // 0 calls her name twice, 1 flickers the lights with a boom, 2 knocks.
            for (int kind = 0; kind < 3; kind++)
            {
                List<string> a = Replay(kind, 7);
                Assert.Equal(a, Replay(kind, 7));
                Assert.NotEqual(a, Replay(kind, 8));
                // Compares each spoken line only up to its first space, so just the called name is
                // checked and the frequency after it is left out.
                if (kind == 0) Assert.Equal(new[] { "Marina ", "Marina... " }, a.Select(h => h.Substring(0, h.IndexOf(' ') + 1)));
                else Assert.NotEmpty(a);
            }
        }

        [Fact]
        public void OnlyTheMastersEventsAreAccepted()
        {
            Live.Level();
            // An eight-item payload in the same layout as the group event's, sent with the night's
            // seed at index 6.
            var payload = new object[] { 1, 2, 0f, 0f, 0f, 2, Night.Seed, 3 };
            Assert.True(Net.Send(payload));
            var s = PhotonNetwork.Sent[^1];
            // Checks the event code (171), that it goes to the other players and that it is sent
            // reliably.
            Assert.Equal((171, ReceiverGroup.Others, true), (s.Code, s.Options.Receivers, s.SendOptions.Reliability));
            bool Plays(LoadBalancingClient c, int sender)
            {
                // Clears the last event time, then delivers the sent content as if it came from
                // the given actor. The event counts as played if an event time is marked.
                Live.Set(typeof(Horror), "lastEventTime", -1f);
                c.Deliver(new EventData { Code = Net.Code, Sender = sender, CustomData = s.Content });
                return Horror.LastEvent >= 0f;
            }
            LoadBalancingClient old = PhotonNetwork.NetworkingClient;
            // An event from actor 1 plays, and the same content from actor 2 is ignored.
            Assert.True(Plays(old, 1));
            Assert.False(Plays(old, 2));
            // A new client (a reconnection) is hooked on the next frame, the old one let go.
            var fresh = new LoadBalancingClient();
            PhotonNetwork.NetworkingClient = fresh;
            // One step hooks the new client. From then on, events reaching the old client are
            // ignored.
            Engine.Step();
            Assert.True(Plays(fresh, 1));
            Assert.False(Plays(old, 1));
            PhotonNetwork.LeaveRoom();
            // Outside a room, Send reports failure.
            Assert.False(Net.Send(payload));
        }
    }
}
