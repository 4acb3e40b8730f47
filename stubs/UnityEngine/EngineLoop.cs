// Stand-in for the engine's player loop, Time and the coroutine scheduler. The host calls EngineLoop.RunFrame;
// time moves a fixed step per frame, so every run is the same.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class Time
    {
        internal static int s_frameCount;
        internal static double s_time;
        internal static double s_unscaledTime;

        public static float timeScale { get; set; } = 1f;
        public static int frameCount => s_frameCount;
        public static float time => (float)s_time;
        /// <summary>
        /// In this stub it always equals time; Unity's restarts from zero when a scene loads.
        /// </summary>
        public static float timeSinceLevelLoad => (float)s_time;
        /// <summary>
        /// A fixed thirtieth of a second times timeScale here, so one frame at scale 0.5 adds 1/60
        /// s; Unity's measures how long the last frame really took.
        /// </summary>
        public static float deltaTime => EngineLoop.FrameStep * timeScale;
        public static float unscaledDeltaTime => EngineLoop.FrameStep;
        /// <summary>
        /// Only stored here: RunFrame never sends FixedUpdate, unlike Unity, which calls it at this
        /// interval.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class EngineLoop
    {
        private class InvokeCall
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Repeat;
        }

        public const float FrameStep = 1f / 30f;

        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<InvokeCall> s_invokes = new List<InvokeCall>();
        private static readonly List<KeyValuePair<Object, double>> s_destroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<Type, bool[]> s_hasUpdate = new Dictionary<Type, bool[]>();

        // Runs on the main thread at the start of the next frame (the device's callbacks and background work land here).
        private static readonly Queue<Action> s_mainThread = new Queue<Action>();

        public static event Action FrameEnded;

        // Set by the host: a frame starts no sooner than a frame step after the one before, so frames follow the clock.
        public static bool Paced { get; set; }
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();
        private static double s_frameDue;

        // The SDK stand-ins forget their recorded state here.
        internal static event Action Resetting;

        internal static void Register(MonoBehaviour behaviour)
        {
            s_behaviours.Add(behaviour);
        }

        public static void Post(Action action)
        {
            lock (s_mainThread)
            {
                s_mainThread.Enqueue(action);
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames(Mathf.CeilToInt(seconds / FrameStep));
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                RunFrame();
            }
            return condition();
        }

        public static void RunFrame()
        {
            if (Paced)
            {
                double wait = s_frameDue - s_clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                s_frameDue = Math.Max(s_frameDue, s_clock.Elapsed.TotalSeconds) + FrameStep;
            }
            Time.s_frameCount++;
            Time.s_time += Time.deltaTime;
            Time.s_unscaledTime += FrameStep;
            while (true)
            {
                Action action;
                lock (s_mainThread)
                {
                    if (s_mainThread.Count == 0)
                    {
                        break;
                    }
                    action = s_mainThread.Dequeue();
                }
                Guard(action);
            }
            s_behaviours.RemoveAll(b => b.m_destroyed);
            List<MonoBehaviour> behaviours = s_behaviours.ToList();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.m_destroyed && !behaviour.m_started && behaviour.m_awoken && behaviour.isActiveAndEnabled)
                {
                    behaviour.m_started = true;
                    Messages.Send(behaviour, "Start");
                }
            }
            SendToRunning(behaviours, "Update", 0);
            RunInvokes();
            ResumeCoroutines(false);
            SendToRunning(behaviours, "LateUpdate", 1);
            Canvas.ForceUpdateCanvases();
            ResumeCoroutines(true);
            DestroyDue();
            Input.EndFrame();
            FrameEnded?.Invoke();
        }

        private static void SendToRunning(List<MonoBehaviour> behaviours, string message, int index)
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.m_destroyed && behaviour.m_started && behaviour.isActiveAndEnabled && HasMessage(behaviour.GetType(), index))
                {
                    Messages.Send(behaviour, message);
                }
            }
        }

        private static bool HasMessage(Type type, int index)
        {
            if (!s_hasUpdate.TryGetValue(type, out bool[] has))
            {
                has = new[] { Messages.Has(type, "Update"), Messages.Has(type, "LateUpdate") };
                s_hasUpdate[type] = has;
            }
            return has[index];
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour behaviour in s_behaviours.ToList())
            {
                if (!behaviour.m_destroyed && behaviour.m_awoken)
                {
                    Messages.Send(behaviour, "OnApplicationPause", paused);
                    Messages.Send(behaviour, "OnApplicationFocus", !paused);
                }
            }
        }

        public static void SendApplicationQuit()
        {
            foreach (MonoBehaviour behaviour in s_behaviours.ToList())
            {
                if (!behaviour.m_destroyed && behaviour.m_awoken)
                {
                    Messages.Send(behaviour, "OnApplicationQuit");
                }
            }
            // Then the scene is torn down: every object gets OnDisable and OnDestroy.
            foreach (GameObject root in GameObject.All().Where(go => go.transform.parent == null).ToList())
            {
                Object.DestroyImmediate(root);
            }
        }

        // Clears the scene, the scheduler, time and the stand-ins' recorded state: each test starts from nothing.
        public static void Reset()
        {
            // The scene unloads first, so objects get OnDisable / OnDestroy and leave the static events they joined.
            foreach (GameObject root in GameObject.All().Where(go => go.transform.parent == null).ToList())
            {
                Object.DestroyImmediate(root);
            }
            GameObject.DestroyAllSilently();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            lock (s_mainThread)
            {
                s_mainThread.Clear();
            }
            Time.s_frameCount = 0;
            Time.s_time = 0;
            Time.s_unscaledTime = 0;
            Time.timeScale = 1f;
            Networking.Loopback.Reset();
            FrameEnded = null;
            Application.Reset();
            PlayerPrefs.Reload();
            Debug.Reset();
            Input.Reset();
            AndroidJavaObject.Reset();
            Social.Reset();
            GooglePlayGames.PlayGamesPlatform.Reset();
            Resetting?.Invoke();
            EventSystems.PointerInput.Reset();
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_time + delay));
        }

        private static void DestroyDue()
        {
            List<KeyValuePair<Object, double>> due = s_destroyQueue.Where(p => p.Value <= Time.s_time + 1e-6).ToList();
            s_destroyQueue.RemoveAll(due.Contains);
            foreach (KeyValuePair<Object, double> pair in due)
            {
                Object.DestroyImmediate(pair.Key);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine, methodName);
            s_coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine coroutine in s_coroutines.Where(c => c.m_owner == (object)owner && (match == null || match(c))).ToList())
            {
                coroutine.Stop();
            }
        }

        internal static void Forget(Coroutine coroutine)
        {
            s_coroutines.Remove(coroutine);
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in s_coroutines.ToList())
            {
                if (!coroutine.m_done && coroutine.IsReady(endOfFrame))
                {
                    coroutine.Advance();
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_invokes.Add(new InvokeCall { Owner = owner, Method = method, Due = Time.s_time + time, Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(c => c.Owner == (object)owner && (method == null || c.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeCall call in s_invokes.Where(c => c.Due <= Time.s_time + 1e-6).ToList())
            {
                if (call.Owner.m_destroyed)
                {
                    s_invokes.Remove(call);
                    continue;
                }
                if (call.Repeat > 0f)
                {
                    call.Due += call.Repeat;
                }
                else
                {
                    s_invokes.Remove(call);
                }
                if (!Messages.Send(call.Owner, call.Method))
                {
                    Debug.LogError("Trying to Invoke method: " + call.Owner.GetType().Name + "." + call.Method + " couldn't be called.");
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal readonly string m_methodName;
        internal bool m_done;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private object m_wait;
        private double m_resumeAt;
        private int m_steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_owner = owner;
            m_routine = routine;
            m_methodName = methodName;
            m_stack.Push(routine);
        }

        internal void Stop()
        {
            m_done = true;
            EngineLoop.Forget(this);
        }

        internal bool IsReady(bool endOfFrame)
        {
            if (m_owner.m_destroyed || !m_owner.gameObject.activeInHierarchy)
            {
                Stop();
                return false;
            }
            if (m_wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || m_steppedFrame == Time.frameCount)
            {
                return false;
            }
            switch (m_wait)
            {
                case WaitForSeconds _:
                    return Time.s_time + 1e-6 >= m_resumeAt;
                case WaitForSecondsRealtime _:
                    return Time.s_unscaledTime + 1e-6 >= m_resumeAt;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case Coroutine other:
                    return other.m_done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return true;
            }
        }

        internal void Advance()
        {
            m_steppedFrame = Time.frameCount;
            while (!m_done)
            {
                if (m_stack.Count == 0)
                {
                    Stop();
                    return;
                }
                IEnumerator top = m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!moved)
                {
                    m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_wait = current;
                if (current is WaitForSeconds seconds)
                {
                    m_resumeAt = Time.s_time + seconds.m_Seconds;
                }
                else if (current is WaitForSecondsRealtime realtime)
                {
                    m_resumeAt = Time.s_unscaledTime + realtime.waitTime;
                }
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// The scheduler treats this as an unknown yield, so the coroutine resumes after the next
    /// frame's Update; Unity resumes it after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// This stub has only a parameterless constructor, so the wait must be set through waitTime;
    /// Unity's takes the seconds in its constructor. keepWaiting is always false, and the wait
    /// works only because Coroutine.IsReady measures it against unscaled time itself.
    /// </summary>
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        public override bool keepWaiting => false;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting => !m_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool m_isDone = true;

        public AsyncOperation()
        {
        }

        internal AsyncOperation(bool isDone)
        {
            m_isDone = isDone;
        }

        public bool isDone
        {
            get { return m_isDone; }
            internal set
            {
                m_isDone = value;
                if (value)
                {
                    completed?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// Only 0 or 1 here; Unity's progress moves through values in between while the operation
        /// runs.
        /// </summary>
        public float progress => m_isDone ? 1f : 0f;
        public event Action<AsyncOperation> completed;
    }
}
