// Stand-in for the engine's player loop (not part of the engine's API): it keeps the live
// objects, calls the engine's messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy), runs coroutines, destroys at the end of the frame, copies objects for Instantiate,
// and fills the null serialized fields that the missing scene data would have set.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each frame advances the clocks by exactly this much, whatever the wall clock does,
        /// whereas Unity measures each frame's real length.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxFillDepth = 5;

        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float at)> delayedDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Component> loading;

        /// <summary>Raised at the start of each frame, before Update (input, tweens, callbacks).</summary>
        public static event Action FrameStarted;
        /// <summary>Raised after LateUpdate and the end-of-frame destroys.</summary>
        public static event Action FrameEnded;
        public static int frame;
        /// <summary>Exceptions thrown by the game's scripts (logged and survived, as the engine does).</summary>
        public static int errors;
        public static bool quitRequested;

        /// <summary>The main thread's synchronization context: what is posted to it runs at the
        /// start of the next frame, as the engine's does.</summary>
        sealed class FrameContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));
            // Started async methods (the game's background loads) not yet ended.
            internal int operations;
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref operations);
        }

        static readonly FrameContext context = new FrameContext();

        static void UseFrameContext()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>
        /// Unlike Unity's loop, a frame here can block for up to five seconds while started async
        /// operations have posted nothing yet, and the loop calls no FixedUpdate, which Unity calls
        /// on a fixed time step.
        /// </summary>
        public static void RunFrame()
        {
            UseFrameContext();
            // Background work that the game awaits ends within the frame, however fast frames run here.
            SpinWait.SpinUntil(() => context.operations <= 0 || !context.posted.IsEmpty, 5000);
            while (context.posted.TryDequeue(out var work))
            {
                try
                {
                    work.Item1(work.Item2);
                }
                catch (Exception e)
                {
                    errors++;
                    Debug.LogException(e);
                }
            }
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            FrameStarted?.Invoke();
            // Behaviours are visited in the order their objects were registered and their
            // components added, whereas Unity follows its script execution order settings.
            List<MonoBehaviour> live = LiveBehaviours();
            foreach (MonoBehaviour b in live)
            {
                if (b.isActiveAndEnabled && !b.started)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            }
            foreach (MonoBehaviour b in live) if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            // Behaviours added during Update have stepped their new coroutines already.
            foreach (MonoBehaviour b in live)
            {
                if (!b.gameObject.activeInHierarchy) continue;
                foreach (Coroutine c in b.coroutines.ToArray()) c.Step();
                b.coroutines.RemoveAll(c => c.done);
            }
            foreach (MonoBehaviour b in live) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            foreach (var d in delayedDestroys.ToArray())
            {
                if (d.at <= Time.time) { delayedDestroys.Remove(d); QueueDestroy(d.obj); }
            }
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            SceneManager.LoadPending();
            FrameEnded?.Invoke();
            frame++;
            Time.time += Time.deltaTime;
            Time.unscaledTime += FrameTime;
        }

        /// <summary>Runs frames for that many seconds of frame time (60 frames a second).</summary>
        public static void RunSeconds(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames && !quitRequested; i++) RunFrame();
        }

        /// <summary>Destroys every object, scene-kept ones too (a fresh start for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject g in allObjects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(g);
            allObjects.Clear();
            destroyQueue.Clear();
            delayedDestroys.Clear();
            quitRequested = false;
            errors = 0;
            Time.timeScale = 1f;
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in allObjects.ToArray())
            {
                if (g.destroyed || g.isAsset) continue;
                foreach (Component c in g.components) if (c is MonoBehaviour m && !m.destroyed) list.Add(m);
            }
            return list;
        }

        internal static void Register(GameObject go, Transform t)
        {
            t.owner = go;
            go.components.Add(t);
            allObjects.Add(go);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                // Only parameterless methods are found, so a message declared with a parameter is
                // never called here, though Unity would pass it its argument.
                found = t.GetMethod(name, DeclaredInstance, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            return methods[(type, name)] = found;
        }

        /// <summary>Calls one of the engine's messages on a script, logging what it throws.</summary>
        internal static object Call(Component c, string message)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                errors++;
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in r.types) if (needed != null && go.components.All(x => !needed.IsInstanceOfType(x))) AddComponent(go, needed);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            if (loading != null) { loading.Add(c); return c; }
            Fill(c);
            Awaken(c);
            return c;
        }

        static void Awaken(Component c)
        {
            if (c.destroyed || c.owner.isAsset || !c.owner.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.isActiveAndEnabled) Call(c, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool before)
        {
            if (loading != null || go.isAsset || before == go.activeInHierarchy) return;
            bool now = go.activeInHierarchy;
            foreach (GameObject g in Descendants(go, false, now ? null : go))
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (now) Awaken(c);
                    else if (c is Behaviour b && b.enabled && c.awoken)
                    {
                        Call(c, "OnDisable");
                        if (c is MonoBehaviour m) m.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool before)
        {
            if (loading != null || b.owner == null || b.owner.isAsset || before == b.isActiveAndEnabled) return;
            if (b.isActiveAndEnabled) Awaken(b);
            else if (b.awoken) Call(b, "OnDisable");
        }

        /// <summary>The object and its children, depth first; inactive ones only when asked
        /// (an object being switched off counts as active for its own walk).</summary>
        internal static IEnumerable<GameObject> Descendants(GameObject go, bool includeInactive, GameObject switchingOff = null)
        {
            var stack = new Stack<GameObject>();
            stack.Push(go);
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                if (g.destroyed) continue;
                if (!includeInactive && !g.activeSelfFlag && g != switchingOff) continue;
                if (!includeInactive && g == go && switchingOff == null && !g.activeInHierarchy) continue;
                yield return g;
                for (int i = g.transform.children.Count - 1; i >= 0; i--) stack.Push(g.transform.children[i].gameObject);
            }
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject g in allObjects.ToArray())
            {
                if (g.destroyed || g.isAsset || (!includeInactive && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyLater(Object obj, float t) => delayedDestroys.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.parentTransform?.children.Remove(go.transform);
                allObjects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c); c.owner.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (!c.owner.isAsset && c.awoken)
            {
                if (c is Behaviour b && b.isActiveAndEnabled) Call(c, "OnDisable");
                if (c is MonoBehaviour m) m.StopAllCoroutines();
                Call(c, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>Builds a scene: the build adds objects and components, then every null field is
        /// filled, the links between them are set, and only then the first Awake runs, as when the
        /// engine loads a scene.</summary>
        internal static void BuildScene(Action build, Action link)
        {
            UseFrameContext();
            var added = new List<Component>();
            loading = added;
            try
            {
                build();
                for (int i = 0; i < added.Count; i++) Fill(added[i]);
                link?.Invoke();
                for (int i = 0; i < added.Count; i++) Fill(added[i]);
            }
            finally
            {
                loading = null;
            }
            foreach (Component c in added) if (!c.destroyed) Awaken(c);
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
        }

        internal static Transform TransformOf(Object o) => o is GameObject g ? g.transform : ((Component)o).transform;

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is GameObject g) return CloneObject(g, parent);
            if (original is Component c)
            {
                GameObject copy = CloneObject(c.gameObject, parent);
                return copy.components[c.gameObject.components.IndexOf(c)];
            }
            Object o = original.ShallowCopy();
            if (o is Texture2D texture) texture.pixels = (Color32[])texture.pixels.Clone();
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneObject(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            List<Component> outer = loading;
            loading = new List<Component>();
            GameObject copy;
            try
            {
                copy = CopyTree(original, map);
                copy.name = original.name + "(Clone)";
                copy.isAsset = false;
                foreach (var pair in map)
                {
                    if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
                }
                if (parent != null) copy.transform.SetParent(parent, false);
                MarkScene(copy, parent != null && parent.gameObject.isAsset);
            }
            finally
            {
                loading = outer;
            }
            foreach (GameObject g in Descendants(copy, true))
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (outer != null) { outer.Add(c); continue; }
                    Fill(c);
                    Awaken(c);
                }
            }
            return copy;
        }

        static void MarkScene(GameObject g, bool asset)
        {
            g.isAsset = asset;
            foreach (Transform t in g.transform.children) MarkScene(t.gameObject, asset);
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { activeSelfFlag = original.activeSelfFlag, isAsset = true };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                if (c.destroyed) continue;
                var made = (Component)Activator.CreateInstance(c.GetType(), true);
                made.owner = copy;
                copy.components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engineType = false;
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                {
                    if (f.IsInitOnly || !(engineType || IsSerialized(f))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
            if (from is Transform ft)
            {
                var tt = (Transform)to;
                tt.localPosition = ft.localPosition;
                tt.localRotation = ft.localRotation;
                tt.localScale = ft.localScale;
            }
            if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Delegate _: return null;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(CopyValue(arr.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            // A UnityEvent comes out empty here, while Unity's Instantiate keeps the listeners
            // stored with the object. Any other reference, such as a plain [Serializable] class,
            // is shared by the original and the copy, while Unity gives the copy its own deep
            // copy.
            return value is UnityEngine.Events.UnityEventBase ? Activator.CreateInstance(value.GetType()) : value;
        }

        static bool IsSerialized(FieldInfo f)
            => !f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static bool IsSingletonType(Type type)
        {
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.Name.StartsWith("MySingleton")) return true;
            }
            return false;
        }

        /// <summary>Gives each null serialized field the object that the missing scene data would
        /// have held: a fresh object named Owner.field (a singleton type gets the scene's
        /// instance), a blank asset, an empty list or string, a [Serializable] class.</summary>
        internal static void Fill(Component c)
        {
            if (c.destroyed || c is Transform) return;
            int depth = c.owner.fillDepth;
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                {
                    if (f.IsInitOnly || !IsSerialized(f)) continue;
                    object value = f.GetValue(c);
                    if (value != null && !(value is Object o && !o)) continue;
                    object made = Make(f, c, depth);
                    if (made != null) f.SetValue(c, made);
                }
            }
        }

        static object Make(FieldInfo f, Component c, int depth)
        {
            Type type = f.FieldType;
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(AnimationCurve) || type == typeof(Gradient)) return Activator.CreateInstance(type);
            if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract) return Activator.CreateInstance(type);
            if (!typeof(Object).IsAssignableFrom(type))
            {
                bool serializable = type.IsClass && !type.IsAbstract && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null;
                // Plain classes stop being made once the depth reaches MaxFillDepth (five) and
                // their fields stay null, whereas Unity's serializer nests them up to ten levels.
                if (!serializable || typeof(Delegate).IsAssignableFrom(type) || depth >= MaxFillDepth) return null;
                object plain = Activator.CreateInstance(type);
                foreach (FieldInfo pf in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (IsSerialized(pf) && !pf.IsInitOnly && pf.GetValue(plain) == null && !typeof(Object).IsAssignableFrom(pf.FieldType))
                    {
                        pf.SetValue(plain, Make(pf, c, depth + 1));
                    }
                }
                return plain;
            }
            if (type.IsAbstract) return null;
            if (typeof(Component).IsAssignableFrom(type) && IsSingletonType(type))
            {
                Object scene = FindAll(type, true).FirstOrDefault();
                if (scene != null) return scene;
            }
            if (depth >= MaxFillDepth || type.IsInstanceOfType(c)) return null;
            string objectName = c.owner.name + "." + f.Name;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // Widgets sit in a parent of their own under their view, as in the scene.
                bool prefab = c.owner.isAsset || f.Name.ToLowerInvariant().Contains("prefab");
                // A field whose name contains prefab, or any field on an asset, gets an object
                // kept out of the scene as an asset, so it runs no Awake or Update until it is
                // instantiated. Unity would leave such an unassigned field null.
                var holder = new GameObject(objectName + ".parent") { fillDepth = depth + 1, isAsset = prefab };
                if (!prefab) holder.transform.SetParent(c.transform, false);
                var go = new GameObject(objectName) { fillDepth = depth + 1, isAsset = prefab };
                go.transform.SetParent(holder.transform, false);
                if (type == typeof(GameObject)) return go;
                if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
                return go.AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = objectName;
            return asset;
        }
    }
}
