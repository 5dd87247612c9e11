// Stand-in for UnityEngine (Unity engine): yield instructions, coroutines, AsyncOperation and the simulated Time. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_ResumeAt;
        internal int m_LastStepFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (m_LastStepFrame == Time.s_FrameCount)
                {
                    return false;
                }
                switch (m_Wait)
                {
                    case WaitForSeconds _:
                        return Time.s_Time >= m_ResumeAt - 1e-6;
                    case CustomYieldInstruction custom:
                        return !custom.keepWaiting;
                    case Coroutine other:
                        return other.m_Done;
                    case AsyncOperation operation:
                        return operation.isDone;
                    default:
                        return true;
                }
            }
        }

        internal void Step()
        {
            m_LastStepFrame = Time.s_FrameCount;
            while (!m_Done)
            {
                if (m_Stack.Count == 0)
                {
                    m_Done = true;
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Player.LogException(e);
                    m_Done = true;
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                m_Wait = current;
                switch (current)
                {
                    case WaitForSeconds seconds:
                        m_ResumeAt = Time.s_Time + seconds.m_Seconds;
                        return;
                    case CustomYieldInstruction custom:
                        if (custom.keepWaiting)
                        {
                            return;
                        }
                        break;
                    case Coroutine other:
                        if (!other.m_Done)
                        {
                            return;
                        }
                        break;
                    case AsyncOperation operation:
                        if (!operation.isDone)
                        {
                            return;
                        }
                        break;
                    case IEnumerator nested:
                        m_Stack.Push(nested);
                        break;
                    default:
                        return;
                }
            }
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        internal abstract bool keepWaiting { get; }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext()
        {
            return keepWaiting;
        }

        void IEnumerator.Reset()
        {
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

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Time;
        private double m_Until = -1;

        public WaitForSecondsRealtime(float time)
        {
            m_Time = time;
        }

        internal override bool keepWaiting
        {
            get
            {
                if (m_Until < 0)
                {
                    m_Until = Time.s_Unscaled + m_Time;
                }
                return Time.s_Unscaled < m_Until - 1e-6;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        internal override bool keepWaiting => !m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float m_Progress;
        internal bool m_IsDone;
        internal bool m_IsLoad;
        internal Action m_Complete;

        public bool allowSceneActivation { get; set; } = true;

        public bool isDone => m_IsDone;

        public float progress => m_Progress;
    }

    public static class Time
    {
        /// <summary>
        /// Each frame adds exactly one sixtieth of a second, scaled by timeScale for time and
        /// unscaled for realtime, and only when Advance runs. Unity measures frame times from the
        /// real clock.
        /// </summary>
        internal const double FrameSeconds = 1.0 / 60.0;
        internal static double s_Time;
        internal static double s_Unscaled;
        internal static int s_FrameCount;
        /// <summary>
        /// This is an internal field here, unlike Unity's public timeScale property.
        /// </summary>
        internal static float timeScale = 1f;

        public static float deltaTime => (float)(FrameSeconds * timeScale);

        /// <summary>
        /// Equals deltaTime with none of the smoothing Unity applies.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;

        public static float time => (float)s_Time;

        /// <summary>
        /// This is simulated like the rest of Time, so it stands still between Advance calls,
        /// unlike Unity, which reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;

        internal static float unscaledDeltaTime => (float)FrameSeconds;

        internal static float unscaledTime => (float)s_Unscaled;

        internal static int frameCount => s_FrameCount;

        internal static void Advance()
        {
            s_Time += FrameSeconds * timeScale;
            s_Unscaled += FrameSeconds;
            s_FrameCount++;
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_Unscaled = 0;
            s_FrameCount = 0;
            timeScale = 1f;
        }
    }
}
