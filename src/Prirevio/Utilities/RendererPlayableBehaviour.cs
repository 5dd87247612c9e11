/*
 * On the first processed frame, replaces the main texture of the bound renderer's shared
 * materials, index by index, with the configured textures and records the textures they had. When
 * the clip pauses with reset-on-pause enabled, the recorded textures are written back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace Prirevio.Utilities
{
    [Serializable]
    public class RendererPlayableBehaviour : PlayableBehaviour
    {
        [SerializeField]
        private List<Texture> m_MainTextures;

        private List<Texture> m_DefaultMainTextures;

        [SerializeField]
        private bool m_ResetOnPause;

        private bool m_HasSetTextures = false;
        private Renderer m_Renderer;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            this.m_Renderer = playerData as Renderer;

            if (this.m_Renderer == null)
            {
                return;
            }

            if (!this.m_HasSetTextures)
            {
                this.m_DefaultMainTextures = new List<Texture>();
                // Only indices present in both lists are touched: three textures on a renderer
                // with two materials change materials 0 and 1. A null entry keeps that material's
                // texture but still records it, so the indices stay aligned.
                for (int i = 0; i < Mathf.Min(this.m_MainTextures.Count, this.m_Renderer.sharedMaterials.Length); i++)
                {
                    Texture targetTexture = this.m_MainTextures[i];
                    this.m_DefaultMainTextures.Add(this.m_Renderer.sharedMaterials[i].mainTexture);

                    if (targetTexture != null)
                    {
                        // The material objects from sharedMaterials are edited directly, so the
                        // change reaches every renderer sharing them.
                        this.m_Renderer.sharedMaterials[i].mainTexture = targetTexture;
                    }
                }

                this.m_HasSetTextures = true;
            }
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (this.m_ResetOnPause && this.m_Renderer != null && this.m_HasSetTextures)
            {
                for (int i = 0; i < Mathf.Min(this.m_DefaultMainTextures.Count, this.m_Renderer.sharedMaterials.Length); i++)
                {
                    Texture defaultTexture = this.m_DefaultMainTextures[i];

                    // A material that had no main texture is skipped here and keeps whatever
                    // texture it currently has.
                    if (defaultTexture != null)
                    {
                        this.m_Renderer.sharedMaterials[i].mainTexture = defaultTexture;
                    }
                }
            }

            // Cleared on every pause, even without a reset, so the next processed frame captures
            // and applies the textures again.
            this.m_HasSetTextures = false;
        }
    }
}
