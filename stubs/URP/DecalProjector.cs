// Stand-in for the Universal Render Pipeline (URP): DecalProjector keeps its material. Not the real library.

namespace UnityEngine.Rendering.Universal
{
    public class DecalProjector : MonoBehaviour
    {
        [SerializeField] private Material m_Material;

        public Material material { get => m_Material; set => m_Material = value; }
    }
}
