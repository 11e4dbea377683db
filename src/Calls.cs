/*
 * Plays three kinds of scare for the local player. A teammate's voice calls from nearby when the
 * player is far from the others. An echo or whisper follows when the player speaks alone.
 * Host-chosen group events are sent to the other players. Tick feeds TrackTalk, which arms a
 * delayed reply consumed by TryAnswer, and runs TryCall and, on the host, TryGroup when their
 * timers pass. Reset parks every timer at float.MaxValue, so nothing fires until OnLive schedules
 * them. TryGroup packs a payload for Net.Send, and OnGroup unpacks one and replays the same
 * sequence from its seed; every sound is a temporary GameObject timed to destroy itself after
 * playback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Strobotnik.Klattersynth;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NoiteProfunda
{
    // Chamadas e grupos.
    //  CHAMADA: quem esta longe dos companheiros ouve um deles chamar de um ponto
    //  proximo, com a voz gravada do companheiro quando houver, ou com voz
    //  sintetica em 3D. As vezes a voz vem de junto de um monstro fora da vista.
    //  RESPOSTA: depois que voce fala sozinho no escuro, algo responde.
    //  GRUPO (so o host sorteia): um nome chamado de longe, luzes piscando com um
    //  estrondo, ou batidas num portao, iguais para todos.
    internal static class Calls
    {
        /// <summary>
        /// Times in Time.time seconds before which a call or an answer may not start;
        /// float.MaxValue means disabled.
        /// </summary>
        private static float nextCall = float.MaxValue;
        private static float nextAnswer = float.MaxValue;
        /// <summary>
        /// Starts far in the past so the first loud frame always counts as the start of a new burst
        /// and clears talk.
        /// </summary>
        private static float lastTalk = -99f;
        /// <summary>
        /// Calls played this night, compared with the cap in TryCall; groups plays the same role
        /// for TryGroup.
        /// </summary>
        private static int calls;
        private static int groups;
        /// <summary>
        /// Seconds of speech summed over the current burst; replyAt is when an armed reply may run.
        /// </summary>
        private static float talk;
        private static float replyAt;

        /// <summary>
        /// Intensity with its floor raised to 0.5 and used as a divisor on waits, so intensity 0.25
        /// waits like 0.5 and intensity 2 halves every wait it divides.
        /// </summary>
        private static float K { get { return Mathf.Clamp(Cfg.I, 0.5f, 2f); } }
        /// <summary>
        /// Volume factor for the boom and knocks; at intensity 2 a knock asks for 0.95 * 1.25 =
        /// 1.1875.
        /// </summary>
        private static float Vol { get { return Mathf.Clamp(Cfg.I, 0.5f, 1.25f); } }

        internal static bool Active { get { return Horror.Active && U.Multi; } }

        /// <summary>
        /// pending means a burst longer than 0.9 s was heard and silence is awaited; armed means
        /// the silence came and replyAt is set.
        /// </summary>
        private static bool pending;
        private static bool armed;
        /// <summary>
        /// Reused buffers that avoid allocating on every roll. TryCall fills both lists in step, so
        /// the same index is a player and its weight. TryGroup uses cand alone.
        /// </summary>
        private static readonly List<PlayerAvatar> cand = new List<PlayerAvatar>();
        private static readonly List<float> candW = new List<float>();

        /// <summary>
        /// Clears counters and talk state and sets all three timers to never, so no scare can start
        /// before OnLive runs.
        /// </summary>
        internal static void Reset()
        {
            calls = 0;
            groups = 0;
            talk = 0f;
            pending = false;
            armed = false;
            const float never = float.MaxValue;
            nextGroup = never;
            nextAnswer = never;
            nextCall = never;
        }

        internal static void OnLive()
        {
            float now = Time.time;
            // U.Rand(70, 130) is divided by K, so the first call comes sooner at high intensity;
            // answers wait a fixed 35 s and the first group uses the wider 110 to 230 range.
            nextCall = now + U.Rand(70f, 130f) / K;
            nextAnswer = now + 35f;
            nextGroup = now + U.Rand(110f, 230f) / K;
        }

        internal static void Tick()
        {
            if (!Active) return;
            float now = Time.time;
            PlayerAvatar me = U.Local;
            // Calls and answers need a living local avatar; the group roll below runs on the host
            // even when the host's own avatar is dead.
            if (me != null && U.Alive(me))
            {
                TrackTalk(me, now);
                if (armed && now >= replyAt)
                {
                    // Disarmed before trying, so an answer that is refused by its gates is not
                    // retried every frame.
                    armed = false;
                    TryAnswer(me, now);
                }
                if (now >= nextCall) TryCall(me, now);
            }
            if (U.IsHost && now >= nextGroup) TryGroup(now);
        }

        // ---- jogador / pacote ----

        internal static int Actor(PlayerAvatar p)
        {
            // Returns the Photon actor number, or -1 when the view or owner is missing or reading
            // them throws; callers treat any value of zero or below as no player.
            try
            {
                if (p != null && p.photonView != null && p.photonView.Owner != null)
                    return p.photonView.Owner.ActorNumber;
            }
            catch { }
            return -1;
        }

        private static PlayerAvatar ByActor(int actor)
        {
            List<PlayerAvatar> players = U.Players;
            // Non-positive numbers, including the -1 from Actor and int.MinValue from ToInt,
            // return null without scanning.
            if (players == null || actor <= 0) return null;
            for (int i = 0; i < players.Count; i++)
                if (players[i] != null && Actor(players[i]) == actor) return players[i];
            return null;
        }

        private static float MateDist(PlayerAvatar me)
        {
            // 999 stays when no other living player exists, so a lone player always counts as far
            // from teammates.
            float best = 999f;
            List<PlayerAvatar> players = U.Players;
            if (players == null) return best;
            for (int i = 0; i < players.Count; i++)
            {
                PlayerAvatar p = players[i];
                if (p == null || p == me || !U.Alive(p)) continue;
                best = Mathf.Min(best, Vector3.Distance(me.transform.position, p.transform.position));
            }
            return best;
        }

        private static void Bump(float paranoia)
        {
            // Paranoia never passes 100.
            Horror.Paranoia = Mathf.Min(100f, Horror.Paranoia + paranoia);
            Horror.Mark();
        }

        // So letras, numeros e espacos, curto. Um nome do Steam pode trazer coisa
        // que a voz engasga; resultado vazio ou de uma letra so: nada.
        private static string Clean(PlayerAvatar p)
        {
            string raw = null;
            try { raw = p != null ? p.playerName : null; } catch { }
            if (string.IsNullOrEmpty(raw)) return null;
            // Characters are kept only if they are letters, digits or spaces, and collection stops
            // at 14 kept ones. The trim then removes edge spaces, so a name like "  x " becomes
            // "x" and, with fewer than two characters, is rejected.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(16);
            foreach (char c in raw)
            {
                if (char.IsLetterOrDigit(c) || c == ' ') sb.Append(c);
                if (sb.Length >= 14) break;
            }
            string s = sb.ToString().Trim();
            return s.Length >= 2 ? s : null;
        }

        private static int ToInt(object o)
        {
            // int.MinValue on failure can never equal the tag 1 or a kind and is rejected by
            // ByActor; ToFloat falls back to 0 instead.
            try { return Convert.ToInt32(o); } catch { return int.MinValue; }
        }

        private static float ToFloat(object o)
        {
            try { return Convert.ToSingle(o); } catch { return 0f; }
        }

        // ---- som no mundo ----

        internal static bool PlayClip(Voices.Clip c, Vector3 at, Transform follow, float vol, float pitch, UnityEngine.Audio.AudioMixerGroup group)
        {
            if (c == null || c.Audio == null) return false;
            GameObject go = null;
            try
            {
                go = new GameObject("NoiteProfunda.Echo");
                go.transform.position = at;
                AudioSource src = go.AddComponent<AudioSource>();
                src.playOnAwake = false;
                src.clip = c.Audio;
                src.spatialBlend = 1f;
                src.dopplerLevel = 0f;
                src.rolloffMode = AudioRolloffMode.Linear;
                src.minDistance = 2f;
                src.maxDistance = 30f;
                src.priority = 16;
                src.volume = Mathf.Clamp01(vol);
                // Pitch is clamped here, and the same 0.5 floor guards the length division below.
                src.pitch = Mathf.Clamp(pitch, 0.5f, 1.5f);
                src.outputAudioMixerGroup = group != null ? group : Sfx.SfxGroup;
                go.AddComponent<AudioLowPassFilter>().cutoffFrequency = 6000f;
                VoiceFx fx = go.AddComponent<VoiceFx>();
                fx.Follow = follow;
                src.Play();
                // Lower pitch plays longer: a 2 s clip at pitch 0.9 lasts about 2.22 s. The clip
                // is marked busy 0.5 s past that, and the object is destroyed 0.6 s past it.
                float len = c.Audio.length / Mathf.Max(0.5f, src.pitch);
                c.BusyUntil = Time.time + len + 0.5f;
                UnityEngine.Object.Destroy(go, len + 0.6f);
                return true;
            }
            catch (Exception e)
            {
                Safe.Report("calls.play", e);
                // A half-built object is removed so a failed attempt leaves nothing in the scene.
                if (go != null) UnityEngine.Object.Destroy(go);
                return false;
            }
        }

        // Voz sintetica (Klattersynth) em 3D.
        internal static bool Speak3D(string text, Vector3 at, Transform follow, int freq, SpeechSynth.VoicingSource voicing, float vol, float maxDist, int msPerFrame, int flutter)
        {
            if (string.IsNullOrEmpty(text)) return false;
            GameObject go = null;
            try
            {
                go = new GameObject("NoiteProfunda.Call");
                // Built inactive and switched on only after the Speech fields are set, so its
                // components wake with their final settings.
                go.SetActive(false);
                go.transform.position = at;
                AudioSource src = go.AddComponent<AudioSource>();
                src.playOnAwake = false;
                src.spatialBlend = 1f;
                src.dopplerLevel = 0f;
                src.priority = 8;
                src.minDistance = 2f;
                src.maxDistance = maxDist;
                src.rolloffMode = AudioRolloffMode.Linear;
                src.volume = Mathf.Clamp01(vol);
                src.outputAudioMixerGroup = Whisper.Group();
                go.AddComponent<AudioLowPassFilter>().cutoffFrequency = 6000f;
                VoiceFx fx = go.AddComponent<VoiceFx>();
                fx.Follow = follow;

                Speech sp = go.AddComponent<Speech>();
                sp.voiceBaseFrequency = freq;
                sp.msPerSpeechFrame = msPerFrame;
                sp.flutter = flutter;
                sp.flutterSpeed = 0.5f;
                go.SetActive(true);
                string sound = Tts.Spoken(text, Loc.VoiceCode);
                sp.speak(freq, voicing, sound, true, text);
                // Lifetime grows with the text: 10 units at 19 ms per frame give 2 + 10 * 0.0065 *
                // 19 = 3.235 s.
                UnityEngine.Object.Destroy(go, 2f + Tts.Units(text) * 0.0065f * msPerFrame);
                return true;
            }
            catch (Exception e)
            {
                Safe.Report("calls.speak", e);
                if (go != null) UnityEngine.Object.Destroy(go);
                return false;
            }
        }

        // Voz de companheiro pelo TTS do jogo, no mixer de voz; se nao der, cai na
        // voz sintetica em 3D.
        private static bool SpeakAsMate(string text, Vector3 at, Transform follow)
        {
            GameObject prefab = Voices.TtsPrefab();
            if (prefab != null)
            {
                GameObject go = null;
                try
                {
                    go = UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity);
                    go.name = "NoiteProfunda.Mate";
                    TTSVoice tts = go.GetComponent<TTSVoice>();
                    AudioSource src = go.GetComponent<AudioSource>();
                    // A prefab without these components is thrown into the catch, so the synthetic
                    // fallback below still runs.
                    if (tts == null || src == null) throw new InvalidOperationException("tts");

                    UnityEngine.Audio.AudioMixerGroup voice = Voices.TtsGroup();
                    // Without a voice group the prefab keeps its own routing.
                    if (voice != null) src.outputAudioMixerGroup = voice;
                    AudioLowPassLogic logic = go.GetComponent<AudioLowPassLogic>();
                    if (logic != null)
                    {
                        logic.Fetch = true;
                        logic.Setup();
                    }
                    if (follow != null)
                    {
                        VoiceFx fx = go.AddComponent<VoiceFx>();
                        // O prefab ja abafa; um segundo filtro por cima vira papelao.
                        fx.Muffle = false;
                        fx.Follow = follow;
                    }

                    tts.TTSSpeakNow(text, false, Loc.VoiceCode);
                    // Lifetime is 2.5 s plus 0.12 s per unit of the text.
                    UnityEngine.Object.Destroy(go, 2.5f + Tts.Units(text) * 0.12f);
                    return true;
                }
                catch (Exception e)
                {
                    Safe.Report("calls.mate", e);
                    if (go != null) UnityEngine.Object.Destroy(go);
                }
            }
            // Reached both when no prefab exists and when the prefab path threw, with a fixed 110
            // base frequency, 0.9 volume and a 26 m range.
            return Speak3D(text, at, follow, 110, SpeechSynth.VoicingSource.natural, 0.9f, 26f, 10, 10);
        }

        // ---- voce falou -> ela responde ----

        private static void TrackTalk(PlayerAvatar me, float now)
        {
            // Loudness above 0.012 counts as speaking. A gap over 2.5 s starts a new burst, and
            // frame times add up until 0.9 s of speech sets pending. Speaking again cancels an
            // armed reply. After 0.35 s of quiet the reply is armed with a short random delay.
            float loud = Hearing.Loudness(me);
            if (loud > 0.012f)
            {
                if (now - lastTalk > 2.5f) talk = 0f;
                talk += Time.deltaTime;
                lastTalk = now;
                armed = false;
                if (talk > 0.9f) pending = true;
            }
            else if (pending && now - lastTalk > 0.35f)
            {
                pending = false;
                armed = true;
                replyAt = now + U.Rand(0.9f, 2f);
            }
        }

        private static string AnswerLine()
        {
            return Loc.SayAny(Strings.AnswerKeys);
        }

        private static void TryAnswer(PlayerAvatar me, float now)
        {
            // Refused when the cooldown is running, before 30 s of live time, in the truck, within
            // 8 s of another event, under high threat, or with a teammate within 12 m.
            if (now < nextAnswer) return;
            if (Night.LiveTime < 30f) return;
            if (U.InTruck(me)) return;
            if (now - Horror.LastEvent < 8f || Horror.Threat > 0.7f) return;
            if (MateDist(me) < 12f) return;
            Vector3 at = me.transform.position;
            // Na claridade, so com paranoia alta.
            if (!LightFx.IsDark(at) && Horror.Paranoia < 40f) return;

            // The base 0.35 is scaled by intensity clamped to 0.5..1.6, giving 0.175 to 0.56, and
            // the Whispers modifier raises it by half, up to 0.84.
            float chance = 0.35f * Mathf.Clamp(Cfg.I, 0.5f, 1.6f);
            if (Night.Mod == NightMod.Whispers) chance *= 1.5f;
            // A refused roll waits only 12 s, not the full cooldown.
            if (!U.Chance(chance)) { nextAnswer = now + 12f; return; }

            bool done = false;
            // As vezes o eco e a sua propria voz gravada, de um ponto perto.
            Voices.Clip clip = Voices.Mine(25f);
            Vector3 p;
            if (clip != null && U.Chance(0.6f) && Horror.PointAround(at, 6f, 12f, true, out p))
            {
                UnityEngine.Audio.AudioMixerGroup g = null;
                try { if (me.voiceChat != null) g = me.voiceChat.mixerMicrophoneSound; } catch { }
                // Played 1.2 m above the chosen point at slightly lowered pitch, through the local
                // player's microphone mixer when one is found.
                done = PlayClip(clip, p + Vector3.up * 1.2f, null, 0.8f, U.Rand(0.9f, 0.96f), g);
            }
            // Senao, um sussurro vindo de tras de voce.
            if (!done) done = Whisper.SayBehind(AnswerLine(), U.Rand(0.75f, 1f));
            // Neither sound played: no cooldown or paranoia is applied, so the next burst of
            // speech can try again.
            if (!done) return;

            nextAnswer = now + U.Rand(120f, 200f) / K;
            Bump(10f);
        }

        // ---- ela te chama ----

        // As vezes o SEU nome, numa frase ou seco com interrogacao; senao uma
        // frase generica.
        private static string CallLine(PlayerAvatar me)
        {
            string name = Clean(me);
            if (name != null && U.Chance(0.45f))
            {
                return !U.Chance(0.5f)
                       ? Loc.Say("say.name_here").Replace("{0}", name)
                       : name + "?";
            }
            return Loc.SayAny(Strings.CallKeys);
        }

        /// <summary>
        /// Roulette pick over candW. With weights 3, 1, 2 the total is 6; a pick of 4.5 passes the
        /// first entry (1.5 left), passes the second (0.5 left) and lands on the third. The final
        /// return covers a pick equal to the total.
        /// </summary>
        private static PlayerAvatar PickWeighted()
        {
            float total = 0f;
            for (int i = 0; i < candW.Count; i++) total += candW[i];
            float pick = Random.value * total;
            for (int i = 0; i < cand.Count; i++)
            {
                if (pick < candW[i]) return cand[i];
                pick -= candW[i];
            }
            return cand[cand.Count - 1];
        }

        // Onde chamar. As vezes de junto de um monstro fora da vista, seguindo-o;
        // senao de um ponto perto que nao fique na direcao do companheiro chamado.
        private static bool Where(PlayerAvatar me, PlayerAvatar who, out Vector3 at, out Transform follow)
        {
            at = Vector3.zero;
            follow = null;
            Vector3 from = me.transform.position;
            Vector3 eye = U.Eye(me);

            // The monster branch needs an enemy between 8 and 20 m that cannot be seen from the
            // eye. follow then carries the voice along with the enemy.
            if (U.Chance(0.45f))
            {
                Enemy bad;
                float d = U.NearestEnemyDist(from, out bad);
                if (bad != null && d > 8f && d < 20f && !U.Clear(eye, U.EnemyPos(bad)))
                {
                    follow = bad.CenterTransform != null ? bad.CenterTransform : bad.transform;
                    at = follow.position;
                    return true;
                }
            }

            // Companheiro morto nao tem direcao a evitar.
            Vector3 toMate = Vector3.zero;
            if (who != null && U.Alive(who))
            {
                toMate = who.transform.position - from;
                toMate.y = 0f;
            }
            // Up to six points 7 to 14 m away are tried, and one failed PointAround ends the
            // search. A teammate within 1 m horizontally gives no direction, so no point is
            // rejected for its angle.
            for (int i = 0; i < 6; i++)
            {
                Vector3 p;
                if (!Horror.PointAround(from, 7f, 14f, true, out p)) return false;
                Vector3 d = p - from;
                d.y = 0f;
                // Na ultima tentativa aceita qualquer ponto: nao deixa a chamada
                // morrer so por cair na direcao do companheiro.
                if (i < 5 && toMate.sqrMagnitude > 1f && Vector3.Angle(d, toMate) < 70f) continue;
                // Raised 1.3 m above the ground point; Leave subtracts the same amount to put
                // footsteps back on the floor.
                at = p + Vector3.up * 1.3f;
                return true;
            }
            return false;
        }

        private static void TryCall(PlayerAvatar me, float now)
        {
            // Set first, so every early return below retries in 8 s.
            nextCall = now + 8f;
            // Cap is 2 plus rounded intensity: 0.25 gives 2, 1 gives 3, 2 gives 4; once reached,
            // calls stop until the next OnLive.
            int cap = 2 + Mathf.RoundToInt(Mathf.Clamp(Cfg.I, 0.25f, 2f));
            if (calls >= cap) { nextCall = float.MaxValue; return; }
            if (Night.LiveTime < 60f) return;
            if (U.InTruck(me)) return;
            if (now - Horror.LastEvent < 10f || Horror.Threat > 0.6f || Horror.Paranoia < 25f) return;
            if (Whisper.Busy) return;
            if (MateDist(me) < 13f) return;

            Vector3 from = me.transform.position;
            Vector3 eye = U.Eye(me);

            List<PlayerAvatar> players = U.Players;
            if (players == null) return;
            cand.Clear();
            candW.Clear();
            for (int i = 0; i < players.Count; i++)
            {
                PlayerAvatar p = players[i];
                if (p == null || p == me) continue;
                int actor = Actor(p);
                if (actor <= 0) continue;
                bool dead = !U.Alive(p);
                // Living teammates qualify only when at least 16 m away, not in clear view and
                // silent; dead ones always qualify.
                if (!dead)
                {
                    float d = Vector3.Distance(p.transform.position, from);
                    if (d < 16f) continue;
                    if (U.Clear(eye, U.Eye(p))) continue;
                    if (Hearing.Loudness(p) > 0.01f) continue;
                }
                // A recorded voice triples the weight and death doubles it, so a dead teammate
                // with a recording weighs 6 against 1.
                float w = Voices.Has(actor) ? 3f : 1f;
                if (dead) w *= 2f;
                cand.Add(p);
                candW.Add(w);
            }
            if (cand.Count == 0) return;
            PlayerAvatar who = PickWeighted();

            Vector3 at;
            Transform follow;
            if (!Where(me, who, out at, out follow)) return;

            int whoActor = Actor(who);
            bool done = false;
            float len = 1.5f;
            Voices.Clip clip = Voices.Take(whoActor);
            if (clip != null)
            {
                // as vezes um pouco mais grave
                float illPitch = U.Chance(0.15f) ? U.Rand(0.86f, 0.93f) : 1f;
                done = PlayClip(clip, at, follow, U.Rand(0.85f, 1f), illPitch, Voices.GroupOf(whoActor));
                // len feeds the footstep delay: a 2 s clip at pitch 0.9 gives about 2.22 s.
                if (done && clip.Audio != null) len = clip.Audio.length / illPitch;
            }
            if (!done)
            {
                done = SpeakAsMate(CallLine(me), at, follow);
            }
            if (!done) return;

            calls++;
            float gap = K;
            // A larger divisor shortens the wait, so the Whispers modifier makes calls come more
            // often.
            if (Night.Mod == NightMod.Whispers) gap *= 1.4f;
            nextCall = now + U.Rand(80f, 150f) / gap;
            Bump(8f);

            // As vezes, depois da voz, passos se afastam de onde ela veio.
            if (follow == null && U.Chance(0.4f) && Runner.I != null)
                Runner.I.StartCoroutine(Leave(at - Vector3.up * 1.3f, len));
        }

        private static IEnumerator Leave(Vector3 at, float delay)
        {
            // Waits out the voice plus up to a second more, and the local player is read again
            // after the wait.
            yield return new WaitForSeconds(delay + U.Rand(0.4f, 1f));
            PlayerAvatar me = U.Local;
            if (me == null || Materials.Instance == null) yield break;
            Vector3 away = at - me.transform.position;
            away.y = 0f;
            // A player standing on the spot falls back to forward, since a zero vector cannot be
            // normalized.
            if (away.sqrMagnitude < 0.01f) away = Vector3.forward;
            away.Normalize();
            // Os passos alternam de lado, pra nao parecer linha reta.
            Vector3 side = Vector3.Cross(Vector3.up, away);
            // Four to six steps, 0.8 m apart along the away direction, each pushed 0.18 m to
            // alternating sides.
            int steps = Random.Range(4, 7);
            for (int i = 0; i < steps; i++)
            {
                // The walk stops as soon as Active turns false.
                if (!Active) yield break;
                Vector3 foot = at + away * (0.8f * i) + side * (i % 2 == 0 ? 0.18f : -0.18f);
                Vector3 nav;
                if (U.NavPoint(foot, 1.5f, out nav)) foot = nav;   // nada de pisada no ar
                try
                {
                    Materials.Instance.Impulse(foot + Vector3.up * 0.4f, Vector3.down,
                        Materials.SoundType.Medium, true, false,
                        new Materials.MaterialTrigger(), Materials.HostType.OtherPlayer);
                }
                catch { }
                yield return new WaitForSeconds(U.Rand(0.38f, 0.5f));
            }
        }

        // ---- grupos ----

        private static float nextGroup = float.MaxValue;

        private static void TryGroup(float now)
        {
            // A retry in 10 s unless a gate below sets another time; the night allows two groups
            // at intensity 1.5 or more, otherwise one.
            nextGroup = now + 10f;
            int max = Cfg.I >= 1.5f ? 2 : 1;
            if (groups >= max) { nextGroup = float.MaxValue; return; }
            if (Night.LiveTime < 90f || Pacing.Mercy) return;
            if (Pacing.Phase == Phase.Relax) return;

            List<PlayerAvatar> players = U.Players;
            if (players == null) return;
            int alive = 0;
            Vector3 sum = Vector3.zero;
            cand.Clear();
            // Counts every living player but averages only those outside the truck. At least two
            // must be alive and one outside.
            for (int i = 0; i < players.Count; i++)
            {
                PlayerAvatar p = players[i];
                if (!U.Alive(p)) continue;
                alive++;
                if (U.InTruck(p)) continue;
                cand.Add(p);
                sum += p.transform.position;
            }
            if (alive < 2 || cand.Count == 0) return;
            Vector3 center = sum / cand.Count;

            Vector3 at = Vector3.zero;
            bool ok = false;
            // Four tries for a point 9 to 20 m from that centre that fails the visibility check;
            // without one the event waits for the next retry.
            for (int i = 0; i < 4 && !ok; i++)
            {
                Vector3 p;
                if (!Horror.PointAround(center, 9f, 20f, true, out p)) continue;
                if (U.VisibleToAnyPlayer(p + Vector3.up * 1.2f, 30f)) continue;
                at = p;
                ok = true;
            }
            if (!ok) return;

            // 0 = nome chamado de longe, 1 = luzes piscando e estrondo, 2 = batidas
            int kind = Random.Range(0, 3);
            PlayerAvatar who = cand[Random.Range(0, cand.Count)];
            int seed = Random.Range(1, int.MaxValue);
            // Payload layout read by OnGroup: [0] tag 1, [1] kind, [2..4] position, [5] actor, [6]
            // night seed, [7] random seed. Change both sides together. A failed send is not
            // counted.
            if (!Net.Send(new object[] { 1, kind, at.x, at.y, at.z, Actor(who), Night.Seed, seed })) return;
            groups++;
            // This wait is not divided by K.
            nextGroup = now + U.Rand(160f, 260f);
        }

        internal static void OnGroup(object[] d)
        {
            if (!Horror.Active || d == null || d.Length < 8 || Runner.I == null) return;
            // A wrong tag or a payload carrying another night's seed is dropped.
            if (ToInt(d[0]) != 1 || ToInt(d[6]) != Night.Seed) return;
            int kind = ToInt(d[1]);
            Vector3 at = new Vector3(ToFloat(d[2]), ToFloat(d[3]), ToFloat(d[4]));
            // Every receiver seeds the same generator. NameCall, Shared and Knocks must draw from
            // it in the same order and count, or timings and pitches drift apart between players.
            System.Random rng = new System.Random(ToInt(d[7]));

            PlayerAvatar me = U.Local;
            PlayerAvatar who = ByActor(ToInt(d[5]));
            bool isMe = who != null && who == me;

            switch (kind)
            {
                case 0:
                {
                    string nm = Clean(who);
                    // A name that Clean rejects falls back to knocks, so kind 0 still produces a
                    // sound.
                    if (nm != null) Runner.I.StartCoroutine(NameCall(nm, at, rng, isMe));
                    else Runner.I.StartCoroutine(Knocks(at, rng));
                    break;
                }
                case 1:
                    Shared(at, rng, me);
                    break;
                default:
                    Runner.I.StartCoroutine(Knocks(at, rng));
                    break;
            }
            // The called player gets 14 paranoia and everyone else 6; dead players get none.
            if (me != null && U.Alive(me)) Bump(isMe ? 14f : 6f);
        }

        private static IEnumerator NameCall(string name, Vector3 at, System.Random rng, bool isMe)
        {
            yield return new WaitForSeconds(0.2f);
            if (!Horror.Active) yield break;
            // Voz grave.
            int freq = 62 + rng.Next(0, 18);
            Vector3 voiceAt = at + Vector3.up * 1.3f;
            Speak3D(name, voiceAt, null, freq, SpeechSynth.VoicingSource.natural, 1f, 40f, 19, 55);
            if (isMe) LightFx.FlashlightFlicker(0.6f);
            // The repeat comes 2.3 to 2.9 s later, and Horror.Active is checked again after each
            // wait.
            yield return new WaitForSeconds(2.3f + (float)rng.NextDouble() * 0.6f);
            if (!Horror.Active) yield break;
            // O mesmo nome outra vez, mais lento e mais baixo de tom.
            Speak3D(name + "...", voiceAt, null, freq - 8, SpeechSynth.VoicingSource.impulse, 1f, 34f, 22, 70);
        }

        private static void Shared(Vector3 at, System.Random rng, PlayerAvatar me)
        {
            // Lasts 3.2 to 5.2 s. Gentle mode halves the flicker and passes false in place of the
            // stronger option.
            float dur = 3.2f + (float)rng.NextDouble() * 2f;
            bool gentle = Cfg.Gentle;
            LightFx.FlickerAround(at, 28f, gentle ? dur * 0.5f : dur, !gentle, 40, true);
            if (me != null && Vector3.Distance(me.transform.position, at) < 28f)
                LightFx.FlashlightFlicker(Mathf.Min(dur, 2.5f));
            Sfx.Play3D(Sfx.Boom, at + Vector3.up, 0.6f * Vol, 0.65f + 0.1f * (float)rng.NextDouble(), 1.6f);
        }

        // Batidas no portao mais proximo do ponto (ou no proprio ponto, sem
        // portao): 3 ou 4, espacadas, e mais uma depois de um silencio.
        private static IEnumerator Knocks(Vector3 at, System.Random rng)
        {
            Vector3 src = at;
            PhysGrabHinge d = Doors.Nearest(at, 0f, 9f);
            if (d != null) src = d.transform.position;
            src += Vector3.up * 1.2f;

            // 3 or 4 knocks, 0.5 to 0.65 s apart, each pitched 0.75 to 0.85.
            int knocks = 3 + rng.Next(0, 2);
            for (int i = 0; i < knocks; i++)
            {
                if (!Horror.Active) yield break;
                Sfx.Play3D(Sfx.Knock, src, 0.95f * Vol, 0.75f + 0.1f * (float)rng.NextDouble(), 1.6f);
                yield return new WaitForSeconds(0.5f + 0.15f * (float)rng.NextDouble());
            }
            // Um ultimo toque, mais grave, depois do silencio.
            yield return new WaitForSeconds(1.4f);
            if (!Horror.Active) yield break;
            // The last knock's pitch of 0.7 is below the earlier range, and its volume is clamped
            // to 1.
            Sfx.Play3D(Sfx.Knock, src, Mathf.Clamp01(Vol), 0.7f, 1.6f);
        }
    }
}
