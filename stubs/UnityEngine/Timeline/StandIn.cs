// Stand-in for the Unity editor's timeline and director inspectors: the host-facing API that builds timelines and binds them. Not the real library.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace StandIn
{
    public static class Timelines
    {
        // A timeline whose output track 0 is its markers track; a duration below 0 means "up to the last clip or marker".
        public static TimelineAsset Create(string name, double duration = -1)
        {
            TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            timeline.name = name;
            timeline.m_FixedDuration = duration;
            return timeline;
        }

        public static TrackAsset MarkerTrack(TimelineAsset timeline)
        {
            return timeline.Tracks[0];
        }

        // A track holding only markers (Unity's signal track).
        public static TrackAsset AddSignalTrack(TimelineAsset timeline, string name = "Signals")
        {
            return Add(timeline, ScriptableObject.CreateInstance<MarkerTrack>(), name);
        }

        public static T AddTrack<T>(TimelineAsset timeline, string name = null) where T : TrackAsset
        {
            return Add(timeline, ScriptableObject.CreateInstance<T>(), name ?? typeof(T).Name);
        }

        public static void AddClip(TrackAsset track, double start, double duration, PlayableAsset asset)
        {
            track.m_Clips.Add(new TimelineClip { m_Start = start, m_Duration = duration, m_Asset = asset });
        }

        // An emitter of type T (SignalEmitter or a project subclass) at the time, carrying the signal.
        public static T AddMarker<T>(TrackAsset track, double time, SignalAsset signal) where T : SignalEmitter
        {
            T marker = ScriptableObject.CreateInstance<T>();
            marker.name = signal != null ? signal.name : typeof(T).Name;
            marker.time = time;
            marker.asset = signal;
            track.m_Markers.Add(marker);
            return marker;
        }

        public static SignalEmitter AddSignal(TrackAsset track, double time, SignalAsset signal)
        {
            return AddMarker<SignalEmitter>(track, time, signal);
        }

        public static SignalAsset Signal(string name)
        {
            SignalAsset signal = ScriptableObject.CreateInstance<SignalAsset>();
            signal.name = name;
            return signal;
        }

        // The object a track drives (the playerData of its clips, and where its markers are sent).
        public static void Bind(PlayableDirector director, TrackAsset track, Object target)
        {
            director.m_Bindings[track] = target;
        }

        public static ExposedReference<T> Exposed<T>(T value) where T : Object
        {
            return new ExposedReference<T> { m_Default = value };
        }

        public static void SetPlayOnAwake(PlayableDirector director, bool playOnAwake)
        {
            director.m_PlayOnAwake = playOnAwake;
        }

        public static void AddReaction(SignalReceiver receiver, SignalAsset signal, UnityEvent reaction)
        {
            receiver.m_Reactions.Add(new System.Collections.Generic.KeyValuePair<SignalAsset, UnityEvent>(signal, reaction));
        }

        private static T Add<T>(TimelineAsset timeline, T track, string name) where T : TrackAsset
        {
            track.name = name;
            timeline.Tracks.Add(track);
            return track;
        }
    }
}
