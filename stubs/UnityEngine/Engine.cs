// Stand-in for the game engine's runtime: the frame loop with simulated time, messages called by name,
// coroutines, Invoke, object copies (Instantiate), destruction and scene loading. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Pending
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> awakeQueue = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, int> sceneIndex = new Dictionary<string, int>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static string pendingScene;
        static int busy, building, frame;
        internal static double now;
        internal static string sceneName = "";

        /// <summary>Builds the objects of a scene by name; set by the host.</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Runs one frame of dt simulated seconds.</summary>
        public static void Step(float dt)
        {
            busy++;
            try
            {
                frame++;
                now += dt;
                Time.deltaTime = dt;
                RunStarts();
                foreach (var mb in Live<MonoBehaviour>().ToList())
                {
                    if (mb.started && mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, "Update", true);
                }
                foreach (var p in invokes.ToList())
                {
                    if (p.due > now + 1e-6 || !invokes.Remove(p)) continue;
                    if (!p.owner.destroyed) Call(p.owner, p.method, false);
                }
                foreach (var co in coroutines.ToList())
                {
                    if (co.frame < frame && Ready(co)) Advance(co);
                }
                coroutines.RemoveAll(c => c.done || c.stopped);
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>Runs frames of 0.1 simulated seconds for that long.</summary>
        public static void Run(float seconds)
        {
            for (double left = seconds; left > 1e-6; left -= 0.1)
            {
                Step((float)Math.Min(0.1, left));
            }
        }

        /// <summary>Calls the named method (public or private, matching argument count) on every active MonoBehaviour.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            busy++;
            try
            {
                foreach (var mb in Live<MonoBehaviour>().ToList())
                {
                    if (!mb.destroyed && mb.go.activeInHierarchy) Call(mb, message, true, args ?? new object[0]);
                }
            }
            finally
            {
                Leave();
            }
        }

        /// <summary>Loads a scene: at the end of the current frame or message, or at once when none runs.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = name;
            if (busy == 0) Leave();
        }

        /// <summary>Builds objects with their Awake/OnEnable held back until build returns, as a scene loads.</summary>
        public static void Build(Action build)
        {
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
                if (building == 0) FlushAwakes();
            }
        }

        /// <summary>A prefab: an object outside the scene (no messages, not found) that Instantiate copies.</summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { isPrefab = true };
        }

        /// <summary>Live components of type T, inactive ones too (prefabs left out).</summary>
        public static IEnumerable<T> AllComponents<T>()
        {
            return Live<T>().ToList();
        }

        /// <summary>Tests: forgets every object, in-memory PlayerPrefs, and sets time to 0.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList())
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            startQueue.Clear();
            awakeQueue.Clear();
            destroyQueue.Clear();
            sceneIndex.Clear();
            pendingScene = null;
            busy = building = frame = 0;
            now = 0;
            Time.deltaTime = 0;
            sceneName = "";
            PlayerPrefs.FilePath = null;
            PlayerPrefs.Clear();
            Application.ClearLogHandlers();
        }

        // Runs an action as a message: scene loads and destroys it asks for wait until it returns.
        internal static void Busy(Action action)
        {
            busy++;
            try
            {
                action();
            }
            finally
            {
                Leave();
            }
        }

        static IEnumerable<T> Live<T>()
        {
            foreach (var go in objects.ToList())
            {
                if (go.destroyed || PrefabRoot(go)) continue;
                foreach (var c in go.components.ToList())
                {
                    if (c is T) yield return (T)(object)c;
                }
            }
        }

        static bool PrefabRoot(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                if (t.go.isPrefab) return true;
            }
            return false;
        }

        static void Leave()
        {
            if (busy > 1)
            {
                busy--;
                return;
            }
            busy = 1;
            try
            {
                while (destroyQueue.Count > 0 || pendingScene != null)
                {
                    if (destroyQueue.Count > 0)
                    {
                        var list = destroyQueue.ToList();
                        destroyQueue.Clear();
                        foreach (var o in list) DestroyNow(o);
                        continue;
                    }
                    string scene = pendingScene;
                    pendingScene = null;
                    DoLoad(scene);
                }
            }
            finally
            {
                busy = 0;
            }
        }

        static void DoLoad(string name)
        {
            foreach (var go in objects.ToList())
            {
                if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed) DestroyNow(go);
            }
            var kept = objects.ToList();
            // OnLevelWasLoaded gets the order in which each scene name was first loaded (the first
            // scene is 0), not a build-settings index as in Unity.
            if (!sceneIndex.ContainsKey(name)) sceneIndex[name] = sceneIndex.Count;
            sceneName = name;
            Debug.Log("Loading scene " + name);
            if (SceneBuilder != null) Build(() => SceneBuilder(name));
            foreach (var go in kept)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var mb in go.GetComponents<MonoBehaviour>()) Call(mb, "OnLevelWasLoaded", true, sceneIndex[name]);
            }
        }

        // ---- life cycle ----

        internal static void Added(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null && c.go.activeInHierarchy) Activate(mb);
        }

        internal static void ActiveChanged(GameObject root, bool active)
        {
            foreach (var go in root.transform.Subtree())
            {
                if (go.activeInHierarchy != active) continue;
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                {
                    // On deactivation, coroutines are stopped but OnDisable is not called, unlike
                    // Unity, which calls OnDisable on each enabled component.
                    if (active) Activate(mb);
                    else StopAll(mb);
                }
            }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (building > 0)
            {
                if (!awakeQueue.Contains(mb)) awakeQueue.Add(mb);
                return;
            }
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", true);
            }
            if (!mb.enabled || mb.destroyed || !mb.go.activeInHierarchy) return;
            Call(mb, "OnEnable", true);
            if (!mb.started && !mb.queued)
            {
                mb.queued = true;
                startQueue.Add(mb);
            }
        }

        static void FlushAwakes()
        {
            var list = awakeQueue.ToList();
            awakeQueue.Clear();
            Busy(() =>
            {
                foreach (var mb in list) Activate(mb);
            });
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10 && startQueue.Count > 0; pass++)
            {
                bool progress = false;
                foreach (var mb in startQueue.ToList())
                {
                    if (mb.destroyed)
                    {
                        startQueue.Remove(mb);
                        continue;
                    }
                    if (!mb.enabled || !mb.go.activeInHierarchy) continue;
                    startQueue.Remove(mb);
                    mb.started = true;
                    progress = true;
                    var routine = Call(mb, "Start", true) as IEnumerator;
                    if (routine != null) StartCoroutine(mb, routine);
                }
                if (!progress) break;
            }
        }

        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            // Unity delays destruction until after the current frame's update loop; here an object
            // goes at once when no frame, message or build runs, and otherwise when the running
            // one returns.
            if (busy == 0 && building == 0) DestroyNow(obj);
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var comp = obj as Component;
            if (comp is Transform)
            {
                Debug.LogError("A Transform cannot be destroyed; destroy its GameObject");
                return;
            }
            if (comp != null)
            {
                Gone(comp);
                comp.go.components.Remove(comp);
                return;
            }
            var root = obj as GameObject;
            if (root == null)
            {
                obj.destroyed = true;
                return;
            }
            var all = root.transform.Subtree().ToList();
            foreach (var go in all)
            {
                foreach (var c in go.components.ToList()) Gone(c);
            }
            foreach (var go in all)
            {
                go.destroyed = true;
                objects.Remove(go);
            }
            var parent = root.transform.parent;
            if (parent != null) parent.children.Remove(root.transform);
        }

        static void Gone(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopAll(mb);
                invokes.RemoveAll(p => p.owner == mb);
                // OnDestroy comes without OnDisable first, unlike Unity, which calls OnDisable on
                // an enabled component before OnDestroy.
                if (mb.awoken) Call(mb, "OnDestroy", true);
            }
            c.destroyed = true;
        }

        // ---- messages ----

        static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argc && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a method by name; exceptions are logged. Returns its result.</summary>
        internal static object Call(MonoBehaviour target, string name, bool optional, params object[] args)
        {
            var m = Find(target.GetType(), name, args.Length);
            if (m == null && args.Length > 0)
            {
                m = Find(target.GetType(), name, 0);
                args = new object[0];
            }
            if (m == null)
            {
                if (!optional) Debug.LogError("No method " + name + " on " + target.GetType().Name);
                return null;
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done && !co.stopped) coroutines.Add(co);
            return co;
        }

        static void StopAll(MonoBehaviour mb)
        {
            foreach (var co in coroutines)
            {
                if (co.owner == mb) co.stopped = true;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.stopped || co.done) return false;
            if (co.owner.destroyed || !co.owner.go.activeInHierarchy)
            {
                co.stopped = true;
                return false;
            }
            var other = co.wait as Coroutine;
            if (other != null) return other.done || other.stopped;
            if (co.wait is WaitForSeconds) return now + 1e-6 >= co.until;
            // Any other yielded value, null included, resumes on the next Step; types such as
            // WaitForEndOfFrame get no timing of their own here, unlike Unity.
            return true;
        }

        static void Advance(Coroutine co)
        {
            co.frame = frame;
            co.wait = null;
            while (!co.stopped)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        return;
                    }
                    continue;
                }
                var y = top.Current;
                var inner = y as IEnumerator;
                if (inner != null)
                {
                    co.stack.Push(inner);
                    continue;
                }
                var wfs = y as WaitForSeconds;
                if (wfs != null) co.until = now + wfs.seconds;
                co.wait = y;
                return;
            }
        }

        // ---- copies ----

        internal static T Instantiate<T>(T original) where T : Object
        {
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null) throw new ArgumentException("Instantiate needs a GameObject or a Component");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = null;
            building++;
            try
            {
                copy = CopyTree(srcGo, null, map, pairs);
                copy.name = srcGo.name + "(Clone)";
                foreach (var p in pairs) CopyFields(p.Key, p.Value, p.Key.GetType(), map);
            }
            finally
            {
                building--;
            }
            if (building == 0) FlushAwakes();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            go.self = src.self;
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform, go.transform));
            if (parent != null)
            {
                go.transform.parentT = parent;
                parent.children.Add(go.transform);
            }
            foreach (var c in src.components.Skip(1))
            {
                var nc = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (var c in go.components) Added(c);
            foreach (var child in src.transform.children)
            {
                CopyTree(child.go, go.transform, map, pairs);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly && !f.FieldType.IsValueType && f.FieldType != typeof(string)) continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    object v = f.GetValue(src);
                    // Value-typed and Object-reference fields are copied whether serialized or
                    // not, private ones too, unlike Unity's Instantiate, which copies only
                    // serialized fields; only other reference types need to be public or marked
                    // SerializeField.
                    if (v == null || v is string || f.FieldType.IsValueType || v is Object)
                    {
                        f.SetValue(dst, Remap(v, map));
                    }
                    else if (serialized || v is UnityEventBase)
                    {
                        f.SetValue(dst, CopyValue(v, map));
                    }
                }
            }
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            object mapped;
            return v != null && map.TryGetValue(v, out mapped) ? mapped : v;
        }

        // Serialized values are copied deeply: lists, arrays, events and [Serializable] classes.
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object) return Remap(v, map);
            var ev = v as UnityEventBase;
            if (ev != null) return ev.Copy(o => Remap(o, map));
            var arr = v as Array;
            if (arr != null)
            {
                var na = (Array)arr.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map), i);
                return na;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) nl.Add(CopyValue(item, map));
                return nl;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
            {
                var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, n, type, map);
                return n;
            }
            return v;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)Engine.now; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            // Unity completes the load in the next frame; here it happens when the current frame
            // or message returns, or at once when none runs.
            Engine.LoadScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            // Only the name is filled in; Unity's Scene also carries members such as its build
            // index, which are absent here.
            return new Scene { name = Engine.sceneName };
        }
    }
}
