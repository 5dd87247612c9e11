/*
 * Wraps one stencil texture and returns its pixel data either as raw bytes in the texture's own
 * format or encoded as a PNG. Both forms return null when no texture is assigned.
 */
using System;

using UnityEngine;

namespace CyreFen
{
    [Serializable]
    [CreateAssetMenu(
        fileName = "StencilData",
        menuName = "CyreFen/Scenario Data/Stencil Data")]
    public class StencilData : ScriptableObject
    {
        public Texture2D Texture { get { return m_Texture; } }

        [SerializeField] private Texture2D m_Texture;

        public byte[] GetTextureRawData()
        {
            return GetTextureRawData(m_Texture);
        }

        private byte[] GetTextureRawData(Texture2D texture)
        {
            if (texture == null)
            {   
                return null;
            }

            // These bytes use the texture's own format and layout; they are not an image file.
            return texture.GetRawTextureData();
        }

        public byte[] GetTextureAsPNG()
        {
            return GetTextureAsPNG(m_Texture);
        }

        private byte[] GetTextureAsPNG(Texture2D texture)
        {
            if (texture == null)
            {
                return null;
            }

            // Encoding to PNG needs pixel data readable on the CPU, so a texture not marked
            // readable logs a warning and returns null.
            if (!texture.isReadable)
            {
                Debug.LogWarning("The stencil texture " + texture.name + " needs to be marked as readable!");
                return null;
            }

            return texture.EncodeToPNG();
        }
    }
}
