/*
 * Timeline clip asset whose playable is built from the serialized RendererPlayableBehaviour
 * template, so each clip gets its own behaviour carrying the template's settings; ClipCaps.None
 * offers no blending, looping or speed control.
 */
using System;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Prirevio.Utilities
{
    [Serializable]
    public class RendererPlayableAsset : PlayableAsset, ITimelineClipAsset
    {
        [UnityEngine.SerializeField]
        private RendererPlayableBehaviour m_Template = new RendererPlayableBehaviour();

        public ClipCaps clipCaps
        {
            get { return ClipCaps.None; }
        }

        public override Playable CreatePlayable(PlayableGraph graph, UnityEngine.GameObject owner)
        {
            return ScriptPlayable<RendererPlayableBehaviour>.Create(graph, this.m_Template);
        }
    }
}
