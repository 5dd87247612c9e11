// Stand-in for UnityEngine.Timeline (Unity Timeline package): timeline, tracks, clips, markers and signals. Not the real library.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>
    /// Only None is defined here; Unity's ClipCaps also has flags such as Looping, Extrapolation,
    /// ClipIn, SpeedMultiplier and Blending.
    /// </summary>
    [Flags]
    public enum ClipCaps
    {
        None = 0
    }

    public interface IMarker
    {
        double time { get; set; }
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        internal readonly Type m_Type;

        public TrackBindingTypeAttribute(Type type)
        {
            m_Type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        internal readonly Type m_ClipClass;

        public TrackClipTypeAttribute(Type clipClass)
        {
            m_ClipClass = clipClass;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        internal readonly Color m_Color;

        public TrackColorAttribute(float r, float g, float b)
        {
            m_Color = new Color(r, g, b);
        }
    }

    public class SignalAsset : ScriptableObject
    {
    }

    public abstract class Marker : ScriptableObject, IMarker
    {
        public double time { get; set; }
    }

    public class SignalEmitter : Marker, INotification
    {
        public SignalAsset asset { get; set; }
    }

    // A clip on a track: where it lies in time and its asset.
    internal sealed class TimelineClip
    {
        internal double m_Start;
        internal double m_Duration;
        internal PlayableAsset m_Asset;
    }

    public abstract class TrackAsset : PlayableAsset
    {
        internal readonly List<TimelineClip> m_Clips = new List<TimelineClip>();
        internal readonly List<IMarker> m_Markers = new List<IMarker>();

        public IEnumerable<IMarker> GetMarkers()
        {
            return m_Markers.ToArray();
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return default(Playable);
        }
    }

    // The timeline's own marker area and plain signal tracks (Unity's SignalTrack): tracks that hold only markers.
    internal sealed class MarkerTrack : TrackAsset
    {
    }

    public class TimelineAsset : PlayableAsset
    {
        // Output track 0 is the markers track, as the project counts them; the host's tracks follow.
        private readonly List<TrackAsset> m_Tracks = new List<TrackAsset>();
        internal double m_FixedDuration = -1;

        internal List<TrackAsset> Tracks
        {
            get
            {
                if (m_Tracks.Count == 0)
                {
                    MarkerTrack markers = CreateInstance<MarkerTrack>();
                    markers.name = "Markers";
                    m_Tracks.Add(markers);
                }
                return m_Tracks;
            }
        }

        public TrackAsset GetOutputTrack(int index)
        {
            return index >= 0 && index < Tracks.Count ? Tracks[index] : null;
        }

        /// <summary>
        /// Gives an empty default playable here, where Unity's TimelineAsset builds a playable in
        /// the graph that plays its tracks.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return default(Playable);
        }

        internal double Duration
        {
            get
            {
                if (m_FixedDuration >= 0)
                {
                    return m_FixedDuration;
                }
                double duration = 0;
                foreach (TrackAsset track in Tracks)
                {
                    foreach (TimelineClip clip in track.m_Clips)
                    {
                        duration = Math.Max(duration, clip.m_Start + clip.m_Duration);
                    }
                    foreach (IMarker marker in track.m_Markers)
                    {
                        duration = Math.Max(duration, marker.time);
                    }
                }
                return duration;
            }
        }
    }

    public class SignalReceiver : MonoBehaviour, INotificationReceiver
    {
        // The reactions the inspector would hold, bound by the host (StandIn.Timelines.AddReaction).
        internal readonly List<KeyValuePair<SignalAsset, UnityEvent>> m_Reactions = new List<KeyValuePair<SignalAsset, UnityEvent>>();

        public void OnNotify(Playable origin, INotification notification, object context)
        {
            SignalEmitter emitter = notification as SignalEmitter;
            if (emitter == null || emitter.asset == null)
            {
                return;
            }
            foreach (KeyValuePair<SignalAsset, UnityEvent> reaction in m_Reactions.ToArray())
            {
                if (reaction.Key == emitter.asset)
                {
                    reaction.Value.Invoke();
                }
            }
        }
    }
}
