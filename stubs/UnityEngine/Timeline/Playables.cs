// Stand-in for UnityEngine.Playables (Unity engine): the playable types the timeline stand-in evaluates. Not the real library.
using System;

namespace UnityEngine.Playables
{
    public enum DirectorWrapMode
    {
        None = 2
    }

    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }

    public interface IExposedPropertyTable
    {
    }

    public interface INotification
    {
    }

    public interface INotificationReceiver
    {
        void OnNotify(Playable origin, INotification notification, object context);
    }

    public interface IPlayable
    {
    }

    public interface IPlayableAsset
    {
    }

    public interface IPlayableBehaviour
    {
    }

    public struct ExposedReference<T> where T : Object
    {
        // Set by the host (StandIn.Timelines.Exposed): the object the reference points at.
        internal T m_Default;

        /// <summary>
        /// Ignores the resolver; Unity looks the reference up there before falling back to its
        /// default.
        /// </summary>
        public T Resolve(IExposedPropertyTable resolver)
        {
            return m_Default;
        }
    }

    public struct FrameData
    {
    }

    public struct PlayableGraph
    {
        internal PlayableDirector m_Director;

        public IExposedPropertyTable GetResolver()
        {
            return m_Director;
        }
    }

    public struct Playable : IPlayable, IEquatable<Playable>
    {
        internal PlayableBehaviour m_Behaviour;

        public bool Equals(Playable other)
        {
            return ReferenceEquals(m_Behaviour, other.m_Behaviour);
        }
    }

    public struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        private T m_Behaviour;

        // As Unity does, the template is cloned so each playable keeps its own state.
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            T behaviour = template is ICloneable cloneable ? (T)cloneable.Clone() : new T();
            return new ScriptPlayable<T> { m_Behaviour = behaviour };
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable { m_Behaviour = playable.m_Behaviour as PlayableBehaviour };
        }
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public abstract class PlayableBehaviour : IPlayableBehaviour, ICloneable
    {
        public virtual void OnBehaviourPause(Playable playable, FrameData info)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }

        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }
    }
}
