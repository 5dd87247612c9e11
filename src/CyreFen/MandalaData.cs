using UnityEngine;

namespace CyreFen
{

  /// <summary>
  /// Contains data for a mandala.
  /// </summary>
  [CreateAssetMenu(fileName = "MandalaData", menuName = "CyreFen/Scenario Data/Mandala Data")]
  public class MandalaData : ScriptableObject
  {
    [SerializeField] private Material m_DecalMaterial;
    public Material DecalMaterial => m_DecalMaterial;
  }
}
