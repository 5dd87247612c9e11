/*
 * Swaps the bound MeshFilter's shared mesh to the configured one on the first processed frame,
 * remembering the mesh it replaced. When reset-on-pause is enabled, pausing the clip puts that
 * mesh back and clears the flag, so the next frame swaps again.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace Prirevio.Utilities
{
    [Serializable]
    public class MeshFilterPlayableBehaviour : PlayableBehaviour
    {
        [SerializeField]
        private Mesh m_Mesh;

        private Mesh m_DefaultMesh;

        [SerializeField]
        private bool m_ResetOnPause;

        private bool m_HasSetMesh = false;
        private MeshFilter m_MeshFilter;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            this.m_MeshFilter = playerData as MeshFilter;

            if (this.m_MeshFilter == null)
            {
                return;
            }

            // Without reset-on-pause the flag is never cleared, so later frames of this behaviour
            // leave the mesh alone.
            if (!this.m_HasSetMesh)
            {
                this.m_DefaultMesh = this.m_MeshFilter.sharedMesh;

                this.m_MeshFilter.sharedMesh = this.m_Mesh;

                this.m_HasSetMesh = true;
            }
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (this.m_ResetOnPause && this.m_MeshFilter != null && this.m_HasSetMesh)
            {
                this.m_MeshFilter.sharedMesh = this.m_DefaultMesh;

                this.m_HasSetMesh = false;
            }
        }
    }
}
