/*
 * Timeline track bound to an Animator, whose clips' behaviours receive that Animator as player
 * data.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace Prirevio.Utilities
{
    [TrackColor(0.5f, 1f, 0.9f)]
    [TrackBindingType(typeof(Animator))]
    [TrackClipType(typeof(AnimatorClipPlayableAsset))]
    public class AnimatorTrackAsset : TrackAsset
    { }
}
