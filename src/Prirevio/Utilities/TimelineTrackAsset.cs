/*
 * Timeline track bound to a PlayableDirector, holding TimelinePlayableAsset clips that start other
 * timelines on it.
 */
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Prirevio.Utilities
{
    [TrackColor(0.5f, 1f, 0.9f)]
    [TrackBindingType(typeof(PlayableDirector))]
    [TrackClipType(typeof(TimelinePlayableAsset))]
    public class TimelineTrackAsset : TrackAsset
    { }
}
