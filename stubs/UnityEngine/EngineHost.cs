// Stand-in for the Unity engine: the frame loop a host advances (Start, Update, coroutines, Invoke,
// LateUpdate, end of frame, deferred Destroy), Time, yield instructions and scene object creation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        class Invocation { public MonoBehaviour Target; public string Method; public float Due; public float Repeat; public Action Action; }

        static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Invocation> _invocations = new List<Invocation>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        internal static bool Building;

        /// <summary>Seconds of game time each frame advances by when Step is called without a value.</summary>
        public static float FrameTime = 1f / 60f;

        /// <summary>Creates a scene object holding T, with its serialized references filled as the scene's
        /// deserializer would, then wakes it (Awake, OnEnable; Start on the next frame). <paramref name="serialized"/> sets
        /// what the scene file holds for it before it wakes.</summary>
        public static T CreateSceneObject<T>(string name = null, Transform parent = null, IDictionary<string, int> arrayLengths = null, Action<T> serialized = null) where T : Component
        {
            var go = Build(typeof(T), name ?? typeof(T).Name, parent, arrayLengths);
            serialized?.Invoke(go.GetComponent<T>());
            Lifecycle.Activate(go);
            return go.GetComponent<T>();
        }

        internal static GameObject Build(Type type, string name, Transform parent, IDictionary<string, int> arrayLengths, bool asset = false)
        {
            bool was = Building;
            Building = true;
            try
            {
                var go = new GameObject(name, typeof(RectTransform).IsAssignableFrom(type) || Serializer.IsUi(type)) { _isAsset = asset };
                if (parent != null) go.transform.SetParent(parent, false);
                if (!typeof(Transform).IsAssignableFrom(type)) go.AddComponent(type);
                foreach (var c in go.GetComponents<Component>()) Serializer.Fill(c, arrayLengths, 0);
                return go;
            }
            finally { Building = was; }
        }

        public static void Step() => Step(FrameTime);

        /// <summary>One frame: Start for new scripts, FixedUpdate (one physics step a frame), Update, coroutines and Invoke, LateUpdate, OnPostRender of camera scripts, end of frame, Destroy.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunPendingStarts();
            foreach (var b in Active()) { if (b._started && b.isActiveAndEnabled) Lifecycle.Call(b, "FixedUpdate"); }
            foreach (var b in Active()) { if (b._started && b.isActiveAndEnabled) Lifecycle.Call(b, "Update"); }
            RunInvocations();
            ResumeCoroutines(y => !(y is WaitForEndOfFrame));
            foreach (var b in Active()) { if (b._started && b.isActiveAndEnabled) Lifecycle.Call(b, "LateUpdate"); }
            foreach (var b in Active()) { if (b._started && b.isActiveAndEnabled && b.GetComponent<Camera>()?.isActiveAndEnabled == true && Lifecycle.Call(b, "OnPostRender") is IEnumerator e) b.StartCoroutine(e); }
            ResumeCoroutines(y => y is WaitForEndOfFrame);
            FlushDestroyed();
        }

        /// <summary>Runs frames until the condition holds or maxFrames have passed; true when it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Step(); }
            return condition();
        }
        public static void RunFor(float seconds) { float end = Time.time + seconds; while (Time.time < end - 1e-5f) Step(); }

        /// <summary>Destroys every object, stops every coroutine and resets time: a fresh, empty scene.</summary>
        public static void Reset()
        {
            _pendingStart.Clear(); _coroutines.Clear(); _invocations.Clear(); _destroyQueue.Clear();
            GameObject.ClearAll();
            Time.Reset();
        }

        static List<MonoBehaviour> Active() => GameObject.SceneObjects().Where(g => g.activeInHierarchy)
            .SelectMany(g => g._components.OfType<MonoBehaviour>()).ToList();

        internal static void ScheduleStart(MonoBehaviour b) { if (!_pendingStart.Contains(b)) _pendingStart.Add(b); }

        static void RunPendingStarts()
        {
            while (_pendingStart.Count > 0)
            {
                var batch = _pendingStart.ToList();
                _pendingStart.Clear();
                foreach (var b in batch)
                {
                    if (b._started || b._destroyed || !b.isActiveAndEnabled) continue;
                    b._started = true;
                    var r = Lifecycle.Call(b, "Start");
                    if (r is IEnumerator e) b.StartCoroutine(e);
                }
            }
        }

        internal static void QueueDestroy(Object o) { if (!_destroyQueue.Contains(o)) _destroyQueue.Add(o); }
        static void FlushDestroyed()
        {
            var list = _destroyQueue.ToList();
            _destroyQueue.Clear();
            foreach (var o in list) o.DestroyNow();
        }

        // ---- Invoke ----
        internal static void Invoke(MonoBehaviour target, string method, float time, float repeat) =>
            _invocations.Add(new Invocation { Target = target, Method = method, Due = Time.time + time, Repeat = repeat });
        internal static void After(float seconds, Action action) => _invocations.Add(new Invocation { Due = Time.time + seconds, Repeat = -1, Action = action });
        internal static void CancelInvoke(MonoBehaviour target, string method) =>
            _invocations.RemoveAll(i => i.Target == (object)target && (method == null || i.Method == method));
        internal static bool IsInvoking(MonoBehaviour target, string method) =>
            _invocations.Any(i => i.Target == (object)target && (method == null || i.Method == method));

        static void RunInvocations()
        {
            foreach (var inv in _invocations.Where(i => i.Due <= Time.time + 1e-6f).OrderBy(i => i.Due).ToList())
            {
                if (!_invocations.Contains(inv)) continue;
                if (inv.Repeat > 0) inv.Due += inv.Repeat; else _invocations.Remove(inv);
                if (inv.Action != null) { inv.Action(); continue; }
                if (inv.Target._destroyed) { _invocations.Remove(inv); continue; }
                var m = inv.Target.GetType().GetMethod(inv.Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                try { m?.Invoke(inv.Target, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        // ---- Coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var c = new Coroutine(owner, routine);
            _coroutines.Add(c);
            Advance(c);
            return c;
        }
        internal static void StopCoroutine(Coroutine c) { if (c != null) { c.Done = true; _coroutines.Remove(c); } }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in _coroutines.Where(c => c.Owner == (object)owner && c.Stack.Contains(routine)).ToList()) StopCoroutine(c);
        }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in _coroutines.Where(c => c.Owner == (object)owner).ToList()) StopCoroutine(c);
        }

        static void ResumeCoroutines(Func<object, bool> phase)
        {
            foreach (var c in _coroutines.ToList())
            {
                if (c.Done || !phase(c.Waiting)) continue;
                if (c.Owner._destroyed) { StopCoroutine(c); continue; }
                if (c.StartedFrame == Time.frameCount && !(c.Waiting is WaitForEndOfFrame)) continue;
                if (IsWaiting(c.Waiting)) continue;
                Advance(c);
            }
        }

        static bool IsWaiting(object y)
        {
            switch (y)
            {
                case WaitForSeconds w: return Time.time + 1e-5f < w.Until;
                case WaitForSecondsRealtime w: return Time.realtimeSinceStartup + 1e-5f < w.Until;
                case CustomYieldInstruction cy: return cy.keepWaiting;
                case Coroutine co: return !co.Done;
                case AsyncOperation op: return !op.isDone;
                default: return false;
            }
        }

        static void Advance(Coroutine c)
        {
            c.StartedFrame = Time.frameCount;
            while (!c.Done && c.Stack.Count > 0)
            {
                var top = c.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); break; }
                if (!moved) { c.Stack.Pop(); if (c.Stack.Count > 0) continue; break; }
                var y = top.Current;
                if (y is WaitForSeconds w) w.Until = Time.time + w.Seconds;
                if (y is WaitForSecondsRealtime wr) wr.Until = Time.realtimeSinceStartup + wr.Seconds;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.Stack.Push(nested); continue; }
                if (y is CustomYieldInstruction ci && !ci.keepWaiting) continue;
                c.Waiting = y;
                return;
            }
            c.Done = true;
            _coroutines.Remove(c);
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal bool Done;
        internal int StartedFrame;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { Owner = owner; Stack.Push(routine); }
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds; internal float Until;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float Seconds; internal float Until;
        public WaitForSecondsRealtime(float seconds) { Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Nothing here treats this yield specially, so a coroutine that yields it resumes in the same
    /// pass as one that yields null, after Update. In Unity it resumes after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        public virtual float progress { get; internal set; }
        /// <summary>
        /// Complete ignores this flag. In Unity, false holds a scene load at 0.9 progress until it
        /// is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; progress = 1f; completed?.Invoke(this); }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Here this is the same value as deltaTime. Unity averages it over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// This is the sum of the frame steps, not wall-clock time as in Unity.
        /// WaitForSecondsRealtime therefore counts only time advanced by Step, while still ignoring
        /// timeScale.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        /// <summary>
        /// This always equals time here. In Unity it restarts at each scene load.
        /// </summary>
        public static float timeSinceLevelLoad => time;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1; }
    }
}
