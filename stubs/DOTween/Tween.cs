// Stand-in for DOTween (DG.Tweening, Demigiant): tweens, sequences, eases and the runner that moves them. Not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear = 1,
        InOutSine = 4,
        OutQuad = 6,
        OutCubic = 9,
        InOutCubic = 10,
        InExpo = 17,
        OutBack = 27,
        OutBounce = 30
    }

    public enum LoopType
    {
        Restart = 0,
        Yoyo = 1
    }

    public enum RotateMode
    {
        Fast = 0
    }

    public enum ShakeRandomnessMode
    {
        Full = 0,
        Harmonic = 1
    }

    public abstract class ABSSequentiable
    {
    }

    public abstract class Tween : ABSSequentiable
    {
        internal float m_Delay;
        internal float m_Duration;
        internal int m_Loops = 1;
        internal LoopType m_LoopType = LoopType.Restart;
        internal Ease m_Ease = Ease.OutQuad;
        internal bool m_Unscaled;
        internal TweenCallback m_OnComplete;
        internal UnityEngine.Object m_Target;
        internal bool m_Active = true;
        internal bool m_Nested;
        internal float m_Start;

        private float m_DelayElapsed;
        private float m_Elapsed;
        private int m_Loop = -1;

        internal Tween()
        {
            DOTweenComponent.Add(this);
        }

        // One pass of all loops, or infinity; nested in a sequence an infinite tween counts once.
        internal float TotalDuration
        {
            get { return m_Loops < 0 ? float.PositiveInfinity : m_Duration * Math.Max(1, m_Loops); }
        }

        internal float NestedLength
        {
            get { return m_Delay + m_Duration * Math.Max(1, m_Loops); }
        }

        // Sets the values of the position pos (0..m_Duration) inside one loop.
        internal abstract void Apply(float pos);

        internal virtual bool TargetDestroyed()
        {
            return !ReferenceEquals(m_Target, null) && m_Target == null;
        }

        // Runner step of a top-level tween; false once it has completed or was killed.
        internal bool Step(float delta)
        {
            if (!m_Active || TargetDestroyed())
            {
                m_Active = false;
                return false;
            }
            if (m_DelayElapsed < m_Delay)
            {
                m_DelayElapsed += delta;
                if (m_DelayElapsed < m_Delay)
                {
                    return true;
                }
                delta = m_DelayElapsed - m_Delay;
            }
            float total = TotalDuration;
            m_Elapsed = Math.Min(m_Elapsed + delta, total);
            Goto(m_Elapsed);
            if (m_Elapsed >= total)
            {
                m_Active = false;
                m_OnComplete?.Invoke();
                return false;
            }
            return true;
        }

        internal void Complete()
        {
            if (m_Active && m_Loops >= 0)
            {
                m_Elapsed = TotalDuration;
                Goto(m_Elapsed);
                m_Active = false;
                m_OnComplete?.Invoke();
            }
            m_Active = false;
        }

        // Moves a nested tween to the local time of its parent sequence (its delay included).
        internal void GotoNested(float local)
        {
            float elapsed = local - m_Delay;
            if (elapsed < 0 && m_Loop < 0)
            {
                return;
            }
            float total = m_Duration * Math.Max(1, m_Loops);
            elapsed = Math.Clamp(elapsed, 0f, total);
            bool completes = elapsed >= total && m_Elapsed < total;
            m_Elapsed = elapsed;
            Goto(elapsed);
            if (completes)
            {
                m_OnComplete?.Invoke();
            }
        }

        // Moves to the elapsed time (after the delay), through the loops: Restart starts each loop over, Yoyo plays back.
        private void Goto(float elapsed)
        {
            int loops = m_Loops < 0 ? int.MaxValue : Math.Max(1, m_Loops);
            int loop;
            float pos;
            if (m_Duration <= 0)
            {
                loop = m_Loops < 0 ? 0 : loops - 1;
                pos = 0;
            }
            else
            {
                loop = (int)Math.Min(Math.Floor(elapsed / m_Duration), int.MaxValue - 1);
                pos = elapsed - loop * m_Duration;
                if (loop >= loops)
                {
                    loop = loops - 1;
                    pos = m_Duration;
                }
            }
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1)
            {
                pos = m_Duration - pos;
            }
            if (m_Loop >= 0 && loop > m_Loop)
            {
                bool backward = m_LoopType == LoopType.Yoyo && m_Loop % 2 == 1;
                Apply(backward ? 0 : m_Duration);
                if (m_LoopType == LoopType.Restart)
                {
                    Apply(0);
                }
            }
            m_Loop = loop;
            Apply(pos);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tween of one value: on its first step it reads the start value and gets the setter of an eased 0..1 fraction.
    internal sealed class ValueTweener : Tweener
    {
        private readonly Func<Action<float>> m_Startup;
        private Action<float> m_Setter;

        internal ValueTweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            m_Target = target;
            m_Duration = duration;
            m_Startup = startup;
        }

        internal override void Apply(float pos)
        {
            if (m_Setter == null)
            {
                m_Setter = m_Startup();
            }
            m_Setter(Eases.Evaluate(m_Ease, m_Duration > 0 ? pos / m_Duration : 1f));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> m_Children = new List<Tween>();
        private float m_LastStart;
        private float m_Position = -1f;

        internal Sequence()
        {
            m_Ease = Ease.Linear;
        }

        internal void Add(Tween tween, float start)
        {
            tween.m_Nested = true;
            tween.m_Start = start;
            m_LastStart = start;
            m_Children.Add(tween);
            m_Duration = Math.Max(m_Duration, start + tween.NestedLength);
        }

        internal float End
        {
            get { return m_Duration; }
        }

        internal float LastStart
        {
            get { return m_LastStart; }
        }

        internal override bool TargetDestroyed()
        {
            return m_Children.Exists(t => t.TargetDestroyed());
        }

        // Children whose span was reached or crossed since the last position are moved, in play order.
        internal override void Apply(float pos)
        {
            if (m_Duration > 0)
            {
                pos = Eases.Evaluate(m_Ease, pos / m_Duration) * m_Duration;
            }
            float previous = m_Position;
            m_Position = pos;
            float low = Math.Min(previous, pos);
            float high = Math.Max(previous, pos);
            bool forward = pos >= previous;
            for (int i = 0; i < m_Children.Count; i++)
            {
                Tween child = m_Children[forward ? i : m_Children.Count - 1 - i];
                if (high >= child.m_Start && low <= child.m_Start + child.NestedLength)
                {
                    child.GotoNested(pos - child.m_Start);
                }
            }
        }

        internal void KillChildren()
        {
            foreach (Tween child in m_Children)
            {
                child.m_Active = false;
                (child as Sequence)?.KillChildren();
            }
        }
    }

    // A tween with nothing to move: DOVirtual.DelayedCall's wait.
    internal sealed class CallbackTween : Tween
    {
        internal override void Apply(float pos)
        {
        }
    }

    internal static class Eases
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutSine:
                    return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.OutCubic:
                    return 1f - MathF.Pow(1f - t, 3f);
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - MathF.Pow(-2f * t + 2f, 3f) / 2f;
                case Ease.InExpo:
                    return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
                case Ease.OutBack:
                    return 1f + 2.70158f * MathF.Pow(t - 1f, 3f) + 1.70158f * MathF.Pow(t - 1f, 2f);
                case Ease.OutBounce:
                    return OutBounce(t);
                default:
                    // Ease values not listed here, such as one cast from a number, play linearly
                    // in this stub, unlike DOTween, which gives each ease its own curve.
                    return t;
            }
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d)
            {
                return n * t * t;
            }
            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    // The hidden runner the library makes on first use: it moves every top-level tween each frame.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static DOTweenComponent s_Instance;

        static DOTweenComponent()
        {
            StandIn.Player.Resetting += () => s_Tweens.Clear();
        }

        internal static List<Tween> Tweens
        {
            get { return s_Tweens; }
        }

        internal static void Add(Tween tween)
        {
            if (s_Instance == null)
            {
                GameObject runner = new GameObject("[DOTween]");
                s_Instance = runner.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(runner);
            }
            s_Tweens.Add(tween);
        }

        private void Update()
        {
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (!tween.m_Nested && tween.m_Active)
                {
                    tween.Step(tween.m_Unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
            }
            s_Tweens.RemoveAll(t => t.m_Nested || !t.m_Active);
        }
    }
}
