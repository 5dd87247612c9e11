/*
 * Shows or hides a subtitle line by fading a CanvasGroup and setting a TextMeshPro label. A null
 * or empty subtitle hides the panel. Both the group and the label are null-checked, and each call
 * can skip the fade by using a fade time of 0.
 */
using UnityEngine;
using TMPro;
using Prirevio.Utilities;
using DG.Tweening;

namespace CyreFen
{
    public class SubtitleUI : MonoBehaviour
    {
        [Header("UI")]
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private TextMeshProUGUI m_Label;
        
        [Header("Settings")]
        [SerializeField] private float m_FadeInTime;
        [SerializeField] private float m_FadeOutTime;

        private void Awake()
        {
            // The panel starts hidden, with no fade.
            Hide(true);
        }

        public void Show(string subtitle)
        {
            Show(subtitle, false);
        }

        public void Show(string subtitle, bool skipAnimation)
        {
            if (string.IsNullOrEmpty(subtitle))
            {
                // An empty subtitle hides the panel rather than showing a blank line.
                Hide(skipAnimation);
                return;
            }
            
            if (m_CanvasGroup != null)
            {
                float fadeTime = 0f;
                if (!skipAnimation)
                {
                    fadeTime = m_FadeInTime;
                }
                
                // The panel fades in before the text is set, so the label is updated in the same
                // call.
                m_CanvasGroup.Show(fadeTime, 1);   
            }

            if (m_Label != null)
            {
                m_Label.text = subtitle;
            }
        }

        public void Hide()
        {
            Hide(false);
        }

        public void Hide(bool skipAnimation)
        {
            if (m_CanvasGroup == null)
            {
                return;
            }
            
            float fadeTime = 0f;
            if (!skipAnimation)
            {
                fadeTime = m_FadeOutTime;
            }
            
            // Fade-out uses its own duration, m_FadeOutTime. Skipping the animation hides the
            // panel instantly.
            m_CanvasGroup.Hide(fadeTime, 1);
        }
    }
}
