/*
 * Controls the PlayableDirector that plays the scenario's timelines: it assigns and plays assets,
 * pauses on markers, follows game pauses and jumps to checkpoint signals. Two flags keep the pause
 * cases apart, so unpausing the game resumes only a timeline that the game pause itself stopped,
 * never one waiting on a marker. Checkpoints are SignalEmitters using m_CheckPointSignal on the
 * output track at m_CheckPointTrackIndex. A jump moves the director to the first such marker after
 * the current time and plays from there, clearing the marker pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CyreFen
{
    [RequireComponent(typeof(PlayableDirector))]
    public class TimelineManager : MonoBehaviour
    {
        [Header("Timeline References")]
        [SerializeField] private SignalAsset m_CheckPointSignal;

        [Tooltip("Index of the track that contains the check points. Count from the top, with the markers track being 0")]
        [SerializeField]
        private int m_CheckPointTrackIndex = 1;

        private PlayableDirector m_PlayableDirector;
        /// <summary>
        /// True while the timeline waits on a marker after OnPauseTimeline; cleared by playing,
        /// resetting or jumping.
        /// </summary>
        private bool m_TimeLineIsPaused = false;
        /// <summary>
        /// True only when a game pause stopped a timeline that was actually playing.
        /// </summary>
        private bool m_IsPausedByGame = false;

        public bool TimeLineIsPaused {  get { return m_TimeLineIsPaused; } }

        private void Awake()
        {
            m_PlayableDirector = GetComponent<PlayableDirector>();
        }

        /// <summary>
        /// Waits frame by frame until a GameManager exists before subscribing to its pause event.
        /// </summary>
        private IEnumerator Start()
        {
            while (GameManager.Instance == null)
            {
                yield return null;
            }

            GameManager.Instance.onGamePausedEvent.AddListener(OnGamePaused);
        }

        /// <summary>
        /// Removes the listener added in Start, so a destroyed manager no longer gets pause events;
        /// a game manager already gone needs no removal.
        /// </summary>
        private void OnDestroy()
        {
            if (GameManager.Instance != null)
                GameManager.Instance.onGamePausedEvent.RemoveListener(OnGamePaused);
        }

        /// <summary>
        /// Resets first, so the director is stopped and both pause flags are cleared before the new
        /// asset is assigned.
        /// </summary>
        public void SetPlayableAsset(PlayableAsset playableAsset, bool play = false)
        {
            ResetPlayableAsset();
            m_PlayableDirector.playableAsset = playableAsset;
            if (play)
            {
                PlayPlayableAsset();
            }
        }

        /// <summary>
        /// Does nothing without an asset; otherwise it always restarts from time 0.
        /// </summary>
        public void PlayPlayableAsset()
        {
            if (m_PlayableDirector.playableAsset == null)
            {
                return;
            }
            m_TimeLineIsPaused = false;
            m_PlayableDirector.time = 0;
            m_PlayableDirector.Play();
        }

        public void ResetPlayableAsset()
        {
            m_PlayableDirector.playableAsset = null;
            m_PlayableDirector.Stop();
            m_PlayableDirector.time = 0;
            m_TimeLineIsPaused = false;
            m_IsPausedByGame = false;
        }

        /// <summary>
        /// On unpause, the game flag is cleared in both cases, so a later unpause cannot resume the
        /// timeline a second time.
        /// </summary>
        private void OnGamePaused(bool isPaused)
        {
            if (isPaused)
            {
                // Only a playing timeline is resumed later, not one that was never started, has
                // finished or waits on a marker.
                if (m_PlayableDirector.state == PlayState.Playing)
                    m_IsPausedByGame = true;
                m_PlayableDirector.Pause();
            }
            else
            {
                // Don't play the timeline if it was paused on a marker
                if (!m_TimeLineIsPaused && m_IsPausedByGame)
                {
                    m_PlayableDirector.Play();
                }
                m_IsPausedByGame = false;
            }
        }

        /// <summary>
        /// Marking the pause as a marker pause keeps OnGamePaused from resuming the timeline when
        /// the game unpauses.
        /// </summary>
        public void OnPauseTimeline()
        {
            m_PlayableDirector.Pause();
            m_TimeLineIsPaused = true;
        }

        public void OnShowSubtitle(string subtitle)
        {
            GameManager.Instance.UIManager.SubtitleUIPanel.Show(subtitle);
        }

        public void OnHideSubtitle()
        {
            GameManager.Instance.UIManager.SubtitleUIPanel.Hide();
        }

        public void OnHideSubtitleImmediately()
        {
            GameManager.Instance.UIManager.SubtitleUIPanel.Hide(true);
        }

        public void JumpToNextCheckpointMarker()
        {
            JumpToNextMarker(m_CheckPointSignal);
        }

        /// <summary>
        /// If no checkpoint lies after the current time, nextMarker stays null and JumpToMarker
        /// leaves the timeline untouched.
        /// </summary>
        private void JumpToNextMarker(SignalAsset signalType)
        {
            List<IMarker> prevMarkers = null;
            IMarker nextMarker = null;
            GetSurroundingMarkers(signalType, out prevMarkers, out nextMarker);
            JumpToMarker(nextMarker);
        }

        /// <summary>
        /// Index 0 is the nearest checkpoint at or before the current time, and 1 the one before
        /// it. For example, with earlier markers at 1, 4 and 7 and index 1, prevMarkers[3 - 1 - 1]
        /// is the marker at 4. An index out of range does nothing.
        /// </summary>
        private void JumpToPreviousMarker(SignalAsset signalType, int index)
        {
            List<IMarker> prevMarkers = null;
            IMarker nextMarker = null;
            GetSurroundingMarkers(signalType, out prevMarkers, out nextMarker);
            if (prevMarkers == null || prevMarkers.Count <= index)
            {
                return;
            }
            JumpToMarker(prevMarkers[prevMarkers.Count - index - 1]);
        }

        /// <summary>
        /// Clearing the marker pause flag before playing lets a later game pause and unpause resume
        /// this timeline.
        /// </summary>
        private void JumpToMarker(IMarker marker)
        {
            if (m_PlayableDirector == null || marker == null)
            {
                return;
            }
            m_PlayableDirector.Pause();
            m_PlayableDirector.time = marker.time;
            m_TimeLineIsPaused = false;
            m_PlayableDirector.Play();
        }

        /// <summary>
        /// Returns false and leaves both outputs null when there is no director or the asset is not
        /// a TimelineAsset. Markers are sorted by time, and those that are not SignalEmitters of
        /// the given signal are skipped. A marker exactly at the current time counts as previous,
        /// so a timeline paused on a checkpoint jumps to the one after it. The loop stops at the
        /// first later marker.
        /// </summary>
        private bool GetSurroundingMarkers(SignalAsset signalType, out List<IMarker> previousMarkers, out IMarker nextMarker)
        {
            previousMarkers = null;
            nextMarker = null;
            if (m_PlayableDirector == null)
            {
                return false;
            }
            TimelineAsset timelineAsset = m_PlayableDirector.playableAsset as TimelineAsset;
            if (timelineAsset == null)
            {
                return false;
            }
            List<IMarker> markers = new List<IMarker>(timelineAsset.GetOutputTrack(m_CheckPointTrackIndex).GetMarkers());
            if (markers == null)
            {
                return false;
            }
            markers.Sort((a, b) => a.time.CompareTo(b.time));
            double currentTime = m_PlayableDirector.time;
            previousMarkers = new List<IMarker>();
            foreach (IMarker marker in markers)
            {
                SignalEmitter signalEmitter = marker as SignalEmitter;
                if (signalEmitter == null || signalEmitter.asset != signalType)
                {
                    continue;
                }

                if (marker.time <= currentTime)
                {
                    previousMarkers.Add(marker);
                }
                else
                {
                    nextMarker = marker;
                    break;
                }
            }

            return true;
        }
    }
}
