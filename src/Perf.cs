/*
 * Cuts allocation in hot game methods by rewriting their calls to allocating Physics queries and
 * to Collision.contacts so they go to PhysPool helpers. Perf.Apply maps each Physics overload to a
 * helper with the same parameters plus a trailing int site. It then patches the listed methods
 * with a transpiler that pushes a distinct site constant before each rewritten call. The helpers
 * run the non-allocating query into one shared static buffer and copy the results into an array
 * cached per site and result count, so repeated calls at one site reuse the same arrays.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using UnityEngine;

namespace NoiteProfunda {

  // Results are copied into arrays cached per call site and result count.
  public static class PhysPool {
    /// <summary>
    /// Number of call sites that get cached arrays; site ids at or above this get a fresh array on
    /// every call.
    /// </summary>
    public const int Sites = 96;
    /// <summary>
    /// Size of the shared query buffers; a result count reaching it means the query may have been
    /// cut off.
    /// </summary>
    private const int Buf = 512;
    /// <summary>
    /// Largest result count that is cached; each site's cache has CacheMax + 1 slots so it can be
    /// indexed directly by count.
    /// </summary>
    private const int CacheMax = 64;
    private const int ContactMax = 32;

    /// <summary>
    /// Scratch buffers shared by every query; their contents are only meaningful until they are
    /// copied out.
    /// </summary>
    private static readonly Collider[] colBuf = new Collider[Buf];
    private static readonly RaycastHit[] hitBuf = new RaycastHit[Buf];
    private static readonly Collider[][][] colCache = new Collider[Sites][][];
    private static readonly RaycastHit[][][] hitCache = new RaycastHit[Sites][][];
    private static readonly ContactPoint[][][] contactCache = new ContactPoint[Sites][][];
    /// <summary>
    /// Returned for zero or negative counts, so those callers get an empty array rather than null.
    /// </summary>
    private static readonly Collider[] noCol = new Collider[0];
    private static readonly RaycastHit[] noHit = new RaycastHit[0];
    private static readonly ContactPoint[] noContact = new ContactPoint[0];
    /// <summary>
    /// The one list handed out by SharedColliderList; every caller gets this same instance.
    /// </summary>
    private static readonly List<Collider> sharedList = new List<Collider>(32);

    /// <summary>
    /// Copies the first n colliders from colBuf into a reused array of exactly length n, so Length
    /// is the real count. Example: n = 5 at site 3 creates colCache[3] with 65 slots and stores a
    /// Collider[5] in slot 5, and the next 5-result query at site 3 overwrites and returns that
    /// same array. n = 70 or site 96 gets a new array instead.
    /// </summary>
    private static Collider[] Cols(int n, int site) {
      if (n <= 0) return noCol;
      Collider[] a;
      if (n > CacheMax || site < 0 || site >= Sites) a = new Collider[n];
      else {
        var w = colCache[site]; if (w == null) { w = new Collider[CacheMax + 1][]; colCache[site] = w; }
        a = w[n]; if (a == null) { a = new Collider[n]; w[n] = a; }
      }
      Array.Copy(colBuf, a, n);
      // Clears the copied slots so the shared buffer holds no collider references after the copy.
      Array.Clear(colBuf, 0, n);
      return a;
    }
    /// <summary>
    /// Same per-site, per-count caching as Cols, applied to RaycastHit results.
    /// </summary>
    private static RaycastHit[] Hits(int n, int site) {
      if (n <= 0) return noHit;
      RaycastHit[] a;
      if (n > CacheMax || site < 0 || site >= Sites) a = new RaycastHit[n];
      else {
        var w = hitCache[site]; if (w == null) { w = new RaycastHit[CacheMax + 1][]; hitCache[site] = w; }
        a = w[n]; if (a == null) { a = new RaycastHit[n]; w[n] = a; }
      }
      Array.Copy(hitBuf, a, n);
      return a;
    }

    public static Collider[] OverlapSphere2(Vector3 p, float r, int site) {
      int n = Physics.OverlapSphereNonAlloc(p, r, colBuf); // layerMask -1, TriggerInteraction.UseGlobal
      // A count equal to the buffer size may mean more colliders were found than fit, so the
      // buffer is cleared and the allocating query is rerun to return the full result.
      if (n >= Buf) { Array.Clear(colBuf, 0, Buf); return Physics.OverlapSphere(p, r); }
      return Cols(n, site);
    }
    public static Collider[] OverlapSphere3(Vector3 p, float r, int mask, int site) {
      int n = Physics.OverlapSphereNonAlloc(p, r, colBuf, mask);
      if (n >= Buf) { Array.Clear(colBuf, 0, Buf); return Physics.OverlapSphere(p, r, mask); }
      return Cols(n, site);
    }
    public static Collider[] OverlapSphere4(Vector3 p, float r, int mask, QueryTriggerInteraction q, int site) {
      int n = Physics.OverlapSphereNonAlloc(p, r, colBuf, mask, q);
      if (n >= Buf) { Array.Clear(colBuf, 0, Buf); return Physics.OverlapSphere(p, r, mask, q); }
      return Cols(n, site);
    }
    public static Collider[] OverlapCapsule3(Vector3 a, Vector3 b, float r, int site) {
      int n = Physics.OverlapCapsuleNonAlloc(a, b, r, colBuf); // layerMask -1, TriggerInteraction.UseGlobal
      if (n >= Buf) { Array.Clear(colBuf, 0, Buf); return Physics.OverlapCapsule(a, b, r); }
      return Cols(n, site);
    }
    public static Collider[] OverlapCapsule4(Vector3 a, Vector3 b, float r, int mask, int site) {
      int n = Physics.OverlapCapsuleNonAlloc(a, b, r, colBuf, mask);
      if (n >= Buf) { Array.Clear(colBuf, 0, Buf); return Physics.OverlapCapsule(a, b, r, mask); }
      return Cols(n, site);
    }
    public static Collider[] OverlapCapsule5(Vector3 a, Vector3 b, float r, int mask, QueryTriggerInteraction q, int site) {
      int n = Physics.OverlapCapsuleNonAlloc(a, b, r, colBuf, mask, q);
      if (n >= Buf) { Array.Clear(colBuf, 0, Buf); return Physics.OverlapCapsule(a, b, r, mask, q); }
      return Cols(n, site);
    }
    public static Collider[] OverlapBox2(Vector3 c, Vector3 h, int site) {
      int n = Physics.OverlapBoxNonAlloc(c, h, colBuf, Quaternion.identity); // layerMask -1, TriggerInteraction.UseGlobal
      if (n >= Buf) { Array.Clear(colBuf, 0, Buf); return Physics.OverlapBox(c, h); }
      return Cols(n, site);
    }
    public static Collider[] OverlapBox3(Vector3 c, Vector3 h, Quaternion o, int site) {
      int n = Physics.OverlapBoxNonAlloc(c, h, colBuf, o);
      if (n >= Buf) { Array.Clear(colBuf, 0, Buf); return Physics.OverlapBox(c, h, o); }
      return Cols(n, site);
    }
    public static Collider[] OverlapBox4(Vector3 c, Vector3 h, Quaternion o, int mask, int site) {
      int n = Physics.OverlapBoxNonAlloc(c, h, colBuf, o, mask);
      if (n >= Buf) { Array.Clear(colBuf, 0, Buf); return Physics.OverlapBox(c, h, o, mask); }
      return Cols(n, site);
    }
    public static Collider[] OverlapBox5(Vector3 c, Vector3 h, Quaternion o, int mask, QueryTriggerInteraction q, int site) {
      int n = Physics.OverlapBoxNonAlloc(c, h, colBuf, o, mask, q);
      if (n >= Buf) { Array.Clear(colBuf, 0, Buf); return Physics.OverlapBox(c, h, o, mask, q); }
      return Cols(n, site);
    }

    public static RaycastHit[] RaycastAll2(Vector3 o, Vector3 d, int site) {
      int n = Physics.RaycastNonAlloc(o, d, hitBuf, float.PositiveInfinity, -5, QueryTriggerInteraction.UseGlobal);
      if (n >= Buf) return Physics.RaycastAll(o, d); // RaycastNonAlloc silently caps at the buffer size.
      return Hits(n, site);
    }
    public static RaycastHit[] RaycastAll3(Vector3 o, Vector3 d, float dist, int site) {
      int n = Physics.RaycastNonAlloc(o, d, hitBuf, dist, -5, QueryTriggerInteraction.UseGlobal);
      if (n >= Buf) return Physics.RaycastAll(o, d, dist);
      return Hits(n, site);
    }
    public static RaycastHit[] RaycastAll4(Vector3 o, Vector3 d, float dist, int mask, int site) {
      int n = Physics.RaycastNonAlloc(o, d, hitBuf, dist, mask, QueryTriggerInteraction.UseGlobal);
      if (n >= Buf) return Physics.RaycastAll(o, d, dist, mask);
      return Hits(n, site);
    }
    public static RaycastHit[] RaycastAll5(Vector3 o, Vector3 d, float dist, int mask, QueryTriggerInteraction q, int site) {
      int n = Physics.RaycastNonAlloc(o, d, hitBuf, dist, mask, q);
      if (n >= Buf) return Physics.RaycastAll(o, d, dist, mask, q);
      return Hits(n, site);
    }

    /// <summary>
    /// Stands in for reads of Collision.contacts, taking the Collision as its first argument.
    /// Counts above ContactMax or out-of-range sites fall back to the allocating property.
    /// Otherwise GetContacts fills a cached array sized exactly to contactCount. If it fills a
    /// different number, the property is used instead, so the returned length always matches.
    /// </summary>
    public static ContactPoint[] Contacts(Collision c, int site) {
      if (c == null) return noContact;
      int n = c.contactCount;
      if (n <= 0) return noContact;
      if (n > ContactMax || site < 0 || site >= Sites) return c.contacts;
      var w = contactCache[site]; if (w == null) { w = new ContactPoint[ContactMax + 1][]; contactCache[site] = w; }
      var a = w[n]; if (a == null) { a = new ContactPoint[n]; w[n] = a; }
      return c.GetContacts(a) == n ? a : c.contacts;
    }

    /// <summary>
    /// Stands in for new List&lt;Collider&gt;() in CheckLogic; the same list is cleared and
    /// returned each time, so a caller must not keep it past the next call.
    /// </summary>
    public static List<Collider> SharedColliderList() {
      sharedList.Clear();
      return sharedList;
    }
  }

  internal static class Perf {
    /// <summary>
    /// Maps Physics and Collision methods the game calls to PhysPool helpers; null until BuildMap
    /// runs, and the transpiler leaves calls alone while it is null.
    /// </summary>
    private static Dictionary<MethodInfo, MethodInfo> map;
    private static MethodInfo listCtorTarget;
    private static ConstructorInfo listCtor;
    internal static int Replaced;
    /// <summary>
    /// Grows by one for every rewritten call across all patched methods and is never reset; once it
    /// reaches Sites, later sites lose caching.
    /// </summary>
    private static int nextSite;
    /// <summary>
    /// Methods to patch, by declaring type and name; every declared method with that name is
    /// patched.
    /// </summary>
    private static readonly KeyValuePair<Type, string>[] Targets = {
      new KeyValuePair<Type, string>(typeof(PhysGrabObjectImpactDetector), "OnCollisionStay"),
      new KeyValuePair<Type, string>(typeof(RoomVolumeCheck), "CheckSet"),
      new KeyValuePair<Type, string>(typeof(AudioLowPassLogic), "CheckLogic"),
      new KeyValuePair<Type, string>(typeof(EnemyVision), "Vision"),
      new KeyValuePair<Type, string>(typeof(PlayerCollisionGrounded), "GroundedCheck"),
      new KeyValuePair<Type, string>(typeof(PlayerCollisionStand), "CheckBlocked"),
      new KeyValuePair<Type, string>(typeof(PlayerPhysObjectStander), "Update"),
      new KeyValuePair<Type, string>(typeof(PlayerPhysObjectFinder), "Logic"),
      new KeyValuePair<Type, string>(typeof(AudioListenerFollow), "Update"),
      new KeyValuePair<Type, string>(typeof(EnemyAttackStuckPhysObject), "Get"),
      new KeyValuePair<Type, string>(typeof(EnemyGrounded), "ColliderCheck"),
      new KeyValuePair<Type, string>(typeof(EnemyParent), "GetRoomVolume"),
      new KeyValuePair<Type, string>(typeof(ToolBackAway), "FixedUpdate"),
      new KeyValuePair<Type, string>(typeof(PhysGrabCart), "ObjectsInCart")
    };

    /// <summary>
    /// Looks up the Physics overload with exactly these parameter types; if it is absent or the
    /// lookup throws, that overload stays unmapped and calls to it are left alone.
    /// </summary>
    private static void Map(string name, Type[] args, string helper) {
      MethodInfo src = null;
      try { src = typeof(Physics).GetMethod(name, BindingFlags.Public | BindingFlags.Static, null, args, null); } catch { }
      if (src == null) return;
      var dst = typeof(PhysPool).GetMethod(helper, BindingFlags.Public | BindingFlags.Static);
      if (dst == null) return;
      map[src] = dst;
    }

    private static void BuildMap() {
      map = new Dictionary<MethodInfo, MethodInfo>();
      Type v = typeof(Vector3), f = typeof(float), i = typeof(int);
      Type q = typeof(QueryTriggerInteraction), qu = typeof(Quaternion);
      Map("OverlapSphere", new Type[] { v, f }, "OverlapSphere2");
      Map("OverlapSphere", new Type[] { v, f, i }, "OverlapSphere3");
      Map("OverlapSphere", new Type[] { v, f, i, q }, "OverlapSphere4");
      Map("OverlapCapsule", new Type[] { v, v, f }, "OverlapCapsule3");
      Map("OverlapCapsule", new Type[] { v, v, f, i }, "OverlapCapsule4");
      Map("OverlapCapsule", new Type[] { v, v, f, i, q }, "OverlapCapsule5");
      Map("OverlapBox", new Type[] { v, v }, "OverlapBox2");
      Map("OverlapBox", new Type[] { v, v, qu }, "OverlapBox3");
      Map("OverlapBox", new Type[] { v, v, qu, i }, "OverlapBox4");
      Map("OverlapBox", new Type[] { v, v, qu, i, q }, "OverlapBox5");
      Map("RaycastAll", new Type[] { v, v }, "RaycastAll2");
      Map("RaycastAll", new Type[] { v, v, f }, "RaycastAll3");
      Map("RaycastAll", new Type[] { v, v, f, i }, "RaycastAll4");
      Map("RaycastAll", new Type[] { v, v, f, i, q }, "RaycastAll5");

      try {
        // Maps the getter of Collision.contacts, so reads of the property go to PhysPool.Contacts.
        var g = typeof(Collision).GetProperty("contacts", BindingFlags.Public | BindingFlags.Instance)?.GetGetMethod();
        var pc = typeof(PhysPool).GetMethod("Contacts", BindingFlags.Public | BindingFlags.Static);
        if (g != null && pc != null) map[g] = pc;
      } catch { }

      // The parameterless List<Collider> constructor and its replacement, used only by the
      // CheckLogic rewrite.
      listCtor = typeof(List<Collider>).GetConstructor(Type.EmptyTypes);
      listCtorTarget = typeof(PhysPool).GetMethod("SharedColliderList", BindingFlags.Public | BindingFlags.Static);
    }

    internal static void Apply(Harmony h) {
      if (!Cfg.PerfOn) return;
      try { Physics.reuseCollisionCallbacks = true; } catch (Exception e) { Safe.Report("perf.reuse", e); }
      // The map must exist before Patch runs, because Harmony invokes Transpiler during patching
      // and the transpiler reads the map.
      BuildMap();
      var tr = new HarmonyMethod(typeof(Perf), "Transpiler");
      int done = 0, skip = 0;
      foreach (var t in Targets) {
        List<MethodInfo> ms;
        try { ms = AccessTools.GetDeclaredMethods(t.Key); } catch { skip++; continue; }
        foreach (var m in ms) {
          if (m.Name != t.Value) continue;
          try {
            MethodBase subject = m;
            // For methods returning IEnumerator, the body runs in the MoveNext that
            // AccessTools.EnumeratorMoveNext locates, so that method is patched instead. If none
            // is found, the method is skipped without being counted.
            if (typeof(System.Collections.IEnumerator).IsAssignableFrom(m.ReturnType)) {
              subject = AccessTools.EnumeratorMoveNext(m);
              if (subject == null) continue;
            }
            h.Patch(subject, transpiler: tr);
            done++;
          } catch (Exception e) { skip++; Plugin.Log.LogWarning("Perf ignorado (" + t.Key.Name + "." + t.Value + "): " + e.Message); }
        }
      }
      Plugin.Log.LogInfo("Perf: " + done + " metodos, " + Replaced + " chamadas otimizadas, " + skip + " ignorados.");
    }

    // Every replaced call gets its own const-fed site id.
    private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions,
        MethodBase original) {
      // CheckLogic also gets the list rewrite, while in PhysGrabObjectImpactDetector only
      // Collision calls are rewritten and its Physics queries stay as they are.
      bool lowPass = original != null && original.DeclaringType == typeof(AudioLowPassLogic)
                     && original.Name == "CheckLogic";
      bool detector = original != null && original.DeclaringType == typeof(PhysGrabObjectImpactDetector);
      var outp = new List<CodeInstruction>();
      foreach (var ins in instructions) {
        if (ins.opcode == OpCodes.Call || ins.opcode == OpCodes.Callvirt) {
          var m = ins.operand as MethodInfo;
          if (m != null && map != null && map.TryGetValue(m, out var repl) && (!detector || m.DeclaringType == typeof(Collision))) {
            // Example: the first rewritten call gets site 0, and its helper receives 0 as its last
            // argument.
            int site = nextSite++;
            var load = new CodeInstruction(OpCodes.Ldc_I4, site);
            // Labels and exception blocks move to the new load, so branches and try regions still
            // start before the pushed argument.
            ins.MoveLabelsTo(load); ins.MoveBlocksTo(load);
            outp.Add(load);
            // Callvirt becomes Call because every helper is static; for the contacts getter, the
            // Collision already on the stack becomes the helper's first argument.
            ins.opcode = OpCodes.Call; ins.operand = repl;
            outp.Add(ins); Replaced++;
            continue;
          }
        }
        // In CheckLogic, swap the List<Collider> allocation for the shared one.
        if (lowPass && ins.opcode == OpCodes.Newobj && listCtor != null && listCtorTarget != null
            && ins.operand as ConstructorInfo == listCtor) {
          // Newobj with no arguments and this call both leave one List<Collider> on the stack, so
          // the rest of the method is unaffected.
          ins.opcode = OpCodes.Call; ins.operand = listCtorTarget;
          outp.Add(ins); Replaced++;
          continue;
        }
        outp.Add(ins);
      }
      return outp;
    }
  }
}
