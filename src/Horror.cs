/*
 * Runs the local player's horror layer every frame. Tick turns nearby enemies into Threat and
 * loneliness, darkness and threat into Paranoia, then uses both to drive a looping heartbeat, a
 * red vignette and the delay before the next scare. When that delay ends and CanFire allows it,
 * Fire draws a weighted event and DoEvent plays it as sound, lights, camera effects or doors.
 * Coroutines started on Runner.I stage timed sequences for arrival, extractions and blackouts, and
 * each step goes through Step so it is dropped once Active turns false. All state is static and
 * shared, and Reset and OnLive must bracket each shift.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Photon.Pun;
using Photon.Realtime;

namespace NoiteProfunda;

// Director de terror local: escala conforme o jogador fica sozinho e no escuro
// (paranoia) e conforme inimigos estão perto (ameaça), e de tempos em tempos
// sorteia um susto.
internal static class Horror
{
    internal static float Paranoia;       // 0..100
    internal static float Threat;         // 0..1, inimigo visível perto
    /// <summary>
    /// Time at which the next scare is drawn. The float.MaxValue set by Reset keeps Tick from
    /// reaching it until OnLive schedules one.
    /// </summary>
    private static float nextEvent;
    /// <summary>
    /// Set by Mark, OnLive and each successful Fire. CanFire requires more than 12 s to have passed
    /// since this value.
    /// </summary>
    private static float lastEventTime;
    /// <summary>
    /// These throttle timestamps start at 0, so the first active Tick runs every sampler at once.
    /// </summary>
    private static float nextThreat;
    private static float nextProx;
    private static float nextParanoia;
    private static float nextVignette;
    /// <summary>
    /// -1 means there is no baseline yet: WatchExtractions stores the current count on its first
    /// call instead of reacting to it.
    /// </summary>
    private static int lastExtractions = -1;
    /// <summary>
    /// One-shot flag for the all-extractions sequence, cleared only by Reset.
    /// </summary>
    private static bool allDoneSeen;
    /// <summary>
    /// Created lazily by Heartbeat on Plugin.Host and kept for the rest of the session. Reset only
    /// silences it.
    /// </summary>
    private static AudioSource heart;
    /// <summary>
    /// The volume actually applied, ramped toward a target at a limited rate so the heartbeat fades
    /// in and out instead of snapping.
    /// </summary>
    private static float heartVol;

    internal static bool Active => Night.Live && Cfg.AtmosOn;
    internal static float LastEvent => lastEventTime;

    internal static void Mark() => lastEventTime = Time.time;

    internal static void Reset()
    {
        Paranoia = 0f;
        Threat = 0f;
        nextEvent = float.MaxValue;   // sem expediente, o relógio não conta
        lastExtractions = -1;
        allDoneSeen = false;
        heartVol = 0f;
        if (heart != null) heart.volume = 0f;
    }

    // O expediente acendeu.
    internal static void OnLive()
    {
        Paranoia = 8f;                            // entrada: já há medo no corpo
        nextEvent = Time.time + U.Rand(28f, 45f); // e ele vai estourar logo
        // Counting from now means CanFire's 12 s spacing also starts with the shift.
        lastEventTime = Time.time;
        // Arrival starts only if atmosphere is on at this moment, and each of its steps re-checks
        // Active when it runs.
        if (Cfg.AtmosOn && Runner.I != null)
            Runner.I.StartCoroutine(Arrival());
    }

    // Chegada: o aviso pesado, o "contract briefing" e o primeiro sopro.
    static IEnumerator Arrival()
    {
        // Timeline: the title card at 1.4 s and the hint at 5.6 s; on the first night the welcome
        // comes at 14.6 s and a creature sound at 20.6 s, and under Whispers a whisper comes at
        // 15.6 s.
        yield return new WaitForSeconds(1.4f);
        Step(() =>
        {   // o título já é o briefing: modificador completo no subtítulo
            var mf = Txt.MissionFont;
            string title = Night.Title(mf);
            string line  = Night.ModName(mf);
            if (!string.IsNullOrEmpty(line)) title += "  ·  " + line;
            SemiFunc.UIFocusText(title, Color.white, Night.ModColor, 3.5f);
            Sfx.Play2D(Sfx.Boom, 0.32f * Vol, 0.9f);
            if (!Cfg.Gentle) LightFx.FlickerAround(LocalPos, 22f, 1.6f, false, 18, sound: true);
            Shake(1.2f, 0.7f);
        });

        yield return new WaitForSeconds(4.2f);
        Step(() =>
        {   // pista de a que veio a noite
            string hint = Night.ModHint(Txt.MissionFont);
            if (!string.IsNullOrEmpty(hint))
                SemiFunc.UIFocusText(hint, new Color(0.75f, 0.75f, 0.75f), Night.ModColor, 3f);
        });

        if (Night.Number <= 1)      // só na primeira: boas-vindas e um som de criatura
        {
            yield return new WaitForSeconds(9f);
            Step(() => Whisper.SayBehind(Loc.Say("say.welcome"), 0.9f));
            yield return new WaitForSeconds(6f);
            // Calling DoEvent directly skips CanFire and leaves lastEv and lastEventTime
            // unchanged, so this sound does not count toward event spacing.
            Step(() => DoEvent(Ev.Creature));
        }
        else if (Night.Mod == NightMod.Whispers)  // Sussurros: o ar já te conta algo
        {
            yield return new WaitForSeconds(10f);
            Step(() => DoEvent(Ev.Whisper));
        }
    }

    // Só roda com o terror ativo; a exceção é reportada em vez de matar a corrotina calada.
    static void Step(System.Action a)
    {
        // Active is read when the step runs, so a sequence begun during the shift silently skips
        // its remaining steps once the shift ends.
        try { if (Active) a(); }
        catch (System.Exception e) { Safe.Report("horror.step", e); }
    }

    static Vector3 LocalPos
    {
        get
        {
            PlayerAvatar me = U.Local;
            // Vector3.zero is returned when there is no local avatar.
            return me != null ? me.transform.position : Vector3.zero;
        }
    }
    /// <summary>
    /// Cfg.I is clamped to 0.5..1.25 before it scales scare volumes.
    /// </summary>
    static float Vol => Mathf.Clamp(Cfg.I, 0.5f, 1.25f);

    // ---------------- loop ----------------
    internal static void Tick()
    {
        // While inactive, only the heartbeat fade runs, and it continues until the heartbeat is
        // silent.
        if (!Active) { FadeHeart(); return; }
        Sfx.HarvestTick();
        var me = U.Local;
        if (me == null) return;
        float t = Time.time;
        bool alive = U.Alive(me);

        // Threat is sampled five times per second.
        if (t >= nextThreat)
        {
            nextThreat = t + 0.2f;
            ComputeThreat(me, alive);
        }
        // Heartbeat runs every frame because its volume ramp uses Time.deltaTime.
        Heartbeat(alive);

        if (t >= nextParanoia)
        {
            // The fixed 0.5 matches the sampling interval, so a late tick still counts as exactly
            // 0.5 s.
            float dt = 0.5f;
            nextParanoia = t + dt;
            UpdateParanoia(me, alive, dt);
        }

        if (alive && t >= nextProx)
        {
            nextProx = t + 0.6f;
            ProximityTells(me);
        }

        // This runs even while dead, so the extraction counter never falls out of step.
        WatchExtractions();

        // o estouro: agenda o próximo e sorteia um evento
        if (alive && t >= nextEvent)
        {
            // Rescheduling happens before the gate, so a blocked scare waits a full new interval
            // instead of retrying next frame.
            ScheduleNext();
            if (CanFire(me)) Fire(me);
        }
    }

    static void ScheduleNext()
    {
        float p = Paranoia / 100f;
        // Example: Paranoia 50 lerps to 49.5 s, and Whispers makes that 29.7 s. With Cfg.I at 1
        // the divisor is 1, and multiplying by U.Rand(0.7f, 1.3f) sets the final delay.
        float wait = Mathf.Lerp(75f, 24f, p);   // paz → medo
        if (Night.Mod == NightMod.Whispers) wait *= 0.6f;
        else if (Night.Mod == NightMod.BloodMoon) wait *= 0.8f;
        // Cfg.I is clamped to 0.25..2 here, so the wait can be anywhere from four times longer to
        // half as long.
        wait /= Mathf.Clamp(Cfg.I, 0.25f, 2f);                // "susto" no config = mais eventos
        nextEvent = Time.time + wait * U.Rand(0.7f, 1.3f);
    }

    // gate e espaçamento natural entre eventos
    static bool CanFire(PlayerAvatar me)
    {
        if (Night.LiveTime < 20f) return false;                        // deixa nascer o expediente
        if (U.InTruck(me) && !U.Chance(0.25f)) return false;           // pacificidade no caminhão
        if (U.Health01(me) < 0.25f) return false;                      // não bate em quem está quase morto
        if (Threat > 0.75f) return false;                              // eles estão em cima, não em volta
        // Strictly more than 12 s must have passed since the last counted event.
        return Time.time - lastEventTime > 12f;
    }

    // ---------------- ameaça (local, qualquer cliente) ----------------
    static void ComputeThreat(PlayerAvatar me, bool alive)
    {
        if (!alive) { Threat = 0f; return; }
        Vector3 eye = U.Eye(me);
        float d = U.NearestEnemyDist(eye, out Enemy ne);
        // Example: an enemy at 9.5 m gives (15 - 9.5) / 11 = 0.5.
        float t = Mathf.Clamp01((15f - d) / 11f);     // 4m=1, 15m=0
        // A null enemy means none was found, and line of sight is tested only when the enemy is in
        // range.
        if (ne != null && t > 0f && !U.Clear(eye, U.EnemyPos(ne)))
            t *= 0.55f;                               // atrás de parede assusta menos
        // Threat moves at most 0.35 per 0.2 s sample, so climbing from 0 to 1 takes three samples,
        // about 0.6 s.
        Threat = Mathf.MoveTowards(Threat, t, 0.35f);
    }

    // ---------------- tensão: coração + vinheta vermelha ----------------
    static void Heartbeat(bool alive)
    {
        // With Vol at 1, Threat 1 targets 0.55 and Threat 0.5 gives 0.5^1.4 ≈ 0.38, times 0.55 ≈
        // 0.21.
        float target = alive ? Mathf.Pow(Threat, 1.4f) * 0.55f * Vol : 0f;
        // Paranoia above 70 sets a floor reaching 0.12 at 100; for example, 85 gives 0.06 even
        // with no enemy near.
        target = Mathf.Max(target, alive ? Mathf.Clamp01((Paranoia - 70f) / 30f) * 0.12f : 0f);
        // At 0.6 per second, reaching the full 0.55 takes about 0.9 s.
        heartVol = Mathf.MoveTowards(heartVol, target, Time.deltaTime * 0.6f);
        if (heartVol <= 0.002f)
        {
            if (heart != null && heart.isPlaying) heart.Stop();
            return;
        }
        if (heart == null)
        {
            // Without Plugin.Host there is nothing to attach to, so the heartbeat stays silent
            // until it exists.
            if (Plugin.Host == null) return;
            heart = Plugin.Host.AddComponent<AudioSource>();
            heart.playOnAwake = false;
            heart.loop = true;
            heart.spatialBlend = 0f;
            heart.clip = Sfx.Heartbeat;
        }
        // The group is assigned whenever it is still unset, so it picks up Sfx.SfxGroup once that
        // is non-null.
        if (heart.outputAudioMixerGroup == null) heart.outputAudioMixerGroup = Sfx.SfxGroup;
        heart.volume = heartVol;
        // Pitch rises from 0.9 at Threat 0 to 1.35 at Threat 1.
        heart.pitch = 0.9f + 0.45f * Threat;
        if (!heart.isPlaying) heart.Play();

        // Above Threat 0.55 the vignette is re-applied every 0.25 s with Plugin.Host as the owner.
        if (Threat > 0.55f && Time.time >= nextVignette && PostProcessing.Instance != null)
        {
            nextVignette = Time.time + 0.25f;
            try
            {
                // The pulse swings between 0 and 1 at 6 rad/s at Threat 0 and at 10 rad/s at
                // Threat 1.
                float pulse = 0.5f + 0.5f * Mathf.Sin(Time.time * (6f + 4f * Threat));
                PostProcessing.Instance.VignetteOverride(
                    new Color(0.28f, 0f, 0f), 0.32f + 0.18f * Threat * pulse, 0.55f, 4f, 1.5f, 0.35f, Plugin.Host, 950);
            }
            catch { }
        }
    }

    static void FadeHeart()
    {
        if (heart == null) return;
        // The fade runs at 1 per second, so a full 0.55 falls silent in about 0.55 s.
        heartVol = Mathf.MoveTowards(heartVol, 0f, Time.deltaTime);
        heart.volume = heartVol;
        if (heartVol <= 0.002f && heart.isPlaying) heart.Stop();
    }

    // ---------------- paranoia: medo da solidão ----------------
    static void UpdateParanoia(PlayerAvatar me, bool alive, float dt)
    {
        // While dead, Paranoia drops 2.5 per tick and never goes below 0.
        if (!alive) { Paranoia = Mathf.Max(0f, Paranoia - 5f * dt); return; }
        float delta = -0.4f;                            // paz decai devagar
        Vector3 p = me.transform.position;
        if (U.InTruck(me))
            delta = -3f;                                // no caminhão relaxa
        else
        {
            var list = U.Players;
            float nearest = 999f;
            if (list != null)
                for (int i = 0; i < list.Count; i++)
                {
                    PlayerAvatar o = list[i];
                    if (o == me || !U.Alive(o)) continue;
                    nearest = Mathf.Min(nearest, Vector3.Distance(p, o.transform.position));
                }
            // Nearest stays 999 when no other living player exists, so a solo player always counts
            // as alone.
            if (nearest > 12f) delta += U.Multi ? 0.9f : 0.5f;   // solidão no medo
            else delta -= 0.8f;                                  // par de olhos alivia
            if (LightFx.IsDark(p)) delta += 0.5f;
            delta += Threat * 3f;                       // inimigo na pista aperta
        }
        // Delta is applied once per 0.5 s tick, since delta × 0.5 × 2 = delta. Alone in the dark
        // in multiplayer with no threat, -0.4 + 0.9 + 0.5 = +1 per tick; near a mate in the light,
        // it is -1.2 per tick.
        Paranoia = Mathf.Clamp(Paranoia + delta * dt * 2f, 0f, 100f);
    }

    // luzes piscam em volta de inimigos próximos
    static void ProximityTells(PlayerAvatar me)
    {
        if (Cfg.Gentle) return;
        var director = EnemyDirector.instance;
        if (director == null) return;
        Vector3 myPos = me.transform.position;
        for (int i = 0; i < director.enemiesSpawned.Count; i++)
        {
            EnemyParent ep = director.enemiesSpawned[i];
            if (ep == null || !ep.Spawned || ep.Enemy == null) continue;
            Vector3 enemyPos = U.EnemyPos(ep.Enemy);
            float d = Vector3.Distance(enemyPos, myPos);
            // Enemies closer than 2 m or farther than 26 m produce no tells.
            if (d > 26f || d < 2f) continue;
            // Each enemy in range has a 30% chance per 0.6 s sample.
            if (!U.Chance(0.3f)) continue;
            LightFx.FlickerAround(enemyPos, 4.5f, U.Rand(0.4f, 0.9f), false, 2, sound: U.Chance(0.5f));
            if (d < 12f && U.Chance(0.25f)) LightFx.FlashlightFlicker(0.35f);
        }
    }

    // ---------------- progresso: extrações ----------------
    static void WatchExtractions()
    {
        var rd = RoundDirector.instance;
        if (rd == null) return;
        int n = rd.extractionPointsCompleted;
        if (lastExtractions < 0) { lastExtractions = n; return; }
        // A jump of several extractions at once triggers only one reaction.
        if (n > lastExtractions)
        {
            lastExtractions = n;
            // Only extractions that leave work remaining react here; the final one is handled
            // below.
            if (!rd.allExtractionPointsCompleted)
            {
                // extração no meio da caçada: às vezes aperta o ritmo
                if (U.IsHost && U.Chance(0.5f)) Pacing.ForcePeak(U.Rand(20f, 30f));
                if (U.Chance(0.45f) && Runner.I != null)
                    Runner.I.StartCoroutine(TheyHeard());
            }
        }
        if (rd.allExtractionPointsCompleted && !allDoneSeen)
        {
            allDoneSeen = true;
            if (U.IsHost) Pacing.ForcePeak(U.Rand(35f, 50f));
            if (Runner.I != null) Runner.I.StartCoroutine(FinalRun());
        }
    }

    static IEnumerator TheyHeard()
    {
        yield return new WaitForSeconds(U.Rand(2f, 4f));
        Step(() =>
        {
            Sfx.Play2D(Sfx.Boom, 0.38f * Vol, 0.8f);
            Shake(1.6f, 0.8f);
            SemiFunc.UIFocusText(Loc.Ui("focus.heard", Txt.MissionFont),
                new Color(0.8f, 0.8f, 0.8f), new Color(0.85f, 0.1f, 0.1f), 2.5f);
            // This step adds 15 Paranoia, capped at 100.
            Paranoia = Mathf.Min(100f, Paranoia + 15f);
        });
    }

    static IEnumerator FinalRun()
    {
        yield return new WaitForSeconds(2.5f);
        Step(() =>
        {
            SemiFunc.UIFocusText(Loc.Ui("focus.run", Txt.MissionFont), Color.white,
                new Color(0.9f, 0.05f, 0.05f), 2.5f);
            Sfx.Play2D(Sfx.Boom, 0.45f * Vol, 0.7f);
            Shake(2f, 1f);
        });
        yield return new WaitForSeconds(7f);
        Step(() => { if (U.Chance(0.6f)) Whisper.SayBehind(Loc.Say("say.cantleave"), 1f); });
    }

    // gancho: o jogador local virou alvo de caça
    internal static void NotifyHunted(PlayerAvatar target)
    {
        // Only hunts aimed at the local player count.
        if (!Active || target == null || target != U.Local) return;
        Paranoia = Mathf.Min(100f, Paranoia + 8f);
        if (U.Chance(0.5f)) LightFx.FlashlightFlicker(0.5f);
    }

    // gancho: mímico soltou o "scream" (MimicScream.Scream)
    internal static void MimicScare(Vector3 pos)
    {
        if (!Active) return;
        var me = U.Local;
        // The scare is ignored more than 10 m from the local player.
        if (me == null || Vector3.Distance(me.transform.position, pos) > 10f) return;
        Shake(3f, 0.6f);
        try { if (CameraGlitch.Instance != null) CameraGlitch.Instance.PlayShort(); } catch { }
        Paranoia = Mathf.Min(100f, Paranoia + 20f);
    }

    static void Shake(float strength, float time)
    {
        try
        {
            var gd = GameDirector.instance;
            if (gd != null && gd.CameraShake != null)
                gd.CameraShake.Shake(strength * Mathf.Clamp(Cfg.I, 0.5f, 1.3f), time);
        }
        catch { }
    }

    // ---------------- sorteio de evento ----------------
    enum Ev { Steps, Creature, Flicker, Blackout, Whisper, Phantom, Knock,
              Breath, Glitch, Boom, Door, Scrape }
    /// <summary>
    /// Starting at Glitch means the first draw of a session damps Glitch.
    /// </summary>
    static Ev lastEv = Ev.Glitch;
    /// <summary>
    /// Both lists are cleared and refilled on every Fire, and Add keeps bag and bagW index-aligned.
    /// </summary>
    static readonly List<Ev> bag = new List<Ev>();
    static readonly List<float> bagW = new List<float>();

    static void Fire(PlayerAvatar me)
    {
        bag.Clear(); bagW.Clear();
        float p = Paranoia / 100f;
        bool multi = U.Multi;
        Add(Ev.Steps, 3f);
        if (Sfx.CreatureCount > 0) Add(Ev.Creature, 2.6f);
        Add(Ev.Flicker, Cfg.Gentle ? 1.2f : 3f);
        if (p > 0.25f) Add(Ev.Blackout, Cfg.Gentle ? 0.4f : 1.3f);
        Add(Ev.Whisper, Night.Mod == NightMod.Whispers ? 4f : 1.8f);
        if (Night.LiveTime > 60f && p > 0.2f) Add(Ev.Phantom, 1.6f);
        Add(Ev.Knock, 1.4f);
        Add(Ev.Breath, p > 0.4f ? 1.4f : 0.6f);
        Add(Ev.Glitch, Cfg.Gentle ? 0.3f : 0.9f);
        Add(Ev.Boom, 0.9f);
        if (U.IsHost) Add(Ev.Door, 1.4f);
        Add(Ev.Scrape, 1f);
        // With a living mate within 6 m, Steps drops to 40% of its weight and Breath to 30%.
        if (multi && NearestMate(me) < 6f) { Scale(Ev.Steps, 0.4f); Scale(Ev.Breath, 0.3f); }
        Scale(lastEv, 0.15f);   // quase nunca repete o mesmo sustinho seguido
        float tot = 0f;
        for (int i = 0; i < bagW.Count; i++) tot += bagW[i];
        // roll falls somewhere in 0..tot, and the loop subtracts each weight until roll lands
        // inside one event's slice.
        float roll = Random.value * tot;
        // Steps is always added first, so it is the pick if rounding leaves roll past every slice.
        Ev pick = bag[0];
        for (int i = 0; i < bag.Count; i++)
        {
            if (roll < bagW[i]) { pick = bag[i]; break; }
            roll -= bagW[i];
        }
        // Only an effective event updates lastEv and lastEventTime and adds 6 Paranoia. After a
        // failed draw, the next scheduled draw is not held back by spacing.
        if (DoEvent(pick))
        {
            lastEv = pick;
            lastEventTime = Time.time;
            Paranoia = Mathf.Min(100f, Paranoia + 6f);
        }
    }

    static void Add(Ev e, float w) { bag.Add(e); bagW.Add(w); }
    static void Scale(Ev e, float k)
    {
        for (int i = 0; i < bag.Count; i++) if (bag[i] == e) bagW[i] *= k;
    }
    static float NearestMate(PlayerAvatar me)
    {
        // Returns 999 when there are no other living players, the same sentinel UpdateParanoia
        // uses.
        float best = 999f;
        var list = U.Players;
        if (list == null) return best;
        for (int i = 0; i < list.Count; i++)
        {
            PlayerAvatar o = list[i];
            if (o == me || !U.Alive(o)) continue;
            best = Mathf.Min(best, Vector3.Distance(me.transform.position, o.transform.position));
        }
        return best;
    }

    // devolve false se o evento saiu "sem efeito" (spawn inválido, sem câmera)
    static bool DoEvent(Ev e)
    {
        var me = U.Local;
        Camera cam = U.Cam;
        if (me == null || cam == null) return false;
        Vector3 at = me.transform.position;
        switch (e)
        {
            case Ev.Steps:
                if (Runner.I == null) return false;
                Runner.I.StartCoroutine(Steps());
                return true;
            case Ev.Creature:
            {
                AudioClip c = Sfx.RandomCreature();
                if (c == null) return false;
                // A real enemy within 11 m vetoes the fake creature sound.
                if (U.NearestEnemyDist(at, out _) < 11f) return false;   // ali já tem medo de verdade
                // The sound source is placed 9 to 16 m away, out of sight if possible.
                if (!PointAround(at, 9f, 16f, true, out Vector3 pos)) return false;
                Sfx.Play3D(c, pos + Vector3.up, U.Rand(0.45f, 0.75f) * Vol, U.Rand(0.85f, 1.05f));
                return true;
            }
            case Ev.Flicker:
            {
                int n = LightFx.FlickerAround(at, 10f, U.Rand(1.1f, 2.6f), false, 10, sound: true);
                if (U.Chance(0.5f)) LightFx.FlashlightFlicker(U.Rand(0.6f, 1.4f));
                // This counts as a success half the time even when no light flickered.
                return n > 0 || U.Chance(0.5f);
            }
            case Ev.Blackout:
            {
                int n = LightFx.FlickerAround(at, 17f, U.Rand(5f, 8f), true, 24, sound: true);
                LightFx.FlashlightFlicker(U.Rand(1.2f, 2f));
                // The flashlight has already flickered even when this returns false.
                if (n == 0) return false;
                if (Runner.I != null) Runner.I.StartCoroutine(AfterBlackout());
                return true;
            }
            case Ev.Whisper: return Whisper.SayBehind(WhisperLine(me), U.Rand(0.7f, 1f));
            case Ev.Phantom: return Phantom.TrySpawn();
            case Ev.Knock:
            {
                // porta de verdade quando tem uma ali: a batida sai da porta
                Vector3 src;
                // A door 3 to 14 m away is the knock source; otherwise a point 5 to 11 m away is
                // tried.
                PhysGrabHinge door = Doors.Nearest(at, 3f, 14f);
                if (door != null) src = door.transform.position;
                else if (!PointAround(at, 5f, 11f, true, out src)) return false;
                Sfx.Play3D(Sfx.Knock, src + Vector3.up * 1.2f, 0.75f * Vol, U.Rand(0.8f, 1.05f));
                return true;
            }
            case Ev.Breath:
            {
                // atrás, quase no ouvido: lado aleatório só de atrás
                Vector3 fwd = Flat(cam.transform.forward);
                // The flattened forward keeps the source at eye height, 0.7 m behind and up to 0.3
                // m to either side.
                Vector3 src = U.Eye(me) - fwd * 0.7f + cam.transform.right * U.Rand(-0.3f, 0.3f);
                Sfx.Play3D(Sfx.Breath, src, 0.4f * Vol, U.Rand(0.85f, 1.05f), 0.5f);
                return true;
            }
            case Ev.Glitch:
            {
                try { if (CameraGlitch.Instance != null) CameraGlitch.Instance.PlayTiny(); } catch { }
                Sfx.Play2D(Sfx.Static, 0.18f * Vol, U.Rand(0.8f, 1.2f));
                return true;
            }
            case Ev.Boom:
                Sfx.Play2D(Sfx.Boom, 0.3f * Vol, U.Rand(0.7f, 1f));
                Shake(1f, 0.9f);
                return true;
            // Door is only in the bag on the host.
            case Ev.Door: return Doors.Disturb(at);
            case Ev.Scrape:
            {
                // risco pesado pelo chão, de lado: "algo anda do seu lado e te segue"
                if (!PointAround(at, 6f, 13f, true, out Vector3 pos)) return false;
                Sfx.Play3D(Sfx.Scrape, pos + Vector3.up * 0.3f, 0.55f * Vol, U.Rand(0.7f, 1f));
                return true;
            }
        }
        return false;
    }

    static string WhisperLine(PlayerAvatar me)
    {
        // 30%: um sussurro sai com o próprio nome
        string nm = null;
        try { nm = me.playerName; } catch { }
        if (!string.IsNullOrEmpty(nm) && U.Chance(0.3f))
        {
            // Long names are cut to 16 characters before "..." is appended.
            if (nm.Length > 16) nm = nm.Substring(0, 16);
            return nm + "...";
        }
        return Loc.SayAny(Strings.WhisperKeys);
    }

    // segundo estalo logo após apagar: o jogador pensa "bug de luz" e, quando a
    // luz volta, alguém está perto.
    static IEnumerator AfterBlackout()
    {
        yield return new WaitForSeconds(U.Rand(1.2f, 2.2f));
        // The follow-up goes through Step, so its result is discarded and lastEv is not updated.
        Step(() => DoEvent(U.Chance(0.5f) ? Ev.Breath : Ev.Knock));
    }

    // passos vindo de trás num ritmo lento, aproximando e parando perto.
    static IEnumerator Steps()
    {
        PlayerAvatar me = U.Local;
        Camera cam = U.Cam;
        // Materials.Instance is checked only here, before the loop.
        if (me == null || cam == null || Materials.Instance == null) yield break;
        Vector3 back = -Flat(cam.transform.forward);
        // This guards against a degenerate direction.
        if (back.sqrMagnitude < 0.01f) back = Vector3.back;
        // The yaw is rotated by up to ±35°, so the steps do not always come from dead behind.
        back = Quaternion.Euler(0f, U.Rand(-35f, 35f), 0f) * back.normalized;
        // The int overload excludes the upper bound, so 4 to 7 steps are played.
        int count = Random.Range(4, 8);
        float startDist = U.Rand(7f, 9f), endDist = U.Rand(2.8f, 4f);
        Vector3 side = Vector3.Cross(Vector3.up, back);
        for (int i = 0; i < count; i++)
        {
            if (!Active) yield break;
            me = U.Local;
            if (me == null) yield break;
            float k = count <= 1 ? 1f : (float)i / (count - 1);
            // Example: 5 steps from 8 m to 3 m land at 8, 6.75, 5.5, 4.25 and 3 m.
            float d = Mathf.Lerp(startDist, endDist, k);
            // The position is re-read every step, so the trail follows a moving player, and the
            // ±0.18 offset alternates like left and right feet.
            Vector3 p = me.transform.position + back * d + side * (i % 2 == 0 ? 0.18f : -0.18f);
            // The point snaps to the NavMesh within 1.5 m when possible; otherwise the raw point
            // is used.
            if (U.NavPoint(p, 1.5f, out Vector3 fix)) p = fix;
            Step(() =>
                Materials.Instance.Impulse(p + Vector3.up * 0.4f, Vector3.down,
                    Materials.SoundType.Medium, true, false, new Materials.MaterialTrigger(), Materials.HostType.OtherPlayer));
            yield return new WaitForSeconds(U.Rand(0.42f, 0.55f));
        }
    }

    static Vector3 Flat(Vector3 v)
    {
        v.y = 0f;
        // Forward is the fallback when the camera looks straight up or down.
        return v.sqrMagnitude > 0.0001f ? v.normalized : Vector3.forward;
    }

    // ponto em volta no NavMesh (todas as áreas), preferindo fora da linha de visão
    internal static bool PointAround(Vector3 center, float minD, float maxD, bool preferHidden, out Vector3 result)
    {
        result = center;
        // The eye sits 1.5 m above center for the line-of-sight test.
        Vector3 eye = center + Vector3.up * 1.5f;
        Vector3 fallback = Vector3.zero;
        bool hasFallback = false;
        for (int i = 0; i < 10; i++)
        {
            Vector2 dir = Random.insideUnitCircle.normalized * U.Rand(minD, maxD);
            // The NavMesh is sampled within 3 m, and hits more than 4 m above or below center are
            // rejected.
            if (NavMesh.SamplePosition(center + new Vector3(dir.x, 0f, dir.y), out NavMeshHit hit, 3f, NavMesh.AllAreas)
                && Mathf.Abs(hit.position.y - center.y) <= 4f)
            {
                // A hidden hit is returned at once, while the first visible hit is kept as a
                // fallback; with preferHidden false, the first valid hit is returned.
                if (!preferHidden || !U.Clear(eye, hit.position + Vector3.up)) { result = hit.position; return true; }
                if (!hasFallback) { fallback = hit.position; hasFallback = true; }
            }
        }
        if (hasFallback) { result = fallback; return true; }
        // After 10 misses this returns false with result left at center.
        return false;
    }
}
