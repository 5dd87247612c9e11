/*
 * On the first frame where the bound PlayableDirector is active in the hierarchy and not already
 * playing, starts it on the configured timeline asset with the configured wrap mode. After that it
 * never tries again for this behaviour instance.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace Prirevio.Utilities
{
    [Serializable]
    public class TimelinePlayableBehaviour : PlayableBehaviour
    {
        [SerializeField]
        private PlayableAsset m_Timeline;
        [SerializeField]
        private DirectorWrapMode m_WrapMode = DirectorWrapMode.None;

        private PlayableDirector m_PlayableDirector;

        private bool m_HasStartedPlaying = false;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (this.m_Timeline == null || this.m_HasStartedPlaying)
            {
                return;
            }

            this.m_PlayableDirector = playerData as PlayableDirector;

            if (this.m_PlayableDirector == null)
            {
                return;
            }

            // A director that is already playing, or on an inactive object, is left alone and
            // checked again next frame.
            if (!this.m_PlayableDirector.gameObject.activeInHierarchy || this.m_PlayableDirector.state == PlayState.Playing)
            {
                return;
            }

            this.m_PlayableDirector.Play(this.m_Timeline, this.m_WrapMode);
            this.m_HasStartedPlaying = true;
        }
    }
}
