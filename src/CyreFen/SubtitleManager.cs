/*
 * Forwards subtitle show, hide and immediate hide requests to the UI manager's subtitle panel.
 */
using UnityEngine;

namespace CyreFen
{
    public class SubtitleManager : MonoBehaviour
    {
        public void OnShowSubtitle(string subtitle)
        {
            GameManager.Instance.UIManager.SubtitleUIPanel.Show(subtitle);
        }

        public void OnHideSubtitle()
        {
            GameManager.Instance.UIManager.SubtitleUIPanel.Hide();
        }

        public void OnHideSubtitleImmediately()
        {
            GameManager.Instance.UIManager.SubtitleUIPanel.Hide(true);
        }
    }
}
