// Stand-in for the Unity player loop: the host's part of Unity. It keeps the scene's objects, sends
// the script messages by name in Unity's order, runs coroutines and invokes, the plain 2D trigger
// physics, scene loads through builders that the host registers, destroys at the end of the frame,
// and a reset that clears every static of the game as a new play session would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double resumeAt;
        internal int frame;
        internal bool done;
    }

    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Collider2D> colliders = new List<Collider2D>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        static List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static HashSet<long> triggerPairs = new HashSet<long>();
        static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        static bool quitRequested;
        internal static Scene activeScene;
        internal static bool inFixedStep;
        internal static double time, unscaledTime, fixedTime;
        internal static RenderTexture screenTexture;

        /// <summary>The length of one frame in unscaled seconds (50 frames a second).</summary>
        public static float FrameTime = 0.02f;
        /// <summary>Whether Debug messages are printed to the console.</summary>
        public static bool LogToConsole = true;
        /// <summary>Every message that Debug wrote since the reset.</summary>
        public static List<string> Log = new List<string>();
        public static bool HasQuit { get; private set; }
        public static int FrameCount { get; private set; }

        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float rate;
        }

        // The initial value of every static field of the engine and the game, taken once.
        static readonly Dictionary<FieldInfo, object> initial = new Dictionary<FieldInfo, object>();

        /// <summary>
        /// Ends the play session: destroys every object and sets every static field of the engine
        /// and of the game's assemblies back to its initial value, as Unity's domain reload does.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in objects) MarkDestroyed(go);
            if (initial.Count == 0) Snapshot(Assembly.GetCallingAssembly());
            foreach (var kv in initial) kv.Key.SetValue(null, Fresh(kv.Value));
        }

        static void Snapshot(Assembly caller)
        {
            var unity = typeof(Object).Assembly;
            var found = new List<Assembly> { unity };
            var queue = new Queue<Assembly>(new[] { caller });
            while (queue.Count > 0)
            {
                foreach (var name in queue.Dequeue().GetReferencedAssemblies())
                {
                    var asm = Assembly.Load(name);
                    if (found.Contains(asm) || !asm.GetReferencedAssemblies().Any(n => n.Name == unity.GetName().Name)) continue;
                    found.Add(asm);
                    queue.Enqueue(asm);
                }
            }
            foreach (var t in found.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters))
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) initial[f] = Fresh(f.GetValue(null));
            }
        }

        // A new collection or helper object for a mutable initial value; the value itself otherwise.
        static object Fresh(object v)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
            if (v is Array a) return a.Clone();
            var ctor = v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : v;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
        }

        /// <summary>Registers a scene by name, in build order; the builder creates its objects.</summary>
        public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        internal static int SceneCount { get { return scenes.Count; } }
        internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].Key : null; }

        /// <summary>Loads the first scene, as the player does on start.</summary>
        public static void Start(string scene) { LoadSceneNow(scene); }
        internal static void RequestScene(string name) { pendingScene = name; }
        internal static void RequestQuit() { quitRequested = true; }

        /// <summary>A prefab: an object kept outside the scene, only to be instantiated.</summary>
        public static GameObject Prefab(string name) { return new GameObject(name, true); }

        /// <summary>Sets a field by name, as the Inspector does in a scene file.</summary>
        public static T Set<T>(T target, string field, object value) where T : class
        {
            Serializer.Find(target.GetType(), field).SetValue(target, value);
            return target;
        }
        public static object Get(object target, string field) { return Serializer.Find(target.GetType(), field).GetValue(target); }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !HasQuit; i++) Frame();
        }
        public static void RunSeconds(float seconds)
        {
            double end = unscaledTime + seconds - 1e-6;
            while (unscaledTime < end && !HasQuit) Frame();
        }
        /// <summary>Runs frames until the condition holds; false if maxSeconds passed first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = unscaledTime + maxSeconds;
            while (!condition())
            {
                if (unscaledTime >= end || HasQuit) return false;
                Frame();
            }
            return true;
        }

        /// <summary>One frame of the player loop.</summary>
        public static void Frame()
        {
            if (HasQuit) return;
            // Every frame lasts exactly FrameTime unscaled seconds, however long the frame's work
            // takes, while Unity's frame times follow real time.
            float dt = FrameTime * Time.timeScale;
            unscaledTime += FrameTime;
            time += dt;
            Time.deltaTimeValue = dt;
            Time.unscaledDeltaTimeValue = FrameTime;

            RunStarts();
            while (fixedTime + Time.fixedDeltaTime <= time + 1e-7)
            {
                fixedTime += Time.fixedDeltaTime;
                inFixedStep = true;
                Broadcast("FixedUpdate");
                StepPhysics();
                inFixedStep = false;
                StepCoroutines(c => c.wait is WaitForFixedUpdate);
            }
            RunStarts();
            Broadcast("Update");
            foreach (var inv in invokes.Where(i => i.due <= time + 1e-7).ToArray())
            {
                if (!inv.owner || !inv.owner.gameObject.activeInHierarchy) { invokes.Remove(inv); continue; }
                if (inv.rate < 0) invokes.Remove(inv); else inv.due += Math.Max(inv.rate, 1e-4);
                Send(inv.owner, inv.method);
            }
            StepCoroutines(c => c.frame < FrameCount && (c.wait == null || (c.wait is WaitForSeconds && c.resumeAt <= time + 1e-7)
                || (c.wait is CustomYieldInstruction y && !y.keepWaiting) || (c.wait is Coroutine w && w.done)));
            Broadcast("LateUpdate");
            foreach (var b in behaviours.ToArray())
            {
                if (!b.isOn || b.destroyed) continue;
                var cam = b.GetComponent<Camera>();
                if (cam == null || !cam.isActiveAndEnabled) continue;
                if (screenTexture == null || screenTexture.width != Screen.width || screenTexture.height != Screen.height)
                    screenTexture = new RenderTexture(Screen.width, Screen.height, 24);
                Send(b, "OnRenderImage", screenTexture, null);
            }
            Broadcast("OnGUI");
            Input.EndFrame();
            foreach (var d in destroyQueue.ToArray())
            {
                if (d.Value > time + 1e-7) continue;
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            FrameCount++;
            if (quitRequested) QuitNow();
            else if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadSceneNow(s);
            }
        }

        static void RunStarts()
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.isOn && !b.started && !b.destroyed && !b.pendingDestroy)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.isOn && !b.destroyed && b.started) Send(b, message);
        }

        static MethodInfo Message(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (messages.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return messages[key] = m;
        }

        /// <summary>Calls a message by name at any access level; an exception is logged and the frame goes on.</summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var m = Message(b.GetType(), message, args.Length);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, args);
                if (r is IEnumerator e) StartCoroutine(b, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        /// <summary>Brings the scripts of an object and its children in line with its active and enabled state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            bool active = !go.IsAsset && go.activeInHierarchy;
            foreach (var c in go.components.ToArray())
            {
                var b = c as Behaviour;
                if (b == null || b.destroyed) continue;
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    if (b is MonoBehaviour m)
                    {
                        Serializer.Fill(m);
                        Send(m, "Awake");
                    }
                }
                if (b.destroyed || go.destroyed) continue;
                bool on = active && go.activeInHierarchy && b.enabledValue;
                if (on && !b.isOn)
                {
                    b.isOn = true;
                    if (b is MonoBehaviour m) Send(m, "OnEnable");
                }
                else if (!on && b.isOn)
                {
                    b.isOn = false;
                    if (b is MonoBehaviour m) Send(m, "OnDisable");
                }
                if (!go.activeInHierarchy && b is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            if (obj is MonoBehaviour m) m.pendingDestroy = true;
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                go.destroyed = true;
                go.transform.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform) DestroyNow(((Transform)obj).gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                if (b.isOn)
                {
                    b.isOn = false;
                    if (b is MonoBehaviour m) Send(m, "OnDisable");
                }
                if (b is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    invokes.RemoveAll(i => i.owner == mb);
                    if (b.awoken) Send(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
            }
            if (c is Collider2D col) colliders.Remove(col);
            c.destroyed = true;
        }

        static void LoadSceneNow(string name)
        {
            int index = scenes.FindIndex(s => s.Key == name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parentValue == null && !go.dontDestroy && !go.asset) DestroyNow(go);
            activeScene = new Scene(name);
            scenes[index].Value();
            SceneManager.RaiseSceneLoaded(activeScene);
        }

        static void QuitNow()
        {
            Broadcast("OnApplicationQuit");
            foreach (var b in behaviours.ToArray())
                if (b.isOn && !b.started) Send(b, "OnApplicationQuit");
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parentValue == null && !go.asset) DestroyNow(go);
            HasQuit = true;
        }

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneHierarchy(srcRoot, map, pairs);
            root.name = srcRoot.name + "(Clone)";
            foreach (var p in pairs)
            {
                if (p.Key is Behaviour sb) ((Behaviour)p.Value).enabledValue = sb.enabledValue;
                Serializer.CopyFields(p.Key, p.Value, map, 0);
                Serializer.Fill(p.Value);
            }
            if (parent != null)
            {
                root.transform.parentValue = parent;
                parent.children.Add(root.transform);
            }
            if (placed)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            Refresh(root);
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            if (src.transform is RectTransform rt)
            {
                go.transform.ReplaceWith(new RectTransform());
                ((RectTransform)go.transform).sizeDelta = rt.sizeDelta;
            }
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfValue = src.activeSelfValue;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in src.transform.children)
            {
                var cg = CloneHierarchy(child.gameObject, map, pairs);
                cg.transform.parentValue = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.owner != owner) continue;
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void StepCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
                if (ready(c)) Step(c);
            }
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; coroutines.Remove(c); return; }
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    c.done = true;
                    coroutines.Remove(c);
                    return;
                }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                if (y is CustomYieldInstruction cy && !cy.keepWaiting) continue;
                c.wait = y;
                c.frame = FrameCount;
                if (y is WaitForSeconds w) c.resumeAt = time + w.seconds;
                return;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = time + delay, rate = rate });
        }

        /// <summary>
        /// Only pairs with at least one trigger are found. Solid pairs get no collision response
        /// and no OnCollisionEnter2D. No Rigidbody2D is needed, while Unity sends trigger messages
        /// only when at least one of the two colliders has a Rigidbody2D.
        /// </summary>
        static void StepPhysics()
        {
            var active = colliders.Where(c => !c.destroyed && c.enabled && !c.gameObject.IsAsset && c.gameObject.activeInHierarchy).ToArray();
            var now = new HashSet<long>();
            var events = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < active.Length; i++)
            {
                for (int j = i + 1; j < active.Length; j++)
                {
                    Collider2D a = active[i], b = active[j];
                    if (a.gameObject == b.gameObject || (!a.isTrigger && !b.isTrigger)) continue;
                    if (Physics2D.GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) || !a.Overlaps(b)) continue;
                    long key = ((long)a.id << 32) | (uint)b.id;
                    now.Add(key);
                    events.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                }
            }
            // A pair that stopped overlapping simply drops out of triggerPairs. Unlike Unity, no
            // OnTriggerExit2D is sent, including for a pair whose collider was disabled or
            // destroyed.
            var before = triggerPairs;
            triggerPairs = now;
            foreach (var p in events)
            {
                long key = ((long)p.Key.id << 32) | (uint)p.Value.id;
                string message = before.Contains(key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                SendToObject(p.Key, message, p.Value);
                SendToObject(p.Value, message, p.Key);
            }
        }

        // Trigger messages reach every script of the object, enabled or not, as in Unity.
        static void SendToObject(Collider2D self, string message, Collider2D other)
        {
            if (self.destroyed || other.destroyed) return;
            foreach (var c in self.gameObject.components.ToArray())
                if (c is MonoBehaviour m && !m.destroyed && m.awoken) Send(m, message, other);
        }
    }
}
