/*
 * Shows one player's stone sprite. SetPlayer only swaps the image's sprite and changes nothing
 * else.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyreFen
{
    public class PlayerIndicator : MonoBehaviour
    {
        [SerializeField] private Image m_PlayerImage;
        
        public void SetPlayer(Sprite playerSprite)
        {
            m_PlayerImage.sprite = playerSprite;
        }
    }
}
