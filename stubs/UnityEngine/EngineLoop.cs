// Stand-in for the Unity player loop (Unity engine): it keeps every GameObject, calls Awake/OnEnable/Start/
// FixedUpdate/Update/LateUpdate/OnDisable/OnDestroy by name like Unity, runs Invoke and coroutines on scaled
// time, loads queued scenes and destroys objects at the end of the frame. The start and the tests step it with
// a fixed delta; an exception in game code is logged and kept in Exceptions, as Unity logs and goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float DefaultDelta = 1f / 30f;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static float s_FixedAccumulator;

        /// <summary>Exceptions thrown by game code inside the loop (logged, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static event Action OnReset;
        internal static event Action<float> OnFixedStep;
        internal static event Action OnFrameEnd;

        class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;
            public float Repeat;
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && !go.m_IsAsset)
                    yield return go;
            }
        }

        /// <summary>The root objects of the scenes, in creation order.</summary>
        public static List<GameObject> Roots()
        {
            var list = new List<GameObject>();
            foreach (var go in AllObjects())
            {
                if (go.transform.parent == null)
                    list.Add(go);
            }
            return list;
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            AddSubtree(root.transform, list);
            return list;
        }

        static void AddSubtree(Transform t, List<GameObject> list)
        {
            if (t.gameObject.m_Destroyed)
                return;
            list.Add(t.gameObject);
            foreach (var child in t.m_Children.ToArray())
                AddSubtree(child, list);
        }

        internal static HashSet<GameObject> ActiveSubtree(GameObject root)
        {
            var set = new HashSet<GameObject>();
            foreach (var go in Subtree(root))
            {
                if (go.activeInHierarchy)
                    set.Add(go);
            }
            return set;
        }

        internal static void ApplyActivation(GameObject root, HashSet<GameObject> before)
        {
            var tree = Subtree(root);
            foreach (var go in tree)
            {
                bool now = go.activeInHierarchy;
                bool was = before.Contains(go);
                if (was && !now)
                {
                    foreach (var c in go.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.m_OnEnableCalled)
                        {
                            mb.m_OnEnableCalled = false;
                            CallMessage(mb, "OnDisable", null);
                        }
                    }
                    StopCoroutinesOf(go);
                }
            }
            foreach (var go in tree)
            {
                if (go.activeInHierarchy && !before.Contains(go))
                {
                    foreach (var c in go.m_Components.ToArray())
                    {
                        if (go.activeInHierarchy)
                            Activate(c);
                    }
                }
            }
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_Destroyed)
                return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallMessage(mb, "Awake", null);
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && mb.gameObject.activeInHierarchy && !mb.m_Destroyed)
            {
                mb.m_OnEnableCalled = true;
                CallMessage(mb, "OnEnable", null);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.gameObject == null || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.m_Enabled)
            {
                Activate(mb);
            }
            else if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                CallMessage(mb, "OnDisable", null);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (s_Methods.TryGetValue(key, out var cached))
                return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            s_Methods[key] = found;
            return found;
        }

        /// <summary>Calls a message method by name (private too) and runs an IEnumerator result as a coroutine.</summary>
        public static object CallMessage(MonoBehaviour target, string name, object arg)
        {
            var method = FindMethod(target.GetType(), name);
            if (method == null)
                return null;
            try
            {
                var ps = method.GetParameters();
                var result = method.Invoke(target, ps.Length == 0 ? null : new[] { arg });
                // Any message that returns an IEnumerator is started as a coroutine in this stub,
                // unlike Unity, where only such messages as Start can be coroutines and Awake,
                // Update, LateUpdate or FixedUpdate cannot.
                if (result is IEnumerator routine && target.gameObject != null && target.gameObject.activeInHierarchy)
                    StartCoroutine(target, routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Report(e);
            }
            return null;
        }

        public static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || go.m_IsAsset || !go.activeInHierarchy)
                    continue;
                foreach (var c in go.m_Components)
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Enabled)
                        list.Add(mb);
                }
            }
            return list;
        }

        static void CallAll(string message)
        {
            foreach (var mb in LiveBehaviours())
            {
                if (!mb.m_Destroyed && mb.m_Enabled && mb.gameObject.activeInHierarchy && mb.m_Started)
                    CallMessage(mb, message, null);
            }
        }

        static void CallStarts()
        {
            foreach (var mb in LiveBehaviours())
            {
                if (!mb.m_Started && mb.m_Awoken && !mb.m_Destroyed && mb.m_Enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.m_Started = true;
                    CallMessage(mb, "Start", null);
                }
            }
        }

        /// <summary>Sends a message to every active behaviour (OnApplicationPause, OnApplicationQuit).</summary>
        public static void Broadcast(string message, object arg)
        {
            foreach (var mb in LiveBehaviours())
                CallMessage(mb, message, arg);
        }

        /// <summary>Runs one frame of <paramref name="deltaTime"/> seconds of real time.</summary>
        public static void Step(float deltaTime = DefaultDelta)
        {
            Time.Advance(deltaTime);
            SceneManager.ProcessLoads();
            CallStarts();

            if (Time.timeScale > 0)
            {
                s_FixedAccumulator += Time.deltaTime;
                while (s_FixedAccumulator >= Time.fixedDeltaTime)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    CallAll("FixedUpdate");
                    OnFixedStep?.Invoke(Time.fixedDeltaTime);
                    RunCoroutines(CoroutineWait.FixedUpdate);
                }
            }

            CallAll("Update");
            RunInvokes();
            RunCoroutines(CoroutineWait.Frame);
            CallAll("LateUpdate");
            RunCoroutines(CoroutineWait.EndOfFrame);
            RunDestroyQueue();
            OnFrameEnd?.Invoke();
            Input.EndFrame();
        }

        /// <summary>Runs frames until <paramref name="seconds"/> of real time have passed.</summary>
        public static void Run(float seconds, float deltaTime = DefaultDelta)
        {
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / deltaTime - 0.001f));
            for (int i = 0; i < frames; i++)
                Step(deltaTime);
        }

        /// <summary>Runs frames until the condition holds or <paramref name="maxSeconds"/> have passed.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float deltaTime = DefaultDelta)
        {
            float elapsed = 0;
            while (!condition())
            {
                if (elapsed >= maxSeconds)
                    return false;
                Step(deltaTime);
                elapsed += deltaTime;
            }
            return true;
        }

        /// <summary>Destroys every object and clears the engine's state, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components)
                    c.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            Exceptions.Clear();
            s_FixedAccumulator = 0;
            Time.Reset();
            OnReset?.Invoke();
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Target = target, Method = method, Time = Time.time + time, Repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (var entry in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(entry))
                    continue;
                if (entry.Target.m_Destroyed)
                {
                    s_Invokes.Remove(entry);
                    continue;
                }
                if (Time.time < entry.Time)
                    continue;
                if (entry.Repeat > 0)
                    entry.Time += entry.Repeat;
                else
                    s_Invokes.Remove(entry);
                CallMessage(entry.Target, entry.Method, null);
            }
        }

        // ---- Coroutines ----

        internal enum CoroutineWait { Frame, FixedUpdate, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(c.Owner, owner) && (ReferenceEquals(c, co) || (routine != null && ReferenceEquals(c.Routine, routine))))
                    Finish(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(c.Owner, owner) && (methodName == null || c.Routine.GetType().Name.Contains("<" + methodName + ">")))
                    Finish(c);
            }
        }

        static void StopCoroutinesOf(GameObject go)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.Owner.m_Destroyed || ReferenceEquals(c.Owner.gameObject, go))
                    Finish(c);
            }
        }

        static void Finish(Coroutine co)
        {
            co.Done = true;
            s_Coroutines.Remove(co);
        }

        static void RunCoroutines(CoroutineWait phase)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.Done || !s_Coroutines.Contains(co))
                    continue;
                if (co.Owner.m_Destroyed || co.Owner.gameObject == null || !co.Owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (co.Started == Time.frameCount && phase != CoroutineWait.EndOfFrame)
                    continue;
                if (IsReady(co, phase))
                    Advance(co);
            }
        }

        static bool IsReady(Coroutine co, CoroutineWait phase)
        {
            var wait = co.Waiting;
            switch (wait)
            {
                case null:
                    return phase == CoroutineWait.Frame;
                case WaitForSeconds s:
                    return phase == CoroutineWait.Frame && Time.time >= co.ResumeTime;
                case WaitForSecondsRealtime r:
                    return phase == CoroutineWait.Frame && Time.unscaledTime >= co.ResumeTime;
                case WaitForEndOfFrame _:
                    return phase == CoroutineWait.EndOfFrame;
                case WaitForFixedUpdate _:
                    return phase == CoroutineWait.FixedUpdate;
                case Coroutine inner:
                    return phase == CoroutineWait.Frame && inner.Done;
                case AsyncOperation op:
                    return phase == CoroutineWait.Frame && op.isDone;
                case CustomYieldInstruction custom:
                    return phase == CoroutineWait.Frame && !custom.keepWaiting;
                default:
                    return phase == CoroutineWait.Frame;
            }
        }

        static void Advance(Coroutine co)
        {
            co.Started = Time.frameCount;
            while (true)
            {
                var top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    Finish(co);
                    return;
                }
                if (co.Done)
                    return;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.Waiting = current;
                if (current is WaitForSeconds s)
                    co.ResumeTime = Time.time + s.m_Seconds;
                else if (current is WaitForSecondsRealtime r)
                    co.ResumeTime = Time.unscaledTime + r.waitTime;
                return;
            }
        }

        // ---- Destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroyQueue()
        {
            var due = s_DestroyQueue.FindAll(x => x.Value <= Time.time);
            s_DestroyQueue.RemoveAll(x => x.Value <= Time.time);
            foreach (var entry in due)
            {
                if (Object.IsAlive(entry.Key))
                    DestroyNow(entry.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var tree = Subtree(go);
                foreach (var g in tree)
                {
                    foreach (var c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.m_OnEnableCalled)
                        {
                            mb.m_OnEnableCalled = false;
                            CallMessage(mb, "OnDisable", null);
                        }
                    }
                }
                foreach (var g in tree)
                {
                    foreach (var c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                            CallMessage(mb, "OnDestroy", null);
                        c.m_Destroyed = true;
                    }
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
                foreach (var g in tree)
                    StopCoroutinesOf(g);
                s_Invokes.RemoveAll(x => x.Target.m_Destroyed);
                var parent = go.transform.m_Parent;
                if (parent != null)
                    parent.m_Children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
                    return;
                }
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_OnEnableCalled)
                    {
                        mb.m_OnEnableCalled = false;
                        CallMessage(mb, "OnDisable", null);
                    }
                    if (mb.m_Awoken)
                        CallMessage(mb, "OnDestroy", null);
                    s_Coroutines.RemoveAll(x => ReferenceEquals(x.Owner, mb));
                    s_Invokes.RemoveAll(x => ReferenceEquals(x.Target, mb));
                }
                c.m_Destroyed = true;
                c.gameObject?.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }
    }
}
