/*
 * A single progress dot in the node popup. Set lights the dot for a reached scenario, and its
 * background is always enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyreFen
{
    public class NodeIndicatorInPopupUI : MonoBehaviour
    {
        [SerializeField] private Image m_NodeIndicator;
        [SerializeField] private Image m_NodeIndicatorBackground;
        public void Set(bool isActive)
        {
            m_NodeIndicator.enabled = isActive;
            m_NodeIndicatorBackground.enabled = true;
        }
    }
}
