/*
 * Timeline track bound to a Renderer, holding RendererPlayableAsset clips.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace Prirevio.Utilities
{
    [TrackColor(0.5f, 0.84f, 1f)]
    [TrackBindingType(typeof(Renderer))]
    [TrackClipType(typeof(RendererPlayableAsset))]
    public class RendererTrackAsset : TrackAsset
    { }
}
