/*
 * Changes enemy behaviour through Harmony patches that call into the static Hunter class. Apart
 * from ExtraEnemies, every entry point does nothing unless Active holds, which requires the host.
 * Each enemy gets a Brain, created lazily from its instance ID and Night.Seed, so its speed,
 * vision and persistence rolls repeat for the same enemy and seed. The vision patch writes
 * sightings into that Brain. Tick runs separately timed passes: vision scaling and revisits,
 * isolation hunts, sprint and loot noise, stealth, and cleanup. Reset clears all tracked state,
 * and OnLive rearms the isolation, greed and stealth timers.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace NoiteProfunda;

// La creatura tiene memoria y reglas propias:
//   - Vigilancia: cada enemigo guarda donde te vio y su velocidad.
//   - Infestacion: al llegar a un nivel entran criaturas extra del pool vanilla.
//   - Caza de aislados: quien se separa del grupo tiene mas chance de ser olfateado.
//   - Memoria: donde te perdio de vista puede volver mas tarde.
//   - Sigilo: quieto en la oscuridad hasta el suelo te vuelves casi invisible.
//
// Todo depende de Night.Live y se apaga solo.
internal static class Hunter
{
	/// <summary>
	/// Keyed by Enemy instance ID. Cleanup drops entries whose enemy has been destroyed every 10
	/// seconds, and Reset empties the whole map.
	/// </summary>
	private static readonly Dictionary<int, Brain> brains = new Dictionary<int, Brain>();
	/// <summary>
	/// Caches each navmesh agent's Enemy component, so SpeedFactor calls GetComponent once per
	/// agent. A null result is cached as well, so that agent keeps a factor of 1. Only Reset clears
	/// this map.
	/// </summary>
	private static readonly Dictionary<int, Enemy> agentOwner = new Dictionary<int, Enemy>();
	/// <summary>
	/// Player position from the previous Stealth pass, keyed by player instance ID. Stealth uses it
	/// to measure movement speed.
	/// </summary>
	private static readonly Dictionary<int, Vector3> lastPos = new Dictionary<int, Vector3>();
	/// <summary>
	/// Seconds each player has stayed still, low and quiet. Any break resets it to 0.
	/// </summary>
	private static readonly Dictionary<int, float> stillTime = new Dictionary<int, float>();
	/// <summary>
	/// Reusable buffer so Cleanup never removes from brains while iterating over it.
	/// </summary>
	private static readonly List<int> deadKeys = new List<int>();

	/// <summary>
	/// Due times in Time.time seconds. The ones Reset leaves at 0 run on the first Tick.
	/// </summary>
	private static float nextScan, nextIsolation, nextSprint, nextStealth, lastStealth, nextGreed, nextCleanup;

	/// <summary>
	/// Also gates SpeedFactor and InvestigateMul, so on clients both return 1.
	/// </summary>
	internal static bool Active => Night.Live && Cfg.CreaturesOn && U.IsHost;

	internal static void Reset()
	{
		brains.Clear();
		agentOwner.Clear();
		lastPos.Clear();
		stillTime.Clear();
		// El primer corte tarda lo suyo en llegar.
		nextIsolation = Time.time + 60f;
	}

	internal static void OnLive()
	{
		// Replaces the fixed 60 s delay set in Reset with a roll of 45 to 75 s.
		nextIsolation = Time.time + U.Rand(45f, 75f);
		nextGreed = Time.time + 20f;      // las de Codicia que traen algo no llegan antes
		// Without this, the first Stealth dt would span the time since some older pass.
		lastStealth = Time.time;
	}

	/// <summary>
	/// Seeding with id XOR Night.Seed fixes the rolls per enemy. Values are drawn in the order
	/// Speed, VisionMul, Persistence, so reordering the initializer changes every enemy. Example:
	/// NextDouble 0.5 gives Speed 1.01.
	/// </summary>
	internal static Brain BrainOf(Enemy e)
	{
		if (e == null) return null;
		int id = e.GetInstanceID();
		if (!brains.TryGetValue(id, out Brain b))
		{
			System.Random r = new System.Random(id ^ Night.Seed);
			b = new Brain
			{
				E = e,
				Speed = Lerp(0.93f, 1.09f, r.NextDouble()),
				VisionMul = Lerp(0.92f, 1.18f, r.NextDouble()),
				Persistence = Lerp(0.45f, 0.95f, r.NextDouble()),
			};
			brains[id] = b;
		}
		return b;
	}

	/// <summary>
	/// Unclamped. With t from NextDouble in [0,1), the result stays between a and b.
	/// </summary>
	static float Lerp(float a, float b, double t) => a + (b - a) * (float)t;

	/// <summary>
	/// Multiplied with the Brain's VisionMul in Scan; the product is then clamped to 0.8 to 1.3.
	/// </summary>
	static float ModVision
	{
		get
		{
			switch (Night.Mod)
			{
				case NightMod.Blackout: return 0.85f;
				case NightMod.Fog: return 0.88f;
				case NightMod.Hunt: return 1.08f;       // lobos cazando
				default: return 1f;
			}
		}
	}

	// ---------------------------------------------------------------- velocidad

	internal static float SpeedFactor(EnemyNavMeshAgent agent)
	{
		// 1 means the game's speed passes through unchanged.
		if (!Active || agent == null) return 1f;

		int id = agent.GetInstanceID();
		if (!agentOwner.TryGetValue(id, out Enemy e))
		{
			e = agent.GetComponent<Enemy>();
			agentOwner[id] = e;
		}
		if (e == null) return 1f;

		Brain b = BrainOf(e);
		float f = b.Speed;
		// Within 2.5 s of a sighting, speed scales with Aggression clamped to 0.92 to 1.12.
		// Otherwise Mercy slows it by 8%. Example: Speed 1.05 at Aggression 1.3 gives 1.05 × 1.12
		// = 1.176.
		if (Time.time - b.LastSeenTime < 2.5f)
			f *= Mathf.Clamp(Pacing.Aggression, 0.92f, 1.12f);
		else if (Pacing.Mercy)
			f *= 0.92f;

		// Speed alone lies in 0.93 to 1.09, so only the pacing factors can approach this clamp.
		// Example: 0.93 × 0.92 = 0.856.
		return Mathf.Clamp(f, 0.85f, 1.2f);
	}

	// El radio de lo que oyen crece con la agresión.
	internal static float InvestigateMul()
	{
		// Applied to every SetInvestigate radius through P_SetInvestigate, including the calls
		// Hunter makes itself.
		if (!Active) return 1f;
		return Mathf.Clamp(Pacing.Aggression, 0.70f, 1.40f);
	}

	// ---------------------------------------------------------------- memoria

	internal static void OnSeen(EnemyVision v, PlayerAvatar p)
	{
		if (!Active || v == null || p == null) return;
		Enemy e = v.Enemy;
		if (e == null) return;

		Brain b = BrainOf(e);
		Vector3 pos = p.transform.position;

		float dt = Time.time - b.LastSeenTime;
		int pid = p.GetInstanceID();
		// Velocity is estimated only when the previous sighting was of the same player, between
		// 0.01 and 1.2 s ago; otherwise it is zero. Example: 3 m moved in 0.5 s gives 6 m/s.
		b.LastSeenVel = pid == b.LastSeenId && dt is < 1.2f and > 0.01f ? (pos - b.LastSeenPos) / dt : Vector3.zero;
		b.LastSeenId = pid;
		b.LastSeenPos = pos;
		b.LastSeenTime = Time.time;
		// Opens an episode that Scan closes 4 s after the last sighting. Clearing RevisitPending
		// cancels any scheduled revisit, because a fresh sighting supersedes it.
		b.EpisodeOpen = true;
		b.RevisitPending = false;
	}

	// Destino de ronda: a veces cerca del jugador elegido.
	internal static void RoamPost(Enemy enemy, ref Vector3 dest, ref bool result)
	{
		// Postfix on the game's roam point. It overwrites dest and result only when every check
		// below passes; otherwise the game's choice stands.
		if (!Active || enemy == null) return;
		float chance = Pacing.DriftChance;
		if (chance <= 0f || !U.Chance(chance)) return;

		PlayerAvatar p = PickTarget();
		if (p == null) return;
		Vector3 tp = p.transform.position;
		// An enemy already within 8 m of the target keeps its own roam point.
		if (Vector3.Distance(enemy.transform.position, tp) < 8f) return;

		LevelPoint lp = SemiFunc.LevelPointGet(tp, 7f, 16f);
		if (lp == null) return;

		// Jitters the point by up to 2 m and snaps it to the navmesh within 4 m. If that fails,
		// nothing is changed.
		if (NavMesh.SamplePosition(lp.transform.position + Random.insideUnitSphere * 2f, out NavMeshHit hit, 4f, NavMesh.AllAreas))
		{
			dest = hit.position;
			result = true;
		}
	}

	internal static void LeavePost(Enemy enemy, ref Vector3 dest, ref bool result)
	{
		// Acts only while Pacing.Pressing holds, and then with chance 0.25 × Cfg.I.
		if (!Active || enemy == null || !Pacing.Pressing) return;
		if (!U.Chance(0.25f * Cfg.I)) return;

		List<PlayerAvatar> ps = U.Players;
		if (ps == null) return;

		// Si algún jugador está bajo de vida, le damos un compás de calma.
		for (int i = 0; i < ps.Count; i++)
			if (U.Alive(ps[i]) && U.Health01(ps[i]) < 0.5f) return;

		// Asks the game for a point with 13 and 21 as bounds. The point is rejected if any player
		// can see a metre above it.
		LevelPoint lp = SemiFunc.LevelPointGetPlayerDistance(enemy.transform.position, 13f, 21f, false);
		if (lp == null) return;
		if (U.VisibleToAnyPlayer(lp.transform.position + Vector3.up, 45f)) return;

		if (NavMesh.SamplePosition(lp.transform.position, out NavMeshHit hit, 4f, NavMesh.AllAreas))
		{
			dest = hit.position;
			result = true;
		}
	}

	// La emboscada: un enemigo recién salido de su spawn-point puede aparecer a media
	// distancia del jugador más aislado, como si lo estuviera esperando.
	internal static void MaybeAmbush(Enemy e)
	{
		// Reached only from P_EnemySpawn, and only when the spawn succeeded and the
		// first-spawn-point flag was set.
		if (!Active || e == null) return;
		if (Pacing.Mercy) return;

		// Chance is 0.35 at Peak, 0.15 in BuildUp and 0 otherwise, then scaled. Example: Peak with
		// Cfg.I and ModScale both 1 gives 35%.
		float p = Pacing.Phase switch { Phase.Peak => 0.35f, Phase.BuildUp => 0.15f, _ => 0f };
		p *= Cfg.I * Pacing.ModScale;
		if (p <= 0f || !U.Chance(p)) return;

		PlayerAvatar target = PickTarget();
		LevelGenerator lg = LevelGenerator.Instance;
		if (target == null || lg == null || lg.LevelPathPoints == null) return;

		// Un punto fuera de la vista de todos, a unos 18 m del objetivo.
		LevelPoint best = null;
		float bestWant = float.MaxValue;
		Vector3 tp = target.transform.position;

		foreach (LevelPoint lp in lg.LevelPathPoints)
		{
			if (lp == null) continue;
			if (lp.Room != null && lp.Room.Truck) continue;
			Vector3 pos = lp.transform.position;

			// Keeps points outside the truck that are 15 to 27 m from the nearest player and
			// unseen.
			float d = U.NearestPlayerDist(pos);
			if (d < 15f || d > 27f) continue;
			if (U.VisibleToAnyPlayer(pos + Vector3.up * 1.2f, 45f)) continue;

			// Score is the gap between the point's distance to the target and 18 m, plus 0 to 4 of
			// noise; the lowest score wins. Example: a point 21 m away scores 3 to 7.
			float want = Mathf.Abs(Vector3.Distance(pos, tp) - 18f) + U.Rand(0f, 4f);
			if (want < bestWant)
			{
				bestWant = want;
				best = lp;
			}
		}
		if (best == null) return;

		Vector3 dest = best.transform.position;

		// Aborts if the destination is blocked. Enemies with a rigidbody get a bounding-box check
		// along the move; others get a 1 m sphere check at the destination.
		if (e.HasRigidbody && e.Rigidbody != null && e.Rigidbody.rb != null
			? SemiFunc.EnemyPhysObjectBoundingBoxCheck(e.transform.position, dest, e.Rigidbody.rb, false, 1.2f)
			: SemiFunc.EnemyPhysObjectSphereCheck(dest, 1f))
			return;

		e.TeleportPosition = dest;
		e.EnemyTeleported(dest);
	}

	// ---------------------------------------------------------------- infestación

	internal static void ExtraEnemies(EnemyDirector d)
	{
		if (d == null || !U.IsHost || !Cfg.WorldOn || !Night.RunLevel) return;

		// One extra enemy on Infestation nights, or on BloodMoon nights from night 4 onward.
		int n = 0;
		if (Night.Mod == NightMod.Infestation) n = 1;
		else if (Night.Mod == NightMod.BloodMoon && Night.Number >= 4) n = 1;

		for (int i = 0; i < n; i++)
		{
			// From night 7, draws from the difficulty-2 list when it is non-empty, and otherwise
			// from difficulty 1.
			List<EnemySetup> src = Night.Number >= 7 && d.enemiesDifficulty2 is { Count: > 0 }
				? d.enemiesDifficulty2
				: d.enemiesDifficulty1;
			if (src == null || src.Count == 0) return;

			// Counts taken before the call show whether PickEnemies appended anything.
			int before = d.enemyList.Count;
			int curBefore = d.enemyListCurrent.Count;
			d.PickEnemies(src);

			// Si PickEnemies no agregó nada, o agregó un null, no hay que tocar el conteo.
			if (d.enemyList.Count <= before) continue;
			// A null appended entry is removed from both lists, so totalAmount is not raised for
			// it.
			if (d.enemyList[d.enemyList.Count - 1] == null)
			{
				d.enemyList.RemoveAt(d.enemyList.Count - 1);
				if (d.enemyListCurrent.Count > curBefore) d.enemyListCurrent.RemoveAt(d.enemyListCurrent.Count - 1);
				continue;
			}

			d.totalAmount++;
		}
	}

	// ---------------------------------------------------------------- tick

	internal static void Tick()
	{
		if (!Active) return;
		EnemyDirector ed = EnemyDirector.instance;
		if (ed == null) return;

		// Each pass reschedules itself before running, so a pass that throws waits for its next
		// slot instead of retrying every frame.
		float now = Time.time;

		if (now >= nextScan)
		{
			nextScan = now + 0.25f;
			Scan(ed);
		}

		if (now >= nextIsolation)
		{
			// The base interval of 25 to 45 s is divided by Aggression, floored at 0.6. Example:
			// 30 s at Aggression 1.5 becomes 20 s; at 0.3 it becomes 50 s.
			nextIsolation = now + U.Rand(25f, 45f) / Mathf.Max(0.6f, Pacing.Aggression);
			if (Pacing.Pressing && U.Chance(0.75f * Cfg.I))
				IsolationHunt(ed);
		}

		if (now >= nextSprint)
		{
			nextSprint = now + 1f;
			SprintNoise(ed);
		}

		if (now >= nextStealth)
		{
			nextStealth = now + 0.2f;
			// Passes the real time elapsed since the last pass, normally about 0.2 s, so stillness
			// is measured correctly even after a gap.
			Stealth(now - lastStealth);
			lastStealth = now;
		}

		if (now >= nextGreed)
		{
			nextGreed = now + 4f;
			// The timer advances on every night, but pings happen only on Greed nights.
			if (Night.Mod == NightMod.Greed) GreedPings(ed);
		}

		if (now >= nextCleanup)
		{
			nextCleanup = now + 10f;
			Cleanup();
		}
	}

	// Vigilancia: alcanza con un escaneo lento - se entera del spawn y del cierre de episodio.
	static void Scan(EnemyDirector ed)
	{
		for (int i = 0; i < ed.enemiesSpawned.Count; i++)
		{
			EnemyParent ep = ed.enemiesSpawned[i];
			if (ep == null || ep.Enemy == null) continue;

			Brain b = BrainOf(ep.Enemy);
			// VisionDistance is multiplied in place, so the VisionApplied flag keeps the
			// multiplier from compounding on every scan.
			if (!b.VisionApplied && ep.Enemy.HasVision && ep.Enemy.Vision != null)
			{
				b.VisionApplied = true;
				// Example: 1.18 × 1.08 (Hunt) = 1.27, within the cap. 0.92 × 0.85 (Blackout) =
				// 0.78, raised to 0.8.
				float mul = Mathf.Clamp(b.VisionMul * ModVision, 0.8f, 1.3f);
				ep.Enemy.Vision.VisionDistance *= mul;
			}
		}

		float now = Time.time;
		foreach (KeyValuePair<int, Brain> kv in brains)
		{
			Brain b = kv.Value;
			if (b.E == null) continue;

			if (b.EpisodeOpen && now - b.LastSeenTime > 4f)
			{
				b.EpisodeOpen = false;
				// Example: Persistence 0.7 × Aggression 1.2 × Cfg.I 1 = 0.84 chance of scheduling
				// a revisit.
				float chance = b.Persistence * Mathf.Clamp(Pacing.Aggression, 0.5f, 1.4f) * Cfg.I;
				if (!Pacing.Mercy && Pacing.Phase != Phase.Relax && U.Chance(Mathf.Clamp01(chance)))
				{
					Vector3 vel = b.LastSeenVel;
					vel.y = 0f;
					// Projects 2.5 s of horizontal velocity, capped at 7 m. Example: 4 m/s would
					// give 10 m, which is cut to 7 m.
					Vector3 guess = b.LastSeenPos + Vector3.ClampMagnitude(vel * 2.5f, 7f);
					// Falls back to the exact last-seen spot when no navmesh point lies within 4 m
					// of the guess.
					b.RevisitPos = U.NavPoint(guess, 4f, out Vector3 p) ? p : b.LastSeenPos;
					b.RevisitAt = now + U.Rand(4f, 14f);
					b.RevisitPending = true;
				}
			}

			if (b.RevisitPending && now >= b.RevisitAt)
			{
				b.RevisitPending = false;
				// Pending is cleared first so the revisit fires at most once. It is skipped if the
				// enemy saw someone within the last 6 s.
				if (now - b.LastSeenTime > 6f && !Pacing.Mercy && CanSteer(b.E))
					Investigate(b.E, b.RevisitPos);
			}
		}
	}

	static void Cleanup()
	{
		// Unity's null check catches destroyed enemies. Keys are collected first because a
		// dictionary cannot be modified while it is being enumerated.
		deadKeys.Clear();
		foreach (KeyValuePair<int, Brain> kv in brains)
			if (kv.Value.E == null) deadKeys.Add(kv.Key);
		for (int i = 0; i < deadKeys.Count; i++) brains.Remove(deadKeys[i]);
	}

	internal static bool CanSteer(Enemy e)
	{
		// Requires a spawned parent, an investigate state and no stun, and rejects the states
		// listed below.
		if (e == null || e.EnemyParent == null || !e.EnemyParent.Spawned) return false;
		if (!e.HasStateInvestigate || e.StateInvestigate == null) return false;
		if (e.IsStunned()) return false;

		switch (e.CurrentState)
		{
			case EnemyState.Spawn:
			case EnemyState.ChaseBegin:
			case EnemyState.Chase:
			case EnemyState.Stunned:
			case EnemyState.Despawn:
			case EnemyState.Sneak:
				return false;
			default:
				return true;
		}
	}

	internal static void Investigate(Enemy e, Vector3 pos)
	{
		// Errors are reported rather than thrown, so one failing enemy does not abort Scan's loop
		// or IsolationHunt.
		try { e.StateInvestigate.Set(pos, false); }
		catch (Exception ex) { Safe.Report("investigate", ex); }
	}

	// El más alejado del resto, con vida suficiente y fuera del camión.
	internal static PlayerAvatar PickTarget()
	{
		// Returns null when no living player outside the truck has at least 35% health.
		List<PlayerAvatar> ps = U.Players;
		if (ps == null) return null;

		PlayerAvatar best = null;
		float bestScore = -1f;

		for (int i = 0; i < ps.Count; i++)
		{
			PlayerAvatar p = ps[i];
			if (!U.Alive(p) || U.InTruck(p) || U.Health01(p) < 0.35f) continue;

			// Score is the distance to the nearest other living player, capped at 60, so a lone
			// player scores 60. The 0 to 6 of noise can swap players whose distances are close,
			// such as 20 m and 23 m.
			float score = 60f;
			for (int j = 0; j < ps.Count; j++)
			{
				PlayerAvatar o = ps[j];
				if (o == p || !U.Alive(o)) continue;
				score = Mathf.Min(score, Vector3.Distance(p.transform.position, o.transform.position));
			}

			score += U.Rand(0f, 6f);
			if (score > bestScore) { bestScore = score; best = p; }
		}
		return best;
	}

	// Pasada de cacería a quien está libre.
	static void IsolationHunt(EnemyDirector ed)
	{
		PlayerAvatar p = PickTarget();
		if (p == null) return;

		// Si todos están razonablemente juntos no hay aislado que cazar.
		List<PlayerAvatar> ps = U.Players;
		if (ps is { Count: > 1 })
		{
			float near = 999f;
			for (int i = 0; i < ps.Count; i++)
				if (ps[i] != p && U.Alive(ps[i])) near = Mathf.Min(near, Vector3.Distance(p.transform.position, ps[i].transform.position));
			// Any living companion within 9 m cancels the hunt.
			if (near < 9f) return;
		}

		Enemy chosen = null;
		float bestDist = 999f;
		Vector3 pp = p.transform.position;

		for (int i = 0; i < ed.enemiesSpawned.Count; i++)
		{
			EnemyParent ep = ed.enemiesSpawned[i];
			if (ep == null || !ep.Spawned || ep.Enemy == null) continue;
			Enemy e = ep.Enemy;
			if (!CanSteer(e)) continue;

			float d = Vector3.Distance(e.transform.position, pp);
			// Steers the nearest steerable enemy between 9 and 45 m away. Anything closer than 9 m
			// is left alone.
			if (d < 9f || d > 45f) continue;
			if (d < bestDist) { bestDist = d; chosen = e; }
		}

		if (chosen == null) return;

		// Una posición a unos pasos del jugador y sobre el navmesh.
		Vector3 dir = Random.insideUnitSphere;
		dir.y = 0f;
		// Guards against normalizing a near-zero vector.
		if (dir.sqrMagnitude < 0.01f) dir = Vector3.forward;
		dir = dir.normalized * U.Rand(3f, 6.5f);

		Vector3 want = pp + dir;
		// Uses the raw point when no navmesh point lies within 4 m.
		Vector3 nav = U.NavPoint(want, 4f, out Vector3 snapped) ? snapped : want;
		Investigate(chosen, nav);
		Horror.NotifyHunted(p);
	}

	// Correr hace ruido: a veces las criaturas van a investigar dónde está quien corre.
	static void SprintNoise(EnemyDirector ed)
	{
		if (Pacing.Mercy || Pacing.Phase == Phase.Relax) return;
		List<PlayerAvatar> ps = U.Players;
		if (ps == null) return;

		for (int i = 0; i < ps.Count; i++)
		{
			PlayerAvatar p = ps[i];
			if (!U.Alive(p) || !p.isSprinting || U.InTruck(p)) continue;
			// Each sprinting player rolls separately every second, at 0.33 × Aggression × Cfg.I.
			if (!U.Chance(0.33f * Pacing.Aggression * Cfg.I)) continue;

			// Radius is 5.5 at Aggression 0.8 or below and grows to 8 at 1.8. The SetInvestigate
			// patch then scales it again. Example: at Aggression 1.2, 6.5 × 1.2 = 7.8.
			float r = 5.5f + 2.5f * Mathf.Clamp01(Pacing.Aggression - 0.8f);
			ed.SetInvestigate(p.transform.position, r, false);
		}
	}

	// Señuelo de Codicia: cargar un objeto valioso a veces atrae a las criaturas.
	static void GreedPings(EnemyDirector ed)
	{
		if (Pacing.Mercy) return;
		List<PlayerAvatar> ps = U.Players;
		if (ps == null) return;

		for (int i = 0; i < ps.Count; i++)
		{
			PlayerAvatar p = ps[i];
			if (!U.Alive(p) || U.InTruck(p) || p.physGrabber == null) continue;

			PhysGrabObject o = p.physGrabber.grabbedPhysGrabObject;
			// Only a valuable object that is currently held counts.
			if (o == null || !p.physGrabber.grabbed || !o.isValuable) continue;
			if (!U.Chance(0.30f * Cfg.I)) continue;

			ed.SetInvestigate(p.transform.position, 7f, false);
		}
	}

	// Quien se queda quieto, agachado y en silencio en la oscuridad, sin un enemigo encima,
	// queda casi invisible por un momento.
	static void Stealth(float dt)
	{
		List<PlayerAvatar> ps = U.Players;
		if (ps == null || dt <= 0f) return;

		for (int i = 0; i < ps.Count; i++)
		{
			PlayerAvatar p = ps[i];
			if (!U.Alive(p)) continue;

			int id = p.GetInstanceID();
			Vector3 pos = p.transform.position;

			// Still means moving under 0.3 m/s between passes. A player's first pass has no stored
			// position, so it never counts as still.
			bool still = lastPos.TryGetValue(id, out Vector3 last) && (pos - last).magnitude / dt < 0.3f;
			lastPos[id] = pos;

			bool low = p.isCrawling || p.isCrouching;
			float t = stillTime.TryGetValue(id, out float prev) ? prev : 0f;
			// Time accumulates only while the player is still, crouching or crawling, and quiet;
			// otherwise it resets to 0.
			t = still && low && Hearing.Loudness(p) < 0.03f ? t + dt : 0f;
			stillTime[id] = t;

			// Crawling hides the player after 0.6 s, crouching after 1.2 s.
			float need = p.isCrawling ? 0.6f : 1.2f;
			if (t < need) continue;
			if (!LightFx.IsDark(pos)) continue;
			if (U.NearestEnemyDist(pos, out _) < 3.2f) continue;

			// Raises the timer to at least 0.3 s but never lowers it. Repeated every 0.2 s pass,
			// it stays up while the conditions hold.
			if (p.enemyVisionFreezeTimer < 0.3f) p.enemyVisionFreezeTimer = 0.3f;
		}
	}
}

[HarmonyPatch(typeof(EnemyNavMeshAgent), nameof(EnemyNavMeshAgent.UpdateAgent))]
internal static class P_UpdateAgent
{
	/// <summary>
	/// Prepare returning false skips the patch entirely, so this setting is read only when
	/// patching.
	/// </summary>
	static bool Prepare() => Cfg.CreaturesOn;

	static void Prefix(EnemyNavMeshAgent __instance, ref float speed)
	{
		// Scales the speed argument before the original method uses it.
		try { speed *= Hunter.SpeedFactor(__instance); }
		catch (Exception ex) { Safe.Report("p.updateAgent", ex); }
	}
}

[HarmonyPatch(typeof(EnemyNavMeshAgent), nameof(EnemyNavMeshAgent.OverrideAgent))]
internal static class P_OverrideAgent
{
	static bool Prepare() => Cfg.CreaturesOn;

	static void Prefix(EnemyNavMeshAgent __instance, ref float speed)
	{
		try { speed *= Hunter.SpeedFactor(__instance); }
		catch (Exception ex) { Safe.Report("p.overrideAgent", ex); }
	}
}

[HarmonyPatch(typeof(SemiFunc), nameof(SemiFunc.EnemyRoamPoint))]
internal static class P_RoamPoint
{
	static bool Prepare() => Cfg.CreaturesOn;

	/// <summary>
	/// Runs after the game picked a roam point, so Hunter can replace both the destination and the
	/// result.
	/// </summary>
	static void Postfix(Enemy enemy, ref Vector3 _destination, ref bool __result)
	{
		try { Hunter.RoamPost(enemy, ref _destination, ref __result); }
		catch (Exception ex) { Safe.Report("p.roam", ex); }
	}
}

[HarmonyPatch(typeof(SemiFunc), nameof(SemiFunc.EnemyLeavePoint))]
internal static class P_LeavePoint
{
	static bool Prepare() => Cfg.CreaturesOn;

	static void Postfix(Enemy enemy, ref Vector3 _destination, ref bool __result)
	{
		try { Hunter.LeavePost(enemy, ref _destination, ref __result); }
		catch (Exception ex) { Safe.Report("p.leave", ex); }
	}
}

[HarmonyPatch(typeof(SemiFunc), nameof(SemiFunc.EnemySpawn))]
internal static class P_EnemySpawn
{
	static bool Prepare() => Cfg.CreaturesOn;

	static void Prefix(Enemy enemy, out bool __state)
	{
		// Capturado antes de que el spawn consuma el flag.
		__state = false;
		// Read in the prefix because the spawn itself consumes this flag.
		try { __state = enemy != null && enemy.EnemyParent != null && enemy.EnemyParent.firstSpawnPointUsed; }
		catch { }
	}

	static void Postfix(Enemy enemy, bool __result, bool __state)
	{
		if (!__result || !__state) return; // nos interesan los spawns, no los levantados
		try { Hunter.MaybeAmbush(enemy); }
		catch (Exception ex) { Safe.Report("p.spawn", ex); }
	}
}

[HarmonyPatch(typeof(EnemyDirector), nameof(EnemyDirector.SetInvestigate))]
internal static class P_SetInvestigate
{
	static bool Prepare() => Cfg.CreaturesOn;

	/// <summary>
	/// Scales the radius before the original method uses it.
	/// </summary>
	static void Prefix(ref float radius)
	{
		try { radius *= Hunter.InvestigateMul(); }
		catch (Exception ex) { Safe.Report("p.investigate", ex); }
	}
}

[HarmonyPatch(typeof(EnemyDirector), nameof(EnemyDirector.AmountSetup))]
internal static class P_AmountSetup
{
	/// <summary>
	/// Unlike the other patches, this one depends on WorldOn rather than CreaturesOn.
	/// </summary>
	static bool Prepare() => Cfg.WorldOn;

	static void Postfix(EnemyDirector __instance)
	{
		try { Hunter.ExtraEnemies(__instance); }
		catch (Exception ex) { Safe.Report("p.amount", ex); }
	}
}

// Cada vez que un enemigo ve a un jugador, queda en su memoria.
[HarmonyPatch(typeof(EnemyVision), nameof(EnemyVision.VisionTrigger))]
internal static class P_VisionTrigger
{
	static bool Prepare() => Cfg.CreaturesOn;

	static void Postfix(EnemyVision __instance, PlayerAvatar player)
	{
		try { Hunter.OnSeen(__instance, player); }
		catch (Exception ex) { Safe.Report("p.seen", ex); }
	}
}
