// Stand-in for UnityEngine.Playables.PlayableDirector (Unity engine): plays a TimelineAsset on the simulated clock. Not the real library.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        // The playable built from one clip while the director's graph lives.
        private sealed class ClipState
        {
            internal TrackAsset m_Track;
            internal TimelineClip m_Clip;
            internal Playable m_Playable;
            internal bool m_Playing;
        }

        private PlayableAsset m_Asset;
        private double m_Time;
        private PlayState m_State = PlayState.Paused;
        private List<ClipState> m_Graph;
        private bool m_IncludeStart;

        // Set by the host (StandIn.Timelines), as the inspector would.
        internal bool m_PlayOnAwake = true;
        internal readonly Dictionary<TrackAsset, Object> m_Bindings = new Dictionary<TrackAsset, Object>();

        public PlayableAsset playableAsset
        {
            get { return m_Asset; }
            set
            {
                if (!ReferenceEquals(value, m_Asset))
                {
                    DestroyGraph();
                    m_Asset = value;
                    m_Time = 0;
                }
            }
        }

        public PlayState state
        {
            get { return m_State; }
        }

        // Setting the time moves the playhead without sending the markers in between; a new asset starts at 0.
        public double time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public void Play()
        {
            if (m_Asset == null)
            {
                return;
            }
            if (m_Graph == null)
            {
                BuildGraph();
            }
            m_State = PlayState.Playing;
        }

        // None, the only wrap mode the game names, stops the director at the end.
        public void Play(PlayableAsset asset, DirectorWrapMode mode)
        {
            playableAsset = asset;
            Play();
        }

        public void Pause()
        {
            if (m_State == PlayState.Playing)
            {
                m_State = PlayState.Paused;
                PauseClips();
            }
        }

        public void Stop()
        {
            m_State = PlayState.Paused;
            DestroyGraph();
            m_Time = 0;
        }

        private void Awake()
        {
            if (m_PlayOnAwake)
            {
                Play();
            }
        }

        private void Update()
        {
            if (m_State == PlayState.Playing && m_Asset != null)
            {
                Advance(Time.deltaTime);
            }
        }

        private void BuildGraph()
        {
            m_Graph = new List<ClipState>();
            m_IncludeStart = true;
            TimelineAsset timeline = m_Asset as TimelineAsset;
            if (timeline == null)
            {
                return;
            }
            PlayableGraph graph = new PlayableGraph { m_Director = this };
            List<ClipState> states = m_Graph;
            foreach (TrackAsset track in timeline.Tracks.ToArray())
            {
                foreach (TimelineClip clip in track.m_Clips)
                {
                    Playable playable = clip.m_Asset != null ? clip.m_Asset.CreatePlayable(graph, gameObject) : default(Playable);
                    states.Add(new ClipState { m_Track = track, m_Clip = clip, m_Playable = playable });
                }
            }
        }

        private void DestroyGraph()
        {
            PauseClips();
            m_Graph = null;
        }

        private void PauseClips()
        {
            if (m_Graph == null)
            {
                return;
            }
            foreach (ClipState state in m_Graph.ToArray())
            {
                if (state.m_Playing)
                {
                    state.m_Playing = false;
                    state.m_Playable.m_Behaviour?.OnBehaviourPause(state.m_Playable, default(FrameData));
                }
            }
        }

        private void Advance(double delta)
        {
            if (m_Graph == null)
            {
                BuildGraph();
            }
            PlayableAsset asset = m_Asset;
            TimelineAsset timeline = asset as TimelineAsset;
            double duration = timeline != null ? timeline.Duration : 0;
            double previous = m_Time;
            double current = previous + delta;
            bool includeStart = m_IncludeStart;
            m_IncludeStart = false;
            List<KeyValuePair<IMarker, TrackAsset>> passed = new List<KeyValuePair<IMarker, TrackAsset>>();
            bool ended = current >= duration;
            if (!ended)
            {
                Collect(timeline, previous, current, includeStart, passed);
            }
            else
            {
                Collect(timeline, previous, duration, includeStart, passed);
                current = duration;
            }
            m_Time = current;
            Evaluate(current);
            foreach (KeyValuePair<IMarker, TrackAsset> pair in passed)
            {
                Notify(pair.Key as INotification, pair.Value);
            }
            if (ended && ReferenceEquals(m_Asset, asset) && m_State == PlayState.Playing)
            {
                Stop();
            }
        }

        // The markers with a time in (from, to], or [from, to] on the first frame after the graph was built, in time order.
        private static void Collect(TimelineAsset timeline, double from, double to, bool includeStart, List<KeyValuePair<IMarker, TrackAsset>> passed)
        {
            if (timeline == null)
            {
                return;
            }
            List<KeyValuePair<IMarker, TrackAsset>> found = new List<KeyValuePair<IMarker, TrackAsset>>();
            foreach (TrackAsset track in timeline.Tracks)
            {
                foreach (IMarker marker in track.m_Markers)
                {
                    if ((marker.time > from || (includeStart && marker.time == from)) && marker.time <= to)
                    {
                        found.Add(new KeyValuePair<IMarker, TrackAsset>(marker, track));
                    }
                }
            }
            passed.AddRange(System.Linq.Enumerable.OrderBy(found, p => p.Key.time));
        }

        // Each clip's behaviour gets ProcessFrame while the time lies inside it (weight 1), and OnBehaviourPause when left.
        private void Evaluate(double now)
        {
            List<ClipState> graph = m_Graph;
            foreach (ClipState state in graph.ToArray())
            {
                if (!ReferenceEquals(graph, m_Graph))
                {
                    return;
                }
                PlayableBehaviour behaviour = state.m_Playable.m_Behaviour;
                bool inside = now >= state.m_Clip.m_Start && now < state.m_Clip.m_Start + state.m_Clip.m_Duration;
                if (inside)
                {
                    state.m_Playing = true;
                    m_Bindings.TryGetValue(state.m_Track, out Object binding);
                    behaviour?.ProcessFrame(state.m_Playable, default(FrameData), binding);
                }
                else if (state.m_Playing)
                {
                    state.m_Playing = false;
                    behaviour?.OnBehaviourPause(state.m_Playable, default(FrameData));
                }
            }
        }

        // Markers go to the receivers on the track's bound object, or on the director's object when the track is not bound.
        private void Notify(INotification notification, TrackAsset track)
        {
            if (notification == null)
            {
                return;
            }
            m_Bindings.TryGetValue(track, out Object binding);
            GameObject target = binding is GameObject bound ? bound : binding is Component component ? component.gameObject : gameObject;
            if (target == null)
            {
                return;
            }
            foreach (Component receiver in target.m_Components.ToArray())
            {
                if (receiver is INotificationReceiver notified && receiver != null)
                {
                    notified.OnNotify(new Playable(), notification, this);
                }
            }
        }
    }
}
