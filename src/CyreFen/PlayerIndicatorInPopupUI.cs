/*
 * A row in the node popup for one player at that scenario, filled by NodePopupUI with their stone
 * sprite and name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CyreFen
{
    public class PlayerIndicatorInPopupUI : MonoBehaviour
    {
        [SerializeField] private Image m_PlayerIndicator;
        [SerializeField] private TextMeshProUGUI m_PlayerName;
        public void Set(Sprite playerSprite, string playerName)
        {
            m_PlayerIndicator.sprite = playerSprite;
            m_PlayerName.text = playerName;
        }
    }
}
