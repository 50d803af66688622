// Stand-in for the Unity engine: the player loop, MonoBehaviour lifecycle, coroutines, Invoke, Instantiate, Time and the host API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameLength { get; } = 0.02f;
        public static string ResourcesRoot { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action builder) => SceneManager.builders[name] = builder;

        // A prefab asset: outside every scene, never active, kept across scene loads; Instantiate makes live copies.
        public static GameObject CreatePrefab(string name) => new GameObject(name) { isAsset = true, sceneHandle = Engine.DontDestroyScene };

        public static void Step() => Engine.Frame();

        public static void Wait(float seconds)
        {
            for (int n = Mathf.CeilToInt(seconds / FrameLength - 0.001f); n > 0; n--) Engine.Frame();
        }

        public static void Tap(Vector2 screenPosition) => Input.Feed(screenPosition);
        public static void KeyDown(KeyCode key) => Input.Feed(key);
        // A press on a UI object is a touch of the screen too, as Input sees it.
        public static void PointerDown(GameObject target)
        {
            EventSystem.pending.Add((target, true));
            Input.Press();
        }
        public static void PointerUp(GameObject target) => EventSystem.pending.Add((target, false));

        public static void SetFocus(bool focus)
        {
            if (focus) Engine.Broadcast("OnApplicationPause", false);
            Engine.Broadcast("OnApplicationFocus", focus);
            if (!focus) Engine.Broadcast("OnApplicationPause", true);
        }

        public static void Reset() => Engine.Reset();
    }

    public static class Time
    {
        internal static double now, unscaledNow, fixedNow, levelLoad;
        internal static float delta, unscaledDelta;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => delta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float time => (float)now;
        public static float unscaledTime => (float)unscaledNow;
        /// <summary>
        /// Here this is always the same as unscaledTime and moves only by whole simulated frames;
        /// Unity reads a real clock, so its value changes even within one frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledNow;
        public static float timeSinceLevelLoad => (float)(now - levelLoad);
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = this, routine = routine };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.coroutines) if (ReferenceEquals(c.owner, this) && c.routine == routine) c.done = true;
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.now + time });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        internal int readyFrame = int.MaxValue;
        /// <summary>
        /// An operation is done only once the frame count reaches readyFrame, which starts at
        /// int.MaxValue; Unity's operation reports the real progress of the load instead.
        /// </summary>
        public bool isDone => Time.frameCount >= readyFrame;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset => loaded;
    }

    internal static class Engine
    {
        internal const int DontDestroyScene = -1;
        private const double Epsilon = 1e-5;

        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double at;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> behaviours = new List<Component>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly object Skip = new object();
        internal static int suspended;
        internal static int loadingScene;

        internal static int NewObjectScene => loadingScene != 0 ? loadingScene : SceneManager.activeHandle;

        internal static void Frame()
        {
            Time.frameCount++;
            // Every frame lasts exactly FrameLength (0.02 s) unscaled and FrameLength times
            // timeScale scaled, whatever time really passed; Unity measures deltaTime from real
            // elapsed time, so its frames vary in length.
            Time.unscaledDelta = EngineHost.FrameLength;
            Time.delta = EngineHost.FrameLength * Time.timeScale;
            Time.unscaledNow += Time.unscaledDelta;
            Time.now += Time.delta;
            SceneManager.ProcessPending();
            Input.BeginFrame();
            foreach (Component c in behaviours.ToArray())
            {
                if (c.started || c.destroyed || !c.awoken || !((MonoBehaviour)c).isActiveAndEnabled) continue;
                c.started = true;
                if (Send(c, "Start") is IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
            }
            // Each fixed step only runs Physics2D.Simulate and sends no FixedUpdate message,
            // whereas Unity calls FixedUpdate on every active, enabled MonoBehaviour at each fixed
            // step.
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + Epsilon)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Physics2D.Simulate();
            }
            EventSystem.ProcessPointer();
            UpdatePass("Update");
            foreach (Invocation i in invokes.ToArray())
            {
                if (Time.now + Epsilon < i.at || !invokes.Remove(i)) continue;
                if (FindMethod(i.owner.GetType(), i.method) == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Send(i.owner, i.method);
            }
            RunCoroutines(false);
            UpdatePass("LateUpdate");
            RunCoroutines(true);
            Object[] destroys = pendingDestroys.ToArray();
            pendingDestroys.Clear();
            foreach (Object obj in destroys) DestroyNow(obj);
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        private static void UpdatePass(string message)
        {
            foreach (Component c in behaviours.ToArray())
            {
                if (c.started && !c.destroyed && ((MonoBehaviour)c).isActiveAndEnabled) Send(c, message);
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
            }
            messages[(type, name)] = found;
            return found;
        }

        internal static object Send(Component c, string message, object arg = null)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (Exception e)
            {
                Debug.LogError((e as TargetInvocationException)?.InnerException ?? e);
                return null;
            }
        }

        internal static void SendToObject(GameObject go, string message, object arg)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour && !c.destroyed) Send(c, message, arg);
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (Component c in behaviours.ToArray()) if (!c.destroyed && c.go.activeInHierarchy) Send(c, message, arg);
        }

        // Brings the lifecycle of an object and its children in line with their active and enabled state.
        internal static void Sync(GameObject go)
        {
            if (suspended > 0 || go.destroyed) return;
            Physics2D.Leave();
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                if (go.activeInHierarchy != active) return;
                if (active && !c.awoken)
                {
                    c.awoken = true;
                    Send(c, "Awake");
                }
                if (active && mb.enabled && !c.onEnableCalled && go.activeInHierarchy && !c.destroyed)
                {
                    c.onEnableCalled = true;
                    Send(c, "OnEnable");
                }
                else if ((!active || !mb.enabled) && c.onEnableCalled)
                {
                    c.onEnableCalled = false;
                    Send(c, "OnDisable");
                }
                if (!active) StopCoroutines(mb);
            }
            foreach (Transform child in go.transform.children.ToArray()) Sync(child.gameObject);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, owner)) c.done = true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || (c.wait is WaitForEndOfFrame) != endOfFrame) continue;
                bool ready = endOfFrame || (Time.frameCount > c.frame && c.wait switch
                {
                    WaitForSeconds _ => Time.now + Epsilon >= c.until,
                    WaitForSecondsRealtime _ => Time.unscaledNow + Epsilon >= c.until,
                    Coroutine other => other.done,
                    AsyncOperation op => op.isDone,
                    _ => true
                });
                if (ready) Advance(c);
            }
        }

        internal static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    c.done = true;
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                c.frame = Time.frameCount;
                if (y is WaitForSeconds w) c.until = Time.now + w.seconds;
                if (y is WaitForSecondsRealtime r) c.until = Time.unscaledNow + r.seconds;
                return;
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                go.dying = true;
                Sync(go);
                TearDown(go);
                go.transform.parentTransform?.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (c.onEnableCalled) Send(c, "OnDisable");
                    if (c.awoken) Send(c, "OnDestroy");
                    StopCoroutines(mb);
                    invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        private static void TearDown(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (c.awoken) Send(c, "OnDestroy");
                    StopCoroutines(mb);
                    invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
                }
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children.ToArray()) TearDown(child.gameObject);
            go.transform.destroyed = true;
            go.destroyed = true;
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = CopyTree(source, map);
            copy.isAsset = true;
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
            }
            copy.name = source.name + "(Clone)";
            copy.sceneHandle = NewObjectScene;
            copy.transform.SetParent(parent, false);
            if (worldPositionStays || (object)parent == null)
            {
                copy.transform.position = source.transform.position;
                copy.transform.rotation = source.transform.rotation;
            }
            copy.isAsset = false;
            Sync(copy);
            return (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, isActive = source.isActive };
            if (source.transform is RectTransform) copy.transform.ReplaceWith(new RectTransform());
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!c.destroyed) map[c] = copy.AttachComponent((Component)Activator.CreateInstance(c.GetType(), true));
            }
            foreach (Transform child in source.transform.children)
            {
                Transform t = CopyTree(child.gameObject, map).transform;
                t.parentTransform = copy.transform;
                copy.transform.children.Add(t);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    object value = CopyValue(f.GetValue(source), map, depth);
                    if (value != Skip) f.SetValue(target, value);
                }
            }
        }

        // As Unity's serializer: no serialized field of a [Serializable] plain class type is left null.
        internal static void CreateSerialized(object target, int depth)
        {
            for (Type t = target.GetType(); depth <= 10 && t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.GetValue(target) != null) continue;
                    if (!ft.IsClass || ft.IsAbstract || ft.IsArray || !ft.IsDefined(typeof(SerializableAttribute), false) || typeof(Object).IsAssignableFrom(ft)
                        || typeof(Delegate).IsAssignableFrom(ft) || ft.Namespace?.StartsWith("System") == true) continue;
                    object value = Activator.CreateInstance(ft, true);
                    f.SetValue(target, value);
                    CreateSerialized(value, depth + 1);
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsValueType || value is string) return value;
            if (depth > 10) return Skip;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object e = CopyValue(array.GetValue(i), map, depth + 1);
                    copy.SetValue(e == Skip ? null : e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    object e = CopyValue(item, map, depth + 1);
                    copy.Add(e == Skip ? null : e);
                }
                return copy;
            }
            if (!t.IsSerializable || value is Delegate || t.Namespace?.StartsWith("System") == true) return Skip;
            // The copy takes the value's runtime type, so a derived object held in a field of a
            // base type stays derived; Unity's serializer, without SerializeReference, stores such
            // a field by its declared type.
            object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed && (object)go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            invokes.Clear();
            suspended = 0;
            loadingScene = 0;
            Time.now = Time.unscaledNow = Time.fixedNow = Time.levelLoad = 0;
            Time.delta = Time.unscaledDelta = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            EngineHost.QuitRequested = false;
            SceneManager.ResetState();
            Input.Reset();
            EventSystem.pending.Clear();
            Physics2D.contacts.Clear();
            Resources.cache.Clear();
            PlayerPrefs.data = null;
            Screen.SetResolution((int)Screen.PhysicalWidth, (int)Screen.PhysicalHeight, true);
        }
    }
}
