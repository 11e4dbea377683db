/*
 * Stand-in for the engine's object model and frame loop: objects with instance ids and the
 * engine's null rule (a destroyed object == null), game objects with components and a transform
 * hierarchy, behaviours whose Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy messages
 * are found by reflection, coroutines, a simulated clock and delayed destroys. The host drives it
 * with Engine.Step; nothing runs on its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum FindObjectsSortMode { None, InstanceID }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public class Object
    {
        private static int nextId;
        private int id;
        internal bool destroyed;
        public string name { get; set; } = "";
        public HideFlags hideFlags { get; set; }

        public Object() { id = ++nextId; Engine.all.Add(this); }

        public int GetInstanceID() => id;
        /// <summary>A clone made by MemberwiseClone becomes an object of its own.</summary>
        internal void Renew() { id = ++nextId; destroyed = false; Engine.all.Add(this); }
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object o) => o is Object b ? this == b : o == null && destroyed;
        public override int GetHashCode() => id;

        private static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (Dead(a) || Dead(b)) return Dead(a) && Dead(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        /// <summary>Called once when the object is destroyed; built-in stand-ins release here.</summary>
        protected internal virtual void OnEngineDestroy() { }

        public static void Destroy(Object o) => Destroy(o, 0f);
        public static void Destroy(Object o, float t)
        {
            if (Dead(o)) return;
            Engine.pendingDestroy.Add((o, Time.time + Mathf.Max(0f, t)));
        }
        public static void DestroyImmediate(Object o) => Engine.Kill(o);
        /// <summary>
        /// DontDestroyOnLoad does nothing in this stub, unlike Unity, which keeps the object alive
        /// when another scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T c = Instantiate(original, null);
            Transform t = c is GameObject g ? g.transform : (c as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return c;
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original is GameObject g ? g : (original as Component)?.gameObject;
            if (src == null)
            {
                Object o = (Object)original.MemberwiseClone();
                o.Renew();
                return (T)o;
            }
            var map = new Dictionary<object, object>();
            GameObject copy = Clone(src, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (var kv in map) if (kv.Value is Component c) Remap(c, map);
            copy.Wake();
            return (T)map[original];
        }

        private static GameObject Clone(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name + "(Clone)", src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.layer = src.layer; go.tag = src.tag; go.activeSelfField = src.activeSelf;
            map[src] = go; map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.comps)
            {
                if (c is Transform) continue;
                var n = (Component)c.MemberwiseClone();
                n.Renew();
                n.go = go; n.awoken = false; n.started = false; n.enabledNotified = false;
                go.comps.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children.ToArray())
                Clone(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        private static void Remap(Component c, Dictionary<object, object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.FieldType.IsValueType) continue;
                    object v = f.GetValue(c);
                    if (v != null && map.TryGetValue(v, out object nv)) f.SetValue(c, nv);
                }
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object => Engine.Objects<T>().ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => Engine.Objects<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelfField = true;
        public Transform transform { get; private set; }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            transform = rect ? new RectTransform() : new Transform();
            transform.go = this; transform.awoken = true;
            comps.Add(transform);
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfField) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (!was && activeInHierarchy) Wake();
            else if (was && !activeInHierarchy) Sleep();
        }

        /// <summary>Awake (once) and OnEnable for every component in this hierarchy that is active.</summary>
        internal void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in comps.ToArray()) c.Activate();
            foreach (Transform ch in transform.children.ToArray()) ch.gameObject.Wake();
        }

        private void Sleep()
        {
            foreach (Component c in comps.ToArray()) c.Deactivate();
            foreach (Transform ch in transform.children.ToArray()) ch.gameObject.Sleep();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t))
            {
                if (t == typeof(RectTransform)) EnsureRect();
                return transform;
            }
            if (typeof(Canvas).IsAssignableFrom(t) || typeof(UI.Graphic).IsAssignableFrom(t)) EnsureRect();
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            comps.Add(c);
            if (activeInHierarchy) c.Activate();
            return c;
        }

        private void EnsureRect()
        {
            if (transform is RectTransform) return;
            Transform old = transform;
            var r = new RectTransform { go = this, awoken = true };
            r.localPosition = old.localPosition; r.localRotation = old.localRotation; r.localScale = old.localScale;
            Transform p = old.parent;
            old.SetParent(null, false);
            r.SetParent(p, false);
            foreach (Transform ch in old.children.ToArray()) ch.SetParent(r, false);
            comps[comps.IndexOf(old)] = r;
            transform = r;
            old.destroyed = true;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault(c => !((Object)(object)c).destroyed);
        public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        private static void Collect<T>(GameObject g, List<T> list, bool inactive)
        {
            if (!inactive && !g.activeInHierarchy) return;
            list.AddRange(g.GetComponents<T>());
            foreach (Transform ch in g.transform.children) Collect(ch.gameObject, list, inactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>
        /// No primitive gets a MeshFilter here, and Plane and Quad get no collider at all. Unity
        /// adds a MeshFilter to every primitive and a MeshCollider to Plane and Quad.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            switch (type)
            {
                case PrimitiveType.Cube: g.AddComponent<BoxCollider>(); break;
                case PrimitiveType.Sphere: g.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: case PrimitiveType.Cylinder:
                    var cc = g.AddComponent<CapsuleCollider>();
                    if (type == PrimitiveType.Cylinder) cc.height = 2f;
                    break;
            }
            return g;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, enabledNotified;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public new string name { get => go?.name; set { if (go != null) go.name = value; } }
        public string tag { get => go?.tag; set { if (go != null) go.tag = value; } }
        public bool CompareTag(string t) => go != null && go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        /// <summary>Per-frame work of a built-in component, called before the scripts' Update.</summary>
        protected internal virtual void OnEngineFrame(float dt) { }
        /// <summary>Called when a built-in component wakes (Awake time).</summary>
        protected internal virtual void OnEngineAwake() { }

        internal bool Running => !destroyed && go != null && go.activeInHierarchy && (this is not Behaviour b || b.enabled);

        internal void Activate()
        {
            if (destroyed) return;
            if (!awoken) { awoken = true; OnEngineAwake(); Engine.Send(this, "Awake"); }
            if (Running && !enabledNotified) { enabledNotified = true; Engine.Send(this, "OnEnable"); }
        }
        internal void Deactivate()
        {
            if (!enabledNotified) return;
            enabledNotified = false;
            Engine.Send(this, "OnDisable");
        }
    }

    public class Behaviour : Component
    {
        private bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (go == null || !go.activeInHierarchy) return;
                if (value) Activate(); else Deactivate();
            }
        }
        public bool isActiveAndEnabled => Running && awoken;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// The routine is registered and run to its first yield even when the game object is
        /// inactive. Unity refuses to start a coroutine on an inactive game object and logs an
        /// error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }
        public void StopAllCoroutines() { foreach (Coroutine c in Engine.coroutines) if (c.owner == this) c.done = true; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float until;
        internal bool done, endOfFrame;
        internal Coroutine wait;
        internal Coroutine(MonoBehaviour owner, IEnumerator e) { this.owner = owner; stack.Push(e); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public Transform root => parentField == null ? this : parentField.root;
        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            bool was = go != null && go.activeInHierarchy;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; localScale = p == null ? scale : Div(scale, p.lossyScale); }
            if (go != null && !was && go.activeInHierarchy) go.Wake();
        }
        private static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Vector3 position
        {
            get => parentField == null ? localPosition : parentField.TransformPoint(localPosition);
            set => localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField == null ? localRotation : parentField.rotation * localRotation;
            set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 lossyScale => parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentField == null ? local : parentField.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentField == null ? p : parentField.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(localRotation) * (inParent - localPosition), localScale);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        /// <summary>
        /// Find matches only a direct child with exactly that name. Unity's Find also accepts a
        /// slash-separated path down through grandchildren.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
    }

    /// <summary>UI layout transform. A root canvas's rect is a 1920x1080 screen.</summary>
    public sealed class RectTransform : Transform
    {
        public static readonly Vector2 Screen = new Vector2(1920f, 1080f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get; set; }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size;
                if (parentField is RectTransform p) size = p.rect.size;
                else if (GetComponent<Canvas>() != null) return new Rect(-Screen.x * 0.5f, -Screen.y * 0.5f, Screen.x, Screen.y);
                else size = parentField != null && parentField.GetComponent<Canvas>() != null ? Screen : Vector2.zero;
                float w = size.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float h = size.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Like the other clocks, realtimeSinceStartup grows only by the dt given to Step. In Unity
        /// it follows real elapsed time, whatever the frame loop does.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>Host side: the frame loop. Nothing in the engine stand-in runs until Step is called.</summary>
    public static class Engine
    {
        internal static readonly List<Object> all = new List<Object>();
        internal static readonly List<(Object o, float at)> pendingDestroy = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Live objects of type T; components and game objects only when active, unless asked.</summary>
        public static IEnumerable<T> Objects<T>(bool includeInactive = false)
        {
            foreach (Object o in all.ToArray())
            {
                if (o.destroyed || o is not T t) continue;
                if (!includeInactive && o is Component c && (c.go == null || !c.go.activeInHierarchy)) continue;
                if (!includeInactive && o is GameObject g && !g.activeInHierarchy) continue;
                yield return t;
            }
        }

        /// <summary>Advances the simulated clock by dt seconds and runs one frame.</summary>
        public static void Step(float dt = 1f / 30f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Component[] comps = Objects<Component>().ToArray();
            foreach (Component c in comps)
                if (!c.started && c.awoken && c.Running) { c.started = true; Send(c, "Start"); }
            foreach (Component c in comps) if (c.Running) Guard(() => c.OnEngineFrame(Time.deltaTime));
            foreach (Component c in comps) if (c.Running && c.started) Send(c, "Update");
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.endOfFrame && Ready(co)) Advance(co);
            foreach (Component c in comps) if (c.Running && c.started) Send(c, "LateUpdate");
            foreach (Coroutine co in coroutines.ToArray())
                if (co.endOfFrame) { co.endOfFrame = false; Advance(co); }
            coroutines.RemoveAll(co => co.done);
            foreach (var p in pendingDestroy.ToArray())
                if (p.at <= Time.time) { pendingDestroy.Remove(p); Kill(p.o); }
        }

        private static bool Ready(Coroutine co)
        {
            if (co.done) return false;
            if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; return false; }
            if (co.wait != null) { if (!co.wait.done) return false; co.wait = null; }
            return Time.time >= co.until;
        }

        internal static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: co.until = Time.time + w.seconds; return;
                    case WaitForEndOfFrame: co.endOfFrame = true; return;
                    case IEnumerator inner: co.stack.Push(inner); continue;
                    case Coroutine other: co.wait = other; return;
                    // Any other yielded value, null included, resumes once Time.time has passed a
                    // tiny step. With Time.timeScale at 0 the clock stands still, so such a
                    // coroutine does not resume, whereas Unity resumes a yield of null on the next
                    // frame.
                    default: co.until = Time.time + 1e-6f; return;
                }
            }
            co.done = true;
        }

        internal static void Kill(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform ch in g.transform.children.ToArray()) Kill(ch.gameObject);
                foreach (Component c in g.comps.ToArray()) if (c is not Transform) Kill(c);
                g.transform.parentField?.children.Remove(g.transform);
                g.transform.destroyed = true;
                all.Remove(g.transform);
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                c.Deactivate();
                if (c.awoken) Send(c, "OnDestroy");
                c.go?.comps.Remove(c);
            }
            o.destroyed = true;
            Guard(o.OnEngineDestroy);
            all.Remove(o);
        }

        /// <summary>Calls the message method of that name, if the component's class declares one.</summary>
        internal static void Send(Component c, string msg)
        {
            Type type = c.GetType();
            if (!messages.TryGetValue((type, msg), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                    m = t.GetMethod(msg, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, msg)] = m;
            }
            if (m == null) return;
            object r = null;
            Guard(() => r = m.Invoke(c, null));
            if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
        }

        private static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class Debug
    {
        /// <summary>
        /// The exception is written to standard output rather than to Unity's log.
        /// </summary>
        public static void LogException(Exception e) => Console.WriteLine("Excecao: " + e);
    }

    /// <summary>Assets by path, filled by the host with Register.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Register(string path, Object o) => assets[path] = o;
        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object o) && o ? o as T : null;
    }

    public static class Application
    {
        /// <summary>Set by the host to a folder of its own.</summary>
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "persistent");
    }
}

// MenuFx names this namespace in a using and calls nothing from it.
namespace UnityEngine.SceneManagement { public static class SceneManager { } }
