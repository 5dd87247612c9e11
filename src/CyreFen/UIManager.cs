/*
 * Holds references to the main UI panels and keeps the visible full-screen panels in a stack
 * ordered by when each was last shown. SubscribeFullScreenUIPanel registers a panel and listens to
 * its visibility event. OnVisibilityChanged moves a panel that becomes visible to the top and
 * removes one that is hidden. OnVignettePressed hides the top panel, and that panel's own event
 * then takes it off the stack. OnDestroy detaches the handler from every registered panel.
 */
using System.Collections.Generic;

using System.Linq;
using UnityEngine;

namespace CyreFen
{
    public class UIManager : MonoBehaviour
    { 
        public WorldMapUI WorldMapUI { get { return m_WorldMapUI; } }

        public SettingsUIPanel SettingsUIPanel {get { return m_SettingsUIPanel; }}

        public ArrivingLeavingUIPanel ArrivingLeavingUIPanel { get { return m_ArrivingLeavingUIPanel; } }

        public SubtitleUI SubtitleUIPanel { get { return m_SubtitleUIPanel; } }

        public TutorialIndicatorUI TutorialIndicatorUI { get {  return m_TutorialIndicatorUI; } }

        [SerializeField] private WorldMapUI m_WorldMapUI;

        [SerializeField] private SettingsUIPanel m_SettingsUIPanel;

        [SerializeField] private ArrivingLeavingUIPanel m_ArrivingLeavingUIPanel;

        [SerializeField] private SubtitleUI m_SubtitleUIPanel;

        [SerializeField] private TutorialIndicatorUI m_TutorialIndicatorUI;

        /// <summary>
        /// Every subscribed panel, kept so the handler can be removed from each of them on destroy.
        /// </summary>
        private List<FullScreenUIPanel> m_UIPanels = new List<FullScreenUIPanel>();
        /// <summary>
        /// The last element is the topmost panel.
        /// </summary>
        private List<FullScreenUIPanel> m_ActiveUIPanels = new List<FullScreenUIPanel>();

        private void OnDestroy()
        {
            if (m_UIPanels != null && m_UIPanels.Count > 0)
            {
                foreach (var UIPanel in m_UIPanels)
                {
                    if (UIPanel != null)
                    {
                        // Panels already destroyed compare equal to null under Unity's rules, so
                        // they are skipped.
                        UIPanel.VisibilityChangedEvent -= OnVisibilityChanged;
                    }
                }
            }
            if (m_ActiveUIPanels != null)
            {
                m_ActiveUIPanels.Clear();
            }
        }

        private void OnVisibilityChanged(FullScreenUIPanel UIPanel, bool isVisible, bool wasVisible)
        {
            // Example: with the stack [A, B], showing A again removes it and appends it, giving
            // [B, A]. Showing B again leaves it in place because it is already on top. Hiding B
            // gives [A]. Hiding a panel that is not in the stack changes nothing.
            int UIPanelIndex = m_ActiveUIPanels.IndexOf(UIPanel);

            bool UIPanelAlreadyOnTop = false;
            if (UIPanelIndex >= 0)
            {
                UIPanelAlreadyOnTop = isVisible && UIPanelIndex == m_ActiveUIPanels.Count - 1;
                
                if (!UIPanelAlreadyOnTop)
                {
                    m_ActiveUIPanels.RemoveAt(UIPanelIndex);
                }
            }

            if (isVisible)
            {
                if (!UIPanelAlreadyOnTop) 
                {
                    m_ActiveUIPanels.Add(UIPanel);
                }
            }
        }

        public void OnVignettePressed()
        {
            if (m_ActiveUIPanels == null || m_ActiveUIPanels.Count <= 0) 
            {
                return;
            }

            FullScreenUIPanel panelToClose = m_ActiveUIPanels[m_ActiveUIPanels.Count - 1];
            // The stack is not edited here; it changes only when this panel's visibility event
            // reaches OnVisibilityChanged.
            panelToClose.Hide(false, false);
        }

        public void SubscribeFullScreenUIPanel(FullScreenUIPanel fullScreenUIPanel)
        {
            if (fullScreenUIPanel == null) return;

            m_UIPanels.Add(fullScreenUIPanel);

            // A panel that is already visible is pushed straight away, because no event will ever
            // report that earlier show.
            if (fullScreenUIPanel.IsVisible())
            {
                OnVisibilityChanged(fullScreenUIPanel, true, false);
            }

            fullScreenUIPanel.VisibilityChangedEvent += OnVisibilityChanged;
        }

        /// <summary>
        /// Unsubscribing also takes the panel off the active stack, since its hide would no longer
        /// be heard.
        /// </summary>
        public void UnsubscribeFullScreenUIPanel(FullScreenUIPanel fullScreenUIPanel)
        {
            // A panel that was never subscribed is ignored.
            if (fullScreenUIPanel == null || !m_UIPanels.Contains(fullScreenUIPanel)) return;

            m_UIPanels.Remove(fullScreenUIPanel);
            m_ActiveUIPanels.Remove(fullScreenUIPanel);
            fullScreenUIPanel.VisibilityChangedEvent -= OnVisibilityChanged;
        }
    }
}
