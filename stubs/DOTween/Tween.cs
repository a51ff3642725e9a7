// Stand-in for DOTween's tweens (DG.Tweening.Tween/Tweener): a tween runs on the frame loop, driven by a hidden
// DontDestroyOnLoad object made on first use (made again if it was destroyed). It waits its delay, captures its
// start value on its first update (as DOTween does), then plays its loops (Restart, Yoyo, Incremental) with its
// ease, on scaled time or, after SetUpdate(true), on unscaled time. It ends on its end value, calls OnComplete
// and is killed (autoKill). A tween whose target was destroyed is killed without callbacks; one whose setter or
// callback throws is logged and killed (DOTween's safe mode). EngineLoop.Reset drops every tween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal bool isRelative;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isBackwards;
        internal bool isComplete;
        internal bool startupDone;
        internal float elapsedDelay;
        internal float position;
        internal int completedLoops;

        /// <summary>Captures the start value (on the first update after the delay).</summary>
        internal abstract void Startup();

        /// <summary>Sets the value at time <paramref name="t"/> (0..1) of a loop; increments counts the loops
        /// already added by LoopType.Incremental.</summary>
        internal abstract void Apply(float t, int increments);

        internal float Eased(float t)
        {
            if (t >= 1f)
                return 1f;
            if (t <= 0f)
                return 0f;
            return EaseManager.Evaluate(easeType, t);
        }

        public void Kill(bool complete = false)
        {
            if (!active)
                return;
            if (complete)
            {
                Complete();
                if (!active)
                    return;
            }
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
            onKill?.Invoke();
        }

        internal void Complete()
        {
            if (!active || loops == -1 || isComplete)
                return;
            EnsureStartup();
            completedLoops = loops;
            position = duration;
            Render(duration, loops - 1);
            Finish();
        }

        internal void Restart()
        {
            if (!active)
                return;
            isBackwards = false;
            isComplete = false;
            completedLoops = 0;
            position = 0f;
            elapsedDelay = 0f;
            if (startupDone)
                Render(0f, 0);
            isPlaying = true;
        }

        internal void Pause() { isPlaying = false; }

        internal void PlayForward()
        {
            if (!active || isComplete)
                return;
            isBackwards = false;
            isPlaying = true;
        }

        internal void PlayBackwards()
        {
            if (!active || (completedLoops == 0 && position <= 0f))
                return;
            if (loops > 0 && completedLoops >= loops)
            {
                completedLoops = loops - 1;
                position = duration;
            }
            isComplete = false;
            isBackwards = true;
            isPlaying = true;
        }

        void EnsureStartup()
        {
            if (startupDone)
                return;
            startupDone = true;
            Startup();
        }

        internal void Update(float dt)
        {
            if (!active)
                return;
            if (target is UnityEngine.Object o && o == null)
            {
                Kill();
                return;
            }
            if (!isPlaying)
                return;
            if (!isBackwards && elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                    return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            EnsureStartup();
            if (isBackwards)
                MoveBackwards(dt);
            else
                MoveForwards(dt);
        }

        void MoveForwards(float dt)
        {
            bool finished = duration <= 0f;
            if (!finished)
            {
                position += dt;
                while (position >= duration)
                {
                    if (loops != -1 && completedLoops + 1 >= loops)
                    {
                        finished = true;
                        break;
                    }
                    position -= duration;
                    completedLoops++;
                }
            }
            if (!finished)
            {
                Render(position, completedLoops);
                return;
            }
            int last = loops > 0 ? loops - 1 : completedLoops;
            completedLoops = loops > 0 ? loops : completedLoops + 1;
            position = duration;
            Render(duration, last);
            Finish();
        }

        void MoveBackwards(float dt)
        {
            position -= dt;
            while (position < 0f)
            {
                if (completedLoops == 0 || duration <= 0f)
                {
                    position = 0f;
                    completedLoops = 0;
                    isPlaying = false;
                    break;
                }
                completedLoops--;
                position += duration;
            }
            Render(position, completedLoops);
        }

        void Render(float pos, int loop)
        {
            float t = duration > 0f ? pos / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
                t = 1f - t;
            Apply(t, loopType == LoopType.Incremental ? loop : 0);
        }

        void Finish()
        {
            isComplete = true;
            isPlaying = false;
            onComplete?.Invoke();
            if (autoKill)
                Kill();
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>A tween of one value between its start (read on the first update) and its end.</summary>
    internal sealed class ValueTween<T> : Tweener
    {
        readonly Func<T> m_Getter;
        readonly Action<T> m_Setter;
        readonly Func<T, T, float, T> m_Lerp;
        readonly Func<T, T, T> m_Add;
        readonly T m_EndValue;
        T m_Start;
        T m_End;

        /// <summary>Adjusts the end value from the start one (e.g. the shortest way round for a rotation).</summary>
        internal Func<T, T, T> fixEnd;

        internal ValueTween(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.target = target;
            this.duration = duration;
            m_Getter = getter;
            m_Setter = setter;
            m_EndValue = endValue;
            m_Lerp = lerp;
            m_Add = add;
        }

        internal override void Startup()
        {
            m_Start = m_Getter();
            m_End = isRelative ? m_Add(m_Start, m_EndValue) : m_EndValue;
            if (fixEnd != null)
                m_End = fixEnd(m_Start, m_End);
        }

        internal override void Apply(float t, int increments)
        {
            m_Setter(m_Lerp(m_Start, m_End, Eased(t) + increments));
        }
    }

    /// <summary>DOTween's punch: a shake through waypoints around the start value that decay and end on it.</summary>
    internal sealed class PunchTween : Tweener
    {
        readonly Func<Vector3> m_Getter;
        readonly Action<Vector3> m_Setter;
        readonly Vector3[] m_Offsets;
        readonly float[] m_Durations;
        Vector3 m_Start;

        internal PunchTween(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 direction, float duration, int vibrato, float elasticity)
        {
            this.target = target;
            this.duration = duration;
            m_Getter = getter;
            m_Setter = setter;
            elasticity = Mathf.Clamp01(elasticity);
            float strength = direction.magnitude;
            int steps = Mathf.Max(2, (int)(vibrato * duration));
            float decay = strength / steps;
            m_Durations = new float[steps];
            float sum = 0f;
            for (int i = 0; i < steps; i++)
            {
                m_Durations[i] = duration * (i + 1) / steps;
                sum += m_Durations[i];
            }
            for (int i = 0; i < steps; i++)
                m_Durations[i] = sum > 0f ? m_Durations[i] * duration / sum : 0f;
            m_Offsets = new Vector3[steps];
            for (int i = 0; i < steps; i++)
            {
                if (i == steps - 1)
                    m_Offsets[i] = Vector3.zero;
                else if (i == 0)
                    m_Offsets[i] = direction;
                else if (i % 2 != 0)
                    m_Offsets[i] = -Vector3.ClampMagnitude(direction, strength * elasticity);
                else
                    m_Offsets[i] = Vector3.ClampMagnitude(direction, strength);
                strength -= decay;
            }
        }

        internal override void Startup() { m_Start = m_Getter(); }

        internal override void Apply(float t, int increments)
        {
            if (t >= 1f)
            {
                m_Setter(m_Start);
                return;
            }
            float elapsed = t * duration;
            float segmentStart = 0f;
            int index = m_Offsets.Length - 1;
            for (int i = 0; i < m_Offsets.Length; i++)
            {
                if (elapsed <= segmentStart + m_Durations[i] || i == m_Offsets.Length - 1)
                {
                    index = i;
                    break;
                }
                segmentStart += m_Durations[i];
            }
            var from = index == 0 ? Vector3.zero : m_Offsets[index - 1];
            float segT = m_Durations[index] > 0f ? (elapsed - segmentStart) / m_Durations[index] : 1f;
            m_Setter(m_Start + Vector3.LerpUnclamped(from, m_Offsets[index], Eased(segT)));
        }
    }

    /// <summary>The running tweens and the hidden object whose Update drives them.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Driver;

        static TweenManager()
        {
            EngineLoop.OnReset += () =>
            {
                foreach (var t in s_Tweens)
                    t.active = false;
                s_Tweens.Clear();
                s_Driver = null;
            };
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (s_Driver == null)
            {
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Driver = go.AddComponent<DOTweenComponent>();
            }
            s_Tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween) { s_Tweens.Remove(tween); }

        internal static List<Tween> WithTarget(object target)
        {
            return s_Tweens.FindAll(t => t.active && ReferenceEquals(t.target, target));
        }

        /// <summary>Updates every tween; one that throws (in a setter or callback) is logged and killed, as in
        /// DOTween's safe mode, and the others go on.</summary>
        internal static void Tick()
        {
            foreach (var t in s_Tweens.ToArray())
            {
                try
                {
                    t.Update(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                    t.active = false;
                    s_Tweens.Remove(t);
                }
            }
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { TweenManager.Tick(); }
    }
}
