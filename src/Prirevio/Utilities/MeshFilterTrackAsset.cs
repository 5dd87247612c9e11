/*
 * Timeline track bound to a MeshFilter, holding MeshFilterPlayableAsset clips.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace Prirevio.Utilities
{
    [TrackColor(0.5f, 0.84f, 1f)]
    [TrackBindingType(typeof(MeshFilter))]
    [TrackClipType(typeof(MeshFilterPlayableAsset))]
    public class MeshFilterTrackAsset : TrackAsset
    { }
}
