/*
 * Jobs 6, 7 and 8: the night's pacing curve and its mercy, the creatures' patches and memory
 * (speed, investigate radius, sightings, extra enemies, stealth, sprint noise, greed pings) and
 * the hearing of loud voices, on a level built by the example host. Also the live-level helper
 * the horror tests share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NoiteProfunda.Example;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace NoiteProfunda.Tests
{
    /// <summary>
    /// Helpers shared by the creature and horror tests: they start a live night, swap who is master
    /// client, and reach the mod's private static fields by name.
    /// </summary>
    internal static class Live
    {
        /// <summary>A spot of the built level far from every lamp, and one under a lamp.</summary>
        internal static readonly Vector3 Dark = new Vector3(20f, 0f, 0f), Lit = new Vector3(2f, 0f, 2f);

        /// <summary>Loads the plugin, builds the level of that night and steps once: the night is live.</summary>
        internal static Example.Level Level(int night = 1, bool multi = true)
        {
            // Loads the plugin only on the first call in the run, so the mod's static state
            // carries over from earlier tests.
            Host.Load();
            // BuildLevel takes the number of levels completed, so night 1 passes 0.
            var L = Scene.BuildLevel(night - 1, multi);
            // One engine step is enough to make the night live. The assert stops any test that
            // depends on it when that fails.
            Engine.Step();
            Assert.True(Night.Live);
            return L;
        }

        /// <summary>The teammate becomes the master client (the local player is a client), or the local player again.</summary>
        internal static void AsClient(Example.Level L, bool client = true) => PhotonNetwork.SetRoom("sala-1",
            L.Local.photonView.Owner, (client ? L.Mate : L.Local).photonView.Owner, L.Mate.photonView.Owner);

        /// <summary>
        /// Private static fields only. A wrong name makes GetField return null, and Set or Get then
        /// throws a NullReferenceException.
        /// </summary>
        static FieldInfo F(Type t, string name) => t.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
        internal static void Set(Type t, string name, object v) => F(t, name).SetValue(null, v);
        internal static T Get<T>(Type t, string name) => (T)F(t, name).GetValue(null);
    }

    /// <summary>
    /// Pacing, creature patches, stealth and hearing, each checked on a live level built by
    /// Live.Level.
    /// </summary>
    public class CreatureTests
    {
        [Fact]
        public void PacingRunsCalmBuildUpPeakRelaxOnTheHost()
        {
            var L = Live.Level();
            var order = new List<Phase> { Pacing.Phase };
            var aggression = new Dictionary<Phase, float>();
            var drift = new Dictionary<Phase, float>();
            // Runs 230 s of game time and calls back on every step. That is long enough for a full
            // cycle back to Calm.
            Scene.Run(230f, 10f, t =>
            {
                // Records a phase only when it differs from the last one recorded, so order holds
                // the sequence of changes.
                if (Pacing.Phase != order[^1]) order.Add(Pacing.Phase);
                // Once the fifth phase (the return to Calm) is recorded, sampling stops, so the
                // first Calm's values are not overwritten by the second.
                if (order.Count > 4) return;
                // Keeps the last value seen in each phase. BuildUp's drift is rising, so its check
                // below is a range, not one number.
                aggression[Pacing.Phase] = Pacing.Aggression;
                drift[Pacing.Phase] = Pacing.DriftChance;
            });
            Assert.Equal(new[] { Phase.Calm, Phase.BuildUp, Phase.Peak, Phase.Relax, Phase.Calm }, order.Take(5));
            Assert.Equal(0.86f, aggression[Phase.Calm], 3);
            Assert.Equal(1.30f, aggression[Phase.Peak], 3);
            Assert.Equal(0.72f, aggression[Phase.Relax], 3);
            Assert.Equal(0.05f, drift[Phase.Calm], 4);
            Assert.InRange(drift[Phase.BuildUp], 0.2f, 0.281f);
            Assert.Equal(0.33f, drift[Phase.Peak], 4);
            Assert.Equal(0f, drift[Phase.Relax]);

            // A client holds the neutral 1.
            Live.AsClient(L);
            // One second is enough for the client to drop whatever the host's phase gave.
            Scene.Run(1f);
            Assert.Equal(1f, Pacing.Aggression);
        }

        [Fact]
        public void LowHealthOpensMercyAndADeathForcesRelax()
        {
            var L = Live.Level();
            Scene.Run(1f);
            // Forces Peak for 60 s. A teammate at 25 health should then open mercy within one
            // second.
            Pacing.ForcePeak(60f);
            L.Mate.playerHealth.health = 25;
            Scene.Run(1f);
            Assert.True(Pacing.Mercy);
            Assert.Equal(Phase.Relax, Pacing.Phase);
            Assert.Equal(0f, Pacing.DriftChance);
            // While mercy is open, forcing Peak leaves the phase at Relax.
            Pacing.ForcePeak(60f);
            Assert.Equal(Phase.Relax, Pacing.Phase);
            // Mercy caps the next phase's pace too.
            Pacing.ForceRelax(0f);
            Scene.Run(3f);
            Assert.Equal(Phase.Calm, Pacing.Phase);
            Assert.Equal(0.72f, Pacing.Aggression, 3);
            // It lapses 20 s after the last low scan.
            L.Mate.playerHealth.health = 100;
            // 21 s is just past the 20 s lapse, counted from the last scan that found low health.
            Scene.Run(21f);
            Assert.False(Pacing.Mercy);

            Pacing.ForcePeak(60f);
            // One death among living players forces Relax even in the middle of a forced Peak.
            L.Mate.deadSet = true;
            Scene.Run(1f);
            Assert.Equal(Phase.Relax, Pacing.Phase);
            // A wipe leaves no one to relieve.
            Pacing.ForcePeak(60f);
            // With both players dead, Peak stays.
            L.Local.deadSet = true;
            Scene.Run(1f);
            Assert.Equal(Phase.Peak, Pacing.Phase);
        }

        [Fact]
        public void EnemySpeedAndInvestigateRadiusScaleOnTheHostOnly()
        {
            var L = Live.Level();
            Enemy e = L.Enemies[0].Enemy;
            var agent = e.GetComponent<EnemyNavMeshAgent>();
            // The brain's own speed factor. The NotEqual check below makes sure it is not 1, so
            // the scaling is really tested.
            float speed = Hunter.BrainOf(e).Speed;
            agent.UpdateAgent(4f, 10f);
            Assert.Equal(4f * speed, agent.AgentSpeed, 4);
            Assert.NotEqual(4f, agent.AgentSpeed);
            Pacing.Mercy = true;
            agent.OverrideAgent(4f, 10f, 0f);
            // Mercy scales the factor by 0.92 and clamps it to [0.85, 1.2]. For example, a factor
            // of 1.1 becomes 1.012, which gives an agent speed of 4.048.
            Assert.Equal(4f * Mathf.Clamp(speed * 0.92f, 0.85f, 1.2f), agent.AgentSpeed, 4);
            Pacing.Mercy = false;
            Pacing.Aggression = 1.3f;
            // The investigate radius is scaled by aggression: 10 × 1.3 = 13.
            EnemyDirector.instance.SetInvestigate(Vector3.zero, 10f, false);
            Assert.Equal(13f, EnemyDirector.instance.InvestigateCalls[^1].radius, 4);

            Live.AsClient(L);
            // As a client the same calls pass 4 and 10 through unchanged.
            agent.UpdateAgent(4f, 10f);
            Assert.Equal(4f, agent.AgentSpeed);
            EnemyDirector.instance.SetInvestigate(Vector3.zero, 10f, false);
            Assert.Equal(10f, EnemyDirector.instance.InvestigateCalls[^1].radius);
        }

        [Fact]
        public void ASightingIsRememberedAndRevisited()
        {
            var L = Live.Level();
            Enemy e = L.Enemies[0].Enemy;
            // Puts the creature at the origin, six metres from the spot the teammate is moved to.
            e.EnemyTeleported(Vector3.zero);
            Brain b = Hunter.BrainOf(e);
            b.Persistence = 10f;   // always comes back
            Scene.Move(L.Mate, new Vector3(0f, 0f, 6f));
            Scene.Run(1f);
            // Seeing the teammate opens an episode and stores where she stood.
            Assert.True(b.EpisodeOpen);
            Assert.Equal(new Vector3(0f, 0f, 6f), b.LastSeenPos);
            Scene.Move(L.Mate, new Vector3(20f, 0f, 20f));
            int before = e.StateInvestigate.triggered;
            // With the teammate gone far off, 20 s lets the episode close and the brain send one
            // investigation back to the last-seen spot.
            Scene.Run(20f);
            Assert.False(b.EpisodeOpen);
            Assert.Equal(before + 1, e.StateInvestigate.triggered);
            Assert.True(Vector3.Distance(e.StateInvestigate.onInvestigateTriggeredPosition, new Vector3(0f, 0f, 6f)) < 0.01f);
            // Two players seen a moment apart give no velocity between them.
            var vision = e.GetComponentInChildren<EnemyVision>();
            // Sightings of two different players 0.3 s apart must not be read as one target
            // moving, so no velocity is derived.
            vision.VisionTrigger(0, L.Mate, false, false);
            Engine.Step(0.3f);
            vision.VisionTrigger(0, L.Local, false, false);
            Assert.Equal(Vector3.zero, b.LastSeenVel);
        }

        [Theory]
        [InlineData((int)NightMod.Infestation, 3, 3)]
        [InlineData((int)NightMod.BloodMoon, 4, 3)]
        [InlineData((int)NightMod.BloodMoon, 3, 2)]
        [InlineData((int)NightMod.None, 3, 2)]
        public void InfestationBringsAnExtraEnemy(int mod, int night, int total)
        {
            // Built as night 3. Night.Number and Night.Mod are then set directly, so each case
            // only changes the mod and night number, not the level.
            Live.Level(3);
            Night.Mod = (NightMod)mod;
            Night.Number = night;
            EnemyDirector ed = EnemyDirector.instance;
            // Adds one more setup to the first difficulty list before AmountSetup works out the
            // count. By the data, Infestation adds an enemy on night 3, and Blood Moon adds one on
            // night 4 but not on night 3.
            ed.enemiesDifficulty1.Add(new EnemySetup("Sombra"));
            ed.AmountSetup();
            Assert.Equal(total, ed.totalAmount);
            Assert.Equal(total, ed.enemyList.Count);
        }

        [Fact]
        public void StillAndLowInTheDarkHidesFromEnemies()
        {
            var L = Live.Level();
            // Crouching in a dark spot sets the freeze timer that hides the player from enemy
            // vision. Light or standing each leave it at 0.
            L.Mate.isCrouching = true;
            Scene.Move(L.Mate, Live.Dark);
            Scene.Run(2f);
            Assert.True(L.Mate.enemyVisionFreezeTimer > 0f);
            Scene.Move(L.Mate, Live.Lit);
            Scene.Run(2f);
            Assert.Equal(0f, L.Mate.enemyVisionFreezeTimer);
            Scene.Move(L.Mate, Live.Dark);
            L.Mate.isCrouching = false;
            Scene.Run(2f);
            Assert.Equal(0f, L.Mate.enemyVisionFreezeTimer);
        }

        [Fact]
        public void SprintingAndCarryingLootOnGreedDrawCreatures()
        {
            var L = Live.Level();
            var calls = EnemyDirector.instance.InvestigateCalls;
            // Each pass rolls its chance: forced due every frame, one draws within 60 frames.
            bool Drawn(string timer)
            {
                calls.Clear();
                for (int i = 0; i < 60; i++)
                {
                    Live.Set(typeof(Hunter), timer, Time.time);
                    Engine.Step();
                    if (calls.Any(c => c.position == Live.Dark)) return true;
                }
                return false;
            }
            Scene.Move(L.Mate, Live.Dark);
            L.Mate.isSprinting = true;
            Assert.True(Drawn("nextSprint"));
            // Relax held for 60 s stops sprint noise from drawing creatures, even with the pass
            // due every frame.
            Pacing.ForceRelax(60f);
            Assert.False(Drawn("nextSprint"));

            L.Mate.isSprinting = false;
            // Carrying a valuable during Peak draws nothing until the night's mod is Greed.
            L.Mate.physGrabber.Grab(L.Valuables[0].physGrabObject);
            Pacing.ForcePeak(100f);
            Assert.False(Drawn("nextGreed"));
            Night.Mod = NightMod.Greed;
            Assert.True(Drawn("nextGreed"));
        }

        [Fact]
        public void ALoudVoiceDrawsCreaturesToTheSpeaker()
        {
            var L = Live.Level();
            var calls = EnemyDirector.instance.InvestigateCalls;
            Scene.Move(L.Mate, Live.Dark);
            var heard = new List<(float radius, float mul, Phase phase)>();
            // Steps at 30 frames per second. For each investigation aimed at the speaker's eye, it
            // stores the radius with the investigate multiplier and phase of that moment, then
            // clears the list so nothing is counted twice.
            void Listen(float seconds) => Scene.Run(seconds, 30f, t =>
            {
                foreach (var c in calls)
                    if (c.position == U.Eye(L.Mate)) heard.Add((c.radius, Hunter.InvestigateMul(), Pacing.Phase));
                calls.Clear();
            });
            calls.Clear();
            // A 4 s shout. Heard once at its start in Calm and once 2.5 s later after Peak is
            // forced, it gives exactly two entries.
            Scene.Speak(L.Mate, 4f);
            Listen(1f);
            Pacing.ForcePeak(60f);
            Listen(3f);
            // Calm shrinks the shout by 15 %; one shout every 2.5 s.
            Assert.Equal(2, heard.Count);
            Assert.Equal((Phase.Calm, Phase.Peak), (heard[0].phase, heard[1].phase));
            // Dividing by the multiplier leaves the base radius: 13 × 0.85 = 11.05 in Calm, and 13
            // in Peak.
            Assert.Equal(13f * 0.85f, heard[0].radius / heard[0].mul, 3);
            Assert.Equal(13f, heard[1].radius / heard[1].mul, 3);

            // Alone, nobody listens.
            L = Live.Level(1, false);
            Scene.Move(L.Mate, Live.Dark);
            Scene.Speak(L.Mate, 2f);
            Scene.Run(2f);
            Assert.Empty(EnemyDirector.instance.InvestigateCalls);
        }

        [Fact]
        public void TheNoisiestPlayerIsHunted()
        {
            var L = Live.Level();
            // The local player stays silent 5 m from the teammate, who speaks. The creature at (0,
            // 0, 5) must pick the speaker.
            Scene.Move(L.Local, new Vector3(-20f, 0f, -5f));
            Scene.Move(L.Mate, new Vector3(-20f, 0f, 0f));
            Enemy e = L.Enemies[1].Enemy;
            e.EnemyTeleported(new Vector3(0f, 0f, 5f));
            Scene.Speak(L.Mate, 1.5f);
            Scene.Run(2f);
            Pacing.ForcePeak(100f);
            int before = e.StateInvestigate.triggered;
            // Forces Hearing's hunt timer every 0.3 s, for at most 30 tries, until this creature
            // starts one investigation.
            for (int i = 0; i < 30 && e.StateInvestigate.triggered == before; i++)
            {
                Live.Set(typeof(Hearing), "nextHunt", Time.time);
                Scene.Run(0.3f);
            }
            Assert.Equal(before + 1, e.StateInvestigate.triggered);
            // The target lands near the speaker but not on her: 2.4 to 6.1 m away.
            Assert.InRange(Vector3.Distance(e.StateInvestigate.onInvestigateTriggeredPosition, L.Mate.transform.position), 2.4f, 6.1f);
        }
    }
}
