// Stand-in for the game engine's host loop: the live objects, one frame in the engine's order,
// message delivery by name, coroutines, Instantiate, Destroy and level loading through builders
// that the game registers. Written from what the scripts call; it is not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Host side of the stand-in: what the start, the shell and the tests drive.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<GameObject> built = new List<GameObject>();
        static readonly Dictionary<object, Action> levels = new Dictionary<object, Action>();
        static readonly Dictionary<int, string> levelNames = new Dictionary<int, string>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly HashSet<string> reported = new HashSet<string>();
        static int building;
        static object pendingLevel;

        /// <summary>Where the engine prints (page calls, log lines, script errors).</summary>
        public static TextWriter Out = Console.Out;
        /// <summary>Exceptions thrown by script callbacks; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static int LoadedLevel { get; private set; } = -1;

        /// <summary>Registers the builder of the level with that build index and name.</summary>
        public static void RegisterLevel(int index, string name, Action build)
        {
            levels[index] = build;
            levels[name] = build;
            levelNames[index] = name;
        }

        /// <summary>Takes a built object (with its children) out of the scene and keeps it as a prefab.</summary>
        public static T Prefab<T>(T root) where T : Object
        {
            var go = root is Component c ? c.gameObject : (GameObject)(Object)root;
            foreach (var t in Descendants(go.transform))
            {
                Live.Remove(t.gameObject);
                built.Remove(t.gameObject);
                t.gameObject.isPrefab = true;
            }
            prefabs[go.name] = go;
            return root;
        }

        public static GameObject FindPrefab(string name) => prefabs.TryGetValue(name, out var p) ? p : null;

        /// <summary>Destroys every object and starts the clock again (between tests).</summary>
        public static void Reset()
        {
            foreach (var go in Live.ToList()) Remove(go);
            Live.Clear(); toDestroy.Clear(); coroutines.Clear(); built.Clear(); prefabs.Clear(); Errors.Clear();
            pendingLevel = null; LoadedLevel = -1; building = 0; Time.frameCount = 0;
            GUI.Reset(); Input.Reset(); Network.Reset(); MasterServer.Reset(); Physics.Reset();
        }

        /// <summary>Loads a level at once (the start loads level 0 this way).</summary>
        public static void LoadLevel(object level)
        {
            if (!levels.TryGetValue(level, out var build)) throw new ArgumentException("no level " + level);
            foreach (var go in Live.ToList()) if (!go.transform.root.gameObject.keepOnLoad) Remove(go);
            LoadedLevel = level is int i ? i : levelNames.First(p => p.Value == (string)level).Key;
            building++;
            try { build(); } finally { building--; }
            var created = built.ToList();
            built.Clear();
            foreach (var go in created) if (!go.isPrefab && !go.destroyed) Awaken(go);
        }

        internal static void RequestLoad(object level) => pendingLevel = level;

        /// <summary>Runs one frame in the engine's order.</summary>
        public static void Frame()
        {
            if (Network.isMessageQueueRunning) Network.Pump();
            foreach (var b in Behaviours()) if (!b.started) { b.started = true; Invoke(b, "Start"); }
            Each("FixedUpdate");
            Physics.Step();
            Each("Update");
            // Each coroutine here steps once per frame whatever it yielded, whereas Unity holds a
            // coroutine until a WaitForSeconds or similar yield is done.
            foreach (var co in coroutines.ToList()) Step(co);
            Each("LateUpdate");
            Animation.Step();
            GUI.BeginPass();
            // OnGUI runs once per frame here; Unity calls it several times per frame, once for
            // each layout, repaint and input event.
            foreach (var b in Behaviours()) { Invoke(b, "OnGUI"); GUI.RunPendingWindows(); }
            GUI.EndPass();
            Input.EndFrame();
            foreach (var o in toDestroy.ToList()) if (o is GameObject go) Remove(go); else Remove((Component)o);
            toDestroy.Clear();
            if (pendingLevel != null) { var level = pendingLevel; pendingLevel = null; LoadLevel(level); }
            Time.frameCount++;
        }

        /// <summary>Sends a message to every live behaviour (network events).</summary>
        public static void Broadcast(string method, params object[] args)
        {
            foreach (var b in Behaviours()) Invoke(b, method, args);
        }

        internal static IEnumerable<MonoBehaviour> Behaviours() =>
            Live.ToList().Where(g => g.active && !g.destroyed).SelectMany(g => g.components.ToList())
                .OfType<MonoBehaviour>().Where(b => b.enabled && !b.destroyed);

        static void Each(string method)
        {
            foreach (var b in Behaviours()) if (b.started) Invoke(b, method);
        }

        internal static void Register(GameObject go)
        {
            Live.Add(go);
            go.awoken = building == 0;
            if (building > 0) built.Add(go);
        }

        internal static void Awaken(GameObject go)
        {
            go.awoken = true;
            foreach (var c in go.components.ToList()) Awaken(c);
        }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            Invoke(b, "Awake");
            Invoke(b, "Main");
        }

        internal static void Send(GameObject go, string method, object[] args)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) Invoke(b, method, args);
        }

        internal static MethodInfo FindMethod(Type type, string name, int arity)
        {
            var key = (type, name, arity);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == arity);
            return methods[key] = m;
        }

        /// <summary>Calls a script method by name if the behaviour has it; an IEnumerator result runs as a coroutine.</summary>
        internal static bool Invoke(MonoBehaviour b, string method, params object[] args)
        {
            var m = FindMethod(b.GetType(), method, args.Length);
            if (m == null) return false;
            try
            {
                if (m.Invoke(b, args) is IEnumerator routine) StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e) { Fail(b.GetType().Name + "." + method, e.InnerException); }
            return true;
        }

        internal static void Fail(string where, Exception e)
        {
            Errors.Add(e);
            var line = "error: " + where + ": " + e.GetType().Name + ": " + e.Message;
            Out.WriteLine(line);
            if (reported.Add(line)) Console.Error.WriteLine(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (Step(co)) coroutines.Add(co);
            return co;
        }

        static bool Step(Coroutine co)
        {
            bool more = false;
            try { more = !co.owner.destroyed && co.routine.MoveNext(); }
            catch (Exception e) { Fail(co.owner.GetType().Name + " coroutine", e); }
            if (!more) coroutines.Remove(co);
            return more;
        }

        internal static void Destroy(Object obj)
        {
            if (obj is Component || obj is GameObject) toDestroy.Add(obj);
        }

        static void Remove(GameObject go)
        {
            foreach (var t in Descendants(go.transform).Reverse())
            {
                Live.Remove(t.gameObject);
                t.gameObject.destroyed = true;
                foreach (var c in t.gameObject.components) c.destroyed = true;
            }
            go.transform.parent = null;
            Physics.Forget(go);
        }

        static void Remove(Component c)
        {
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        internal static IEnumerable<Transform> Descendants(Transform t) => new[] { t }.Concat(t.children.ToList().SelectMany(Descendants));

        /// <summary>
        /// Instantiate: clones the whole hierarchy of the original's object. Each component is a new
        /// instance whose serialisable public fields are copied, references into the original
        /// hierarchy pointing at the clone. beforeAwake runs before the clones' Awake.
        /// </summary>
        internal static Object Clone(Object original, Vector3 position, Quaternion rotation, Action<GameObject> beforeAwake)
        {
            var src = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var srcs = Descendants(src.transform).ToList();
            foreach (var t in srcs)
            {
                var go = new GameObject(t.gameObject.name) { tag = t.gameObject.tag, layer = t.gameObject.layer, active = t.gameObject.active };
                go.awoken = false;
                built.Remove(go);
                map[t.gameObject] = go;
                map[t] = go.transform;
                foreach (var c in t.gameObject.components.Skip(1))
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType());
                    copy.gameObjectRef = go;
                    go.components.Add(copy);
                    map[c] = copy;
                }
            }
            foreach (var t in srcs)
            {
                var ct = (Transform)map[t];
                ct.position = t.position;
                ct.rotation = t.rotation;
                ct.localScale = t.localScale;
                if (t != src.transform) ct.parent = (Transform)map[t.parentRef];
                foreach (var c in t.gameObject.components.Skip(1)) CopyFields(c, map[c], map);
            }
            var root = (GameObject)map[src];
            root.transform.position = position;
            root.transform.rotation = rotation;
            beforeAwake?.Invoke(root);
            // Awake runs here even for a clone whose object is inactive, whereas Unity defers it
            // until the object is activated.
            foreach (var t in srcs) Awaken((GameObject)map[t.gameObject]);
            return map[original];
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (Serialisable(f.FieldType)) f.SetValue(to, MapValue(f.GetValue(from), map));
        }

        /// <summary>
        /// Only public fields of value, string, engine-object, GUIStyle or array type are copied.
        /// Unity's Instantiate also copies Lists, [Serializable] class fields and [SerializeField]
        /// private fields.
        /// </summary>
        static bool Serialisable(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t == typeof(GUIStyle)
            || (t.IsArray && Serialisable(t.GetElementType()));

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var mapped)) return mapped;
            if (value is System.Array a && !(value is string))
            {
                var copy = System.Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(MapValue(a.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static int loadedLevel => Engine.LoadedLevel;

        public static void LoadLevel(string name) => Engine.RequestLoad(name);
        public static void LoadLevel(int index) => Engine.RequestLoad(index);

        /// <summary>The web page that would run this is not there: the call is printed.</summary>
        public static void ExternalEval(string script) => Engine.Out.WriteLine("page: " + script);

        /// <summary>
        /// This calls nothing and only prints the call, where Unity's web player would call the
        /// named JavaScript function on the hosting page.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args) =>
            Engine.Out.WriteLine("page: " + functionName + "(" + string.Join(", ", args.Select(a => a is string s ? "\"" + s + "\"" : Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture))) + ")");
    }
}
