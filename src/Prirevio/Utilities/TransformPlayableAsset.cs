/*
 * Builds a fresh TransformPlayableBehaviour every time the graph is created. It copies the clip's
 * settings into it and resolves the parent and child references against the graph's resolver, so
 * the behaviour holds scene Transforms rather than references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Prirevio.Utilities
{
    [Serializable]
    public class TransformPlayableAsset : PlayableAsset, ITimelineClipAsset
    {
        /// <summary>
        /// Not serialized and replaced on every CreatePlayable call, so it carries no edited state.
        /// </summary>
        private TransformPlayableBehaviour m_Template = new TransformPlayableBehaviour();

        [SerializeField]
        private bool m_SetParent;
        [SerializeField]
        private ExposedReference<Transform> m_Parent;
        [SerializeField]
        private List<ExposedTransform> m_Children;
        [SerializeField]
        private bool m_ResetOnPause;

        public ClipCaps clipCaps
        {
            get { return ClipCaps.None; }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            this.m_Template = new TransformPlayableBehaviour();

            this.m_Template.SetParent = this.m_SetParent;
            this.m_Template.Parent = this.m_Parent.Resolve(graph.GetResolver());

            // With no children list, Children stays null on the new behaviour, and the behaviour
            // then moves no children.
            if (this.m_Children != null)
            {
                List<Transform> children = new List<Transform>();
                foreach (ExposedTransform child in this.m_Children)
                {
                    // Entries are added in list order even when a reference resolves to null,
                    // keeping indices aligned with the parents the behaviour records.
                    children.Add(child.Resolve(graph));
                }
                this.m_Template.Children = children;
            }

            this.m_Template.ResetOnPause = this.m_ResetOnPause;

            return ScriptPlayable<TransformPlayableBehaviour>.Create(graph, this.m_Template);
        }
    }
}
