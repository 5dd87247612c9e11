/*
 * Timeline track bound to a Transform, holding TransformPlayableAsset clips.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace Prirevio.Utilities
{
    [TrackColor(0.5f, 0.84f, 1f)]
    [TrackBindingType(typeof(Transform))]
    [TrackClipType(typeof(TransformPlayableAsset))]
    public class TransformTrackAsset : TrackAsset
    { }
}
