// Stand-in for the Unity engine (UnityEngine): the frame loop and lifecycle (Awake, OnEnable, Start,
// Update, coroutines, LateUpdate, end-of-frame destruction), time, logging and the application.
// A host program drives it by calling PlayerLoop.RunFrame once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// The engine's frame loop, run by the host.
    /// </summary>
    public static class PlayerLoop
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Runs each frame before the scripts' Update: devices, audio and XR rays.
        /// </summary>
        internal static event Action EarlyUpdate;

        /// <summary>
        /// Set by Application.Quit; the host stops running frames.
        /// </summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// One frame: time advances by deltaTime, a scene load that is due happens, then Start,
        /// Update, coroutines, LateUpdate and destruction.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            SceneManagement.SceneManager.AdvanceLoading();
            SceneManagement.SceneManager.ActivateDueScene();
            RunStarts();
            // This stub's frame has no FixedUpdate and no physics step, while Unity runs
            // FixedUpdate at a fixed timestep before Update.
            EarlyUpdate?.Invoke();
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.enabledCalled && !mb.destroyed)
                {
                    Send(mb, "Update", out _);
                }
            }
            RunCoroutines();
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.enabledCalled && !mb.destroyed)
                {
                    Send(mb, "LateUpdate", out _);
                }
            }
            ProcessDestroyQueue();
        }

        #region Messages
        /// <summary>
        /// Calls a parameterless method found by name on the most derived type first, private ones
        /// included. False when the object has no such method.
        /// </summary>
        internal static bool Send(object target, string message, out object result)
        {
            result = null;
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null)
            {
                return false;
            }
            try
            {
                result = method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            messages[(type, message)] = found;
            return found;
        }

        static int ExecutionOrder(Component c) =>
            c.GetType().GetCustomAttributes(typeof(DefaultExecutionOrder), true).OfType<DefaultExecutionOrder>().FirstOrDefault()?.order ?? 0;
        #endregion

        #region Activation
        /// <summary>
        /// The components of a hierarchy in order, for the objects that are active beneath the root.
        /// </summary>
        static List<Component> Collect(GameObject root)
        {
            var list = new List<Component>();
            void Walk(GameObject go)
            {
                list.AddRange(go.components);
                foreach (Transform child in go.transform.children)
                {
                    if (child.gameObject.activeSelf)
                    {
                        Walk(child.gameObject);
                    }
                }
            }
            Walk(root);
            return list;
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (!wasActive && isActive)
            {
                Wake(go);
            }
            else if (wasActive && !isActive)
            {
                foreach (Component c in Collect(go))
                {
                    Disable(c);
                }
            }
        }

        /// <summary>
        /// Awake once for each component of a hierarchy that has become active, parents before
        /// children and lower execution orders first; then OnEnable for each in the same order.
        /// Waits while a scene is built.
        /// </summary>
        internal static void Wake(params GameObject[] roots)
        {
            if (SceneManagement.SceneManager.building || cloning)
            {
                return;
            }
            var list = new List<Component>();
            foreach (GameObject root in roots)
            {
                if (root.activeInHierarchy)
                {
                    list.AddRange(Collect(root));
                }
            }
            List<Component> ordered = list.OrderBy(ExecutionOrder).ToList();
            foreach (Component c in ordered)
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy)
                {
                    Awake(c);
                }
            }
            foreach (Component c in ordered)
            {
                Enable(c);
            }
        }

        static void WakeOne(Component c)
        {
            Awake(c);
            Enable(c);
        }

        static void Awake(Component c)
        {
            if (c.awoken)
            {
                return;
            }
            c.awoken = true;
            if (c is MonoBehaviour mb)
            {
                int order = ExecutionOrder(mb);
                int at = behaviours.FindLastIndex(b => ExecutionOrder(b) <= order);
                behaviours.Insert(at + 1, mb);
                Send(mb, "Awake", out _);
            }
        }

        static void Enable(Component c)
        {
            if (c.awoken && c is Behaviour b && b.enabled && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                Send(b, "OnEnable", out _);
                pendingStart.Add(b);
            }
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
            }
            if (c is Behaviour b && b.enabledCalled)
            {
                b.enabledCalled = false;
                Send(b, "OnDisable", out _);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (!SceneManagement.SceneManager.building && !cloning && c.gameObject.activeInHierarchy)
            {
                WakeOne(c);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken || !b.gameObject.activeInHierarchy || b.destroyed)
            {
                return;
            }
            if (b.enabled && !b.enabledCalled)
            {
                b.enabledCalled = true;
                Send(b, "OnEnable", out _);
                pendingStart.Add(b);
            }
            else if (!b.enabled && b.enabledCalled)
            {
                b.enabledCalled = false;
                Send(b, "OnDisable", out _);
            }
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                Behaviour[] due = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Behaviour b in due)
                {
                    if (b.started || b.destroyed || !b.enabledCalled)
                    {
                        continue;
                    }
                    b.started = true;
                    Send(b, "Start", out object result);
                    if (result is IEnumerator routine && b is MonoBehaviour mb)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }
        #endregion

        #region Destruction
        internal static void QueueDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        static void ProcessDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        /// <summary>
        /// OnDisable, then OnDestroy for every component that woke, children included.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in Collect(go))
                    {
                        Disable(c);
                    }
                }
                var all = go.GetComponentsInChildren<Component>(true);
                foreach (Component c in all)
                {
                    if (c is MonoBehaviour mb)
                    {
                        StopAllCoroutines(mb);
                        if (mb.awoken)
                        {
                            Send(mb, "OnDestroy", out _);
                        }
                    }
                }
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.destroyed = true;
                }
                foreach (Component c in all)
                {
                    c.destroyed = true;
                }
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                else
                {
                    SceneManagement.SceneManager.RemoveRoot(go);
                }
            }
            else if (obj is Component comp)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                Disable(comp);
                if (comp.awoken && comp is MonoBehaviour)
                {
                    Send(comp, "OnDestroy", out _);
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else
            {
                obj.destroyed = true;
            }
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null && !co.finished)
            {
                co.finished = true;
                co.stopped = true;
                coroutines.Remove(co);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner).ToList())
            {
                StopCoroutine(co);
            }
        }

        static void Finish(Coroutine co)
        {
            co.finished = true;
            coroutines.Remove(co);
            // A coroutine waiting on this one goes on in the same frame.
            foreach (Coroutine waiter in coroutines.Where(c => c.waitFor == co).ToList())
            {
                if (!waiter.finished)
                {
                    Step(waiter);
                }
            }
        }

        static void Step(Coroutine co)
        {
            bool moved;
            try
            {
                moved = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(co);
                return;
            }
            if (co.finished)
            {
                return;
            }
            if (!moved)
            {
                Finish(co);
                return;
            }
            object yielded = co.routine.Current;
            co.yieldFrame = Time.frameCount;
            switch (yielded)
            {
                case IEnumerator nested:
                    co.waitFor = co.owner.StartCoroutine(nested);
                    break;
                case WaitForSeconds wait:
                    co.waitFor = wait;
                    co.resumeAt = Time.time + wait.seconds;
                    break;
                case WaitForSecondsRealtime wait:
                    co.waitFor = wait;
                    co.resumeAt = Time.unscaledTime + wait.waitTime;
                    break;
                default:
                    co.waitFor = yielded;
                    break;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitFor)
            {
                case Coroutine other:
                    return other.finished && !other.stopped;
                case AsyncOperation op:
                    return op.isDone;
                case WaitForSeconds _:
                    return Time.frameCount > co.yieldFrame && Time.time >= co.resumeAt;
                case WaitForSecondsRealtime _:
                    return Time.frameCount > co.yieldFrame && Time.unscaledTime >= co.resumeAt;
                case CustomYieldInstruction custom:
                    return Time.frameCount > co.yieldFrame && !custom.keepWaiting;
                default:
                    return Time.frameCount > co.yieldFrame;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.finished && Ready(co))
                {
                    Step(co);
                }
            }
        }
        #endregion

        internal static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.enabledCalled && !mb.destroyed)
                {
                    Send(mb, "OnApplicationQuit", out _);
                }
            }
            // This stub only sends OnApplicationQuit and raises the flag, so the host can stop.
            // After OnApplicationQuit, Unity also tears down the scene and calls OnDisable and
            // OnDestroy on its objects.
            QuitRequested = true;
        }

        #region Instantiate
        [ThreadStatic] static bool cloning;

        /// <summary>
        /// Copies objects as the engine's serializer does: public and [SerializeField] fields only,
        /// references into the copied hierarchy pointing at the copies.
        /// </summary>
        internal static class Cloner
        {
            internal static GameObject Clone(GameObject original, out Dictionary<Object, Object> map)
            {
                map = new Dictionary<Object, Object>();
                GameObject copy;
                cloning = true;
                try
                {
                    copy = CloneStructure(original, null, map);
                    foreach (KeyValuePair<Object, Object> pair in map)
                    {
                        if (pair.Key is Component c && !(c is Transform))
                        {
                            CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                        }
                    }
                }
                finally
                {
                    cloning = false;
                }
                copy.name = original.name + "(Clone)";
                Wake(copy);
                return copy;
            }

            internal static ScriptableObject CloneAsset(ScriptableObject original)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, original.GetType(), new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            static GameObject CloneStructure(GameObject original, Transform parent, Dictionary<Object, Object> map)
            {
                var copy = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
                copy.layer = original.layer;
                copy.tag = original.tag;
                copy.SetActive(original.activeSelf);
                Transform from = original.transform, to = copy.transform;
                if (parent != null)
                {
                    to.SetParent(parent, false);
                }
                to.localPosition = from.localPosition;
                to.localRotation = from.localRotation;
                to.localScale = from.localScale;
                if (from is RectTransform rf && to is RectTransform rt)
                {
                    // Of the RectTransform's own values, only sizeDelta and pivot are copied here.
                    // Unity's copy keeps all of them, anchors included.
                    rt.sizeDelta = rf.sizeDelta;
                    rt.pivot = rf.pivot;
                }
                map[original] = copy;
                map[from] = to;
                foreach (Component c in original.components)
                {
                    if (c is Transform)
                    {
                        continue;
                    }
                    Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.Attach(copy);
                    copy.components.Add(cc);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)cc).enabled = b.enabled;
                    }
                    map[c] = cc;
                }
                foreach (Transform child in from.children)
                {
                    CloneStructure(child.gameObject, to, map);
                }
                return copy;
            }

            static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
            {
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        {
                            continue;
                        }
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }

            static object CopyValue(object value, Dictionary<Object, Object> map)
            {
                switch (value)
                {
                    case null:
                        return null;
                    case Object o:
                        return map.TryGetValue(o, out Object mapped) ? mapped : o;
                    case string _:
                    case ValueType _:
                        return value;
                    // A new, empty event is returned here, so the listeners set up in the
                    // Inspector are dropped as well. Unity's copy keeps those persistent listeners
                    // and drops only the ones added from code.
                    case Events.UnityEventBase _:
                        // Listeners added from code are not serialized.
                        return Activator.CreateInstance(value.GetType());
                    case Array array:
                        Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                        for (int i = 0; i < array.Length; i++)
                        {
                            copy.SetValue(CopyValue(array.GetValue(i), map), i);
                        }
                        return copy;
                    case IList list when value.GetType().IsGenericType:
                        IList newList = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in list)
                        {
                            newList.Add(CopyValue(item, map));
                        }
                        return newList;
                }
                Type type = value.GetType();
                if (type.IsSerializable)
                {
                    object copy = FormatterServices.GetUninitializedObject(type);
                    CopyFields(value, copy, type, map);
                    return copy;
                }
                // A value whose type is not serializable ends up shared by reference between the
                // original and the copy. Unity does not serialize such a field, so its clone keeps
                // the value its own initializer gave it.
                return value;
            }
        }
        #endregion
    }

    #region Yield instructions
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool finished;
        internal bool stopped;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        /// <summary>
        /// Here keepWaiting is always false, and the real-time wait is measured by PlayerLoop's
        /// unscaledTime check in Ready. In Unity, keepWaiting stays true until the time has passed,
        /// so code that reads it directly behaves differently.
        /// </summary>
        public override bool keepWaiting => false;
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    /// <summary>
    /// A scene load under way; progress stops at 0.9 while allowSceneActivation is false.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
    #endregion

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // Here deltaTime is the host's step times timeScale, with no upper bound. Unity caps
            // the scaled step at Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    /// <summary>
    /// Writes the engine log to standard error.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", "");
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", "");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", "");
        public static void LogException(Exception exception) =>
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "");

        static void Write(LogType type, string message, string stackTrace)
        {
            Console.Error.WriteLine(type == LogType.Log ? message : $"{type}: {message}");
            if (stackTrace.Length > 0)
            {
                Console.Error.WriteLine(stackTrace);
            }
            Application.RaiseLog(message, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) =>
            logMessageReceived?.Invoke(condition, stackTrace, type);

        /// <summary>
        /// $UNITY_PERSISTENT_DATA_PATH when set, else where the engine keeps it on Linux.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string set = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (!string.IsNullOrEmpty(set))
                {
                    return set;
                }
                string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                // The company and product folders are fixed names here, while Unity builds this
                // path from the project's company and product names.
                return Path.Combine(home, ".config", "unity3d", "DefaultCompany", "Player");
            }
        }

        public static bool isEditor => false;

        public static void Quit()
        {
            PlayerLoop.Quit();
        }
    }
}
