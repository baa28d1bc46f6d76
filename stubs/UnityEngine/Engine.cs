// Stand-in for the Unity engine's player loop: the world of objects, the life cycle (Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, destruction, scene loading,
// the trigger and collision contacts that the host reports, and the console that catches and counts errors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Simulates Unity's player loop in managed code. The host calls Frame or Run, and each frame
    /// advances a fixed 0.02 s, scaled by Time.timeScale. A frame sends Start, FixedUpdate, Update
    /// and LateUpdate by reflection, steps coroutines and due Invoke calls, then runs due
    /// destructions and any pending scene load. Messages go through Send, which caches method
    /// lookups and passes exceptions to Catch, where they are printed and counted in Errors.
    /// Trigger and collision contacts are not worked out from positions; the host reports them
    /// through Touch, Leave, Part and Hit.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        /// <summary>Where Debug prints; the console when null.</summary>
        public static TextWriter Output;
        /// <summary>Errors and exceptions logged since the last Reset.</summary>
        public static readonly List<string> Errors = new List<string>();
        public static int FrameCount { get; private set; }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        public static IEnumerable<GameObject> AllObjects { get { return Objects.ToList(); } }
        internal static readonly List<Component> Components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Tuple<MonoBehaviour, string, double>> invokes = new List<Tuple<MonoBehaviour, string, double>>();
        static readonly List<Tuple<Object, double>> toDestroy = new List<Tuple<Object, double>>();
        static readonly List<Overlap> overlaps = new List<Overlap>();
        static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();
        static string pendingScene;
        static bool building;
        internal static string activeScene = "";
        internal static double time;

        class Overlap
        {
            public Collider a, b;
            public bool touching;
        }

        public static void Reset()
        {
            foreach (var go in Objects.ToList()) go.destroyed = true;
            foreach (var c in Components) c.destroyed = true;
            Objects.Clear();
            Components.Clear();
            coroutines.Clear();
            invokes.Clear();
            toDestroy.Clear();
            overlaps.Clear();
            Errors.Clear();
            pendingScene = null;
            building = false;
            activeScene = "";
            time = 0;
            FrameCount = 0;
            Time.timeScale = 1f;
            UnityEngine.SceneManagement.SceneManager.ClearHandlers();
        }

        public static void Print(string line)
        {
            (Output ?? Console.Out).WriteLine(line);
        }

        internal static void LogError(string line)
        {
            Errors.Add(line);
            Print(line);
        }

        /// <summary>Runs an action as Unity runs a message: an exception is printed and counted, and the run goes on.</summary>
        public static void Catch(Action action, string where)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                var frame = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
                LogError(e.GetType().Name + ": " + e.Message + " (in " + where + ") " + frame);
            }
        }

        // ---- frames ----

        public static void Frame()
        {
            FrameCount++;
            Time.deltaTime = FrameTime * Time.timeScale;
            time += Time.deltaTime;
            foreach (var b in Behaviours())
            {
                if (!b.destroyed && b.live && !b.started)
                {
                    b.started = true;
                    Send(b, "Start", null);
                }
            }
            // FixedUpdate and OnTriggerStay run exactly once per frame while time runs. Unity
            // instead runs as many fixed steps as fit into the elapsed time, so with timeScale 2
            // and the default fixed step it runs two per frame, where this stub runs one.
            if (Time.timeScale > 0f)
            {
                Broadcast("FixedUpdate");
                foreach (var o in overlaps.ToList()) UpdateOverlap(o, true);
            }
            Broadcast("Update");
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (co.stepFrame != FrameCount && time >= co.resumeAt - 1e-6) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var inv in invokes.ToList())
            {
                if (time < inv.Item3 - 1e-6) continue;
                invokes.Remove(inv);
                if (!inv.Item1.destroyed) Send(inv.Item1, inv.Item2, null);
            }
            Broadcast("LateUpdate");
            DestroyDue();
            if (pendingScene != null) DoLoadScene();
        }

        static void DestroyDue()
        {
            foreach (var d in toDestroy.ToList())
            {
                if (time < d.Item2 - 1e-6) continue;
                toDestroy.Remove(d);
                DestroyNow(d.Item1);
            }
        }

        /// <summary>Runs frames for that many seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Frame();
        }

        static IEnumerable<MonoBehaviour> Behaviours() { return Components.OfType<MonoBehaviour>().ToList(); }

        static void Broadcast(string message)
        {
            foreach (var b in Behaviours())
                if (!b.destroyed && b.live && b.started) Send(b, message, null);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = Tuple.Create(type, name, argCount);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            methods[key] = m;
            return m;
        }

        internal static void Send(MonoBehaviour b, string message, object[] args)
        {
            var m = FindMethod(b.GetType(), message, args == null ? 0 : args.Length);
            if (m == null) return;
            var parameters = m.GetParameters();
            for (int i = 0; args != null && i < args.Length; i++)
                if (args[i] != null && !parameters[i].ParameterType.IsInstanceOfType(args[i]) && args[i] is IConvertible)
                    args[i] = Convert.ChangeType(args[i], parameters[i].ParameterType);
            Catch(() =>
            {
                var result = m.Invoke(b, args);
                if (result is IEnumerator routine) StartCoroutine(b, routine, null);
            }, b.GetType().Name + "." + message);
        }

        static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed && !go.destroyed && go.activeInHierarchy) Send(b, message, new[] { arg });
        }

        public static void Quit()
        {
            foreach (var b in Behaviours())
                if (!b.destroyed && b.awoken && b.gameObject.activeInHierarchy) Send(b, "OnApplicationQuit", null);
        }

        // ---- objects and the life cycle ----

        internal static void Register(GameObject go) { Objects.Add(go); }

        internal static GameObject RootOf(Object obj)
        {
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            return go.transform.root.gameObject;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!req.m_Type0.IsAbstract && go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0);
            return Attach(go, type);
        }

        internal static Component Attach(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            Components.Add(c);
            Fill(c, type, 0);
            if (c is MonoBehaviour) RefreshActivation(go);
            return c;
        }

        /// <summary>Fills null serialized fields as Unity's scene loading does.</summary>
        static void Fill(object target, Type type, int depth)
        {
            if (depth > 6) return;
            for (var t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f) || f.GetValue(target) != null) continue;
                    var ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), new int[ft.GetArrayRank()]);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && ft.GetCustomAttribute<SerializableAttribute>() != null)
                    {
                        value = ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : RuntimeHelpers.GetUninitializedObject(ft);
                        Fill(value, ft, depth + 1);
                    }
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
                && !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        internal static void RefreshActivation(GameObject go)
        {
            if (building || go.destroyed) return;
            foreach (var t in go.transform.Subtree().ToList())
            {
                bool activeHere = t.gameObject.activeInHierarchy;
                foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.destroyed) continue;
                    if (activeHere && !b.awoken)
                    {
                        b.awoken = true;
                        Send(b, "Awake", null);
                    }
                    bool shouldLive = b.awoken && b.enabled && t.gameObject.activeInHierarchy && !b.destroyed;
                    if (shouldLive && !b.live)
                    {
                        b.live = true;
                        Send(b, "OnEnable", null);
                    }
                    else if (!shouldLive && b.live)
                    {
                        b.live = false;
                        Send(b, "OnDisable", null);
                    }
                    if (!t.gameObject.activeInHierarchy) StopCoroutines(b, c => true);
                }
            }
        }

        static void EndBuild()
        {
            building = false;
            foreach (var b in Behaviours())
            {
                if (b.destroyed || !b.gameObject.activeInHierarchy) continue;
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake", null);
                }
                if (!b.live && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.live = true;
                    Send(b, "OnEnable", null);
                }
            }
        }

        internal static IEnumerable<Component> FindAll(Type type)
        {
            return Components.Where(c => !c.destroyed && c.gameObject.activeInHierarchy && type.IsInstanceOfType(c)).ToList();
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            toDestroy.Add(Tuple.Create(obj, time + delay));
        }

        /// <summary>
        /// Passing a Transform here marks it destroyed without removing it from its object. Unity
        /// instead refuses to destroy a Transform component and logs an error.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            var dying = go != null ? go.transform.Subtree().SelectMany(t => t.gameObject.components).ToList() : new List<Component> { (Component)obj };
            foreach (var b in dying.OfType<MonoBehaviour>())
            {
                if (!b.live) continue;
                b.live = false;
                Send(b, "OnDisable", null);
            }
            foreach (var b in dying.OfType<MonoBehaviour>())
                if (b.awoken) Send(b, "OnDestroy", null);
            foreach (var c in dying)
            {
                c.destroyed = true;
                Components.Remove(c);
                if (!(c is Transform)) c.gameObject.components.Remove(c);
            }
            if (go != null)
            {
                foreach (var t in dying.OfType<Transform>())
                {
                    t.gameObject.destroyed = true;
                    Objects.Remove(t.gameObject);
                }
                var root = (Transform)dying[0];
                if (root.parentTransform != null) root.parentTransform.children.Remove(root);
            }
            overlaps.RemoveAll(o => o.a.destroyed || o.b.destroyed);
            coroutines.ForEach(c => { if (c.owner.destroyed) c.done = true; });
        }

        internal static Object Instantiate(Object original)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            var clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = source.transform.position;
            clone.transform.localRotation = source.transform.rotation;
            foreach (var pair in map.ToList())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            building = wasBuilding;
            RefreshActivation(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.active = source.active;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            if (parent != null)
            {
                copy.transform.parentTransform = parent;
                parent.children.Add(copy.transform);
            }
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1))
            {
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.gameObject = copy;
                copy.components.Add(d);
                Components.Add(d);
                map[c] = d;
            }
            foreach (var child in source.transform.children.ToList()) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsInitOnly && !engineType) continue;
                    if (engineType || Serialized(f)) f.SetValue(target, Remap(f.GetValue(source), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object o) return map.TryGetValue(o, out mapped) ? mapped : value;
            if (value is Array array && array.Rank == 1)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Unity does not serialize dictionaries, so its clone keeps the dictionary its own
            // field initializer made. Here the clone gets a shallow copy of the source's entries.
            if (value is IDictionary dict)
            {
                var copy = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry e in dict) copy[e.Key] = e.Value;
                return copy;
            }
            // An instance of a [Serializable] class, held directly or inside an array or list, is
            // returned as the same reference, so original and clone share it. Unity's Instantiate
            // gives the clone its own copy.
            return value;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.stepFrame = FrameCount;
            bool more = false;
            Catch(() => more = co.routine.MoveNext(), co.owner.GetType().Name + " coroutine");
            if (!more)
            {
                co.done = true;
                return;
            }
            // Only WaitForSeconds delays a coroutine here. Any other yielded value, including a
            // nested Coroutine or WaitForEndOfFrame, resumes on the next frame, where Unity would
            // wait for that coroutine to finish or for the end of the frame.
            var wait = co.routine.Current as WaitForSeconds;
            co.resumeAt = wait == null ? 0 : time + wait.seconds;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines)
                if (c.owner == (object)owner && which(c)) c.done = true;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(Tuple.Create(owner, method, time + delay));
        }

        // ---- scenes ----

        internal static void LoadScene(string name) { pendingScene = name; }

        static void DoLoadScene()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var go in Objects.ToList())
                if (!go.destroyed && go.transform.parentTransform == null && !go.dontDestroy) DestroyNow(go);
            toDestroy.RemoveAll(d => d.Item1 == null);
            activeScene = name;
            building = true;
            Catch(() => UnityEngine.SceneManagement.SceneManager.RaiseLoaded(name), "sceneLoaded");
            EndBuild();
            // what the new scene destroys in Awake is gone by the end of the frame that loaded it
            DestroyDue();
        }

        // ---- contacts reported by the host ----

        /// <summary>The colliders of a and b (and their children) touch: OnTriggerEnter, then OnTriggerStay each physics step.</summary>
        public static void Touch(GameObject a, GameObject b)
        {
            foreach (var ca in a.GetComponentsInChildren<Collider>())
            {
                foreach (var cb in b.GetComponentsInChildren<Collider>())
                {
                    if (ca.gameObject == cb.gameObject) continue;
                    var o = overlaps.FirstOrDefault(x => x.a == ca && x.b == cb || x.a == cb && x.b == ca);
                    if (o == null) overlaps.Add(o = new Overlap { a = ca, b = cb });
                    UpdateOverlap(o, false);
                }
            }
        }

        /// <summary>b leaves every contact but those with keep: OnTriggerExit for those that were touching.</summary>
        public static void Leave(GameObject b, GameObject keep)
        {
            foreach (var o in overlaps.ToList())
            {
                if (o.a.transform.IsChildOf(b.transform) && !o.b.transform.IsChildOf(keep.transform)) Part(o.b.gameObject, o.a.gameObject);
                else if (o.b.transform.IsChildOf(b.transform) && !o.a.transform.IsChildOf(keep.transform)) Part(o.a.gameObject, o.b.gameObject);
            }
        }

        /// <summary>a and b part: OnTriggerExit for the contacts that were touching.</summary>
        public static void Part(GameObject a, GameObject b)
        {
            foreach (var o in overlaps.ToList())
            {
                bool ab = o.a.transform.IsChildOf(a.transform) && o.b.transform.IsChildOf(b.transform);
                bool ba = o.a.transform.IsChildOf(b.transform) && o.b.transform.IsChildOf(a.transform);
                if (!ab && !ba) continue;
                overlaps.Remove(o);
                if (o.touching && !o.a.destroyed && !o.b.destroyed) Contact(o, "OnTriggerExit");
            }
        }

        /// <summary>A collision between a and b: OnCollisionEnter on both.</summary>
        public static void Hit(GameObject a, GameObject b)
        {
            var ca = a.GetComponentInChildren<Collider>();
            var cb = b.GetComponentInChildren<Collider>();
            SendToObject(a, "OnCollisionEnter", new Collision(cb, b));
            SendToObject(b, "OnCollisionEnter", new Collision(ca, a));
        }

        static void UpdateOverlap(Overlap o, bool physicsStep)
        {
            // One trigger collider is enough for trigger messages here. Unity also needs a
            // Rigidbody on one side of the contact.
            bool touching = Live(o.a) && Live(o.b) && (o.a.isTrigger || o.b.isTrigger);
            if (touching && !o.touching)
            {
                o.touching = true;
                Contact(o, "OnTriggerEnter");
            }
            else if (touching && physicsStep) Contact(o, "OnTriggerStay");
            else if (!touching) o.touching = false;
        }

        static bool Live(Collider c) { return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy; }

        static void Contact(Overlap o, string message)
        {
            SendToObject(o.a.gameObject, message, o.b);
            SendToObject(o.b.gameObject, message, o.a);
        }
    }
}
