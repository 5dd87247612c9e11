/*
 * Fades a CanvasGroup in from transparent each time the object is enabled, using DOTween with the
 * set duration, ease and delay.
 */
using UnityEngine;
using DG.Tweening;

namespace CyreFen
{
    public class FadeInOnEnable : MonoBehaviour
    {
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private float m_FadeInDuration = 1.0f;
        [SerializeField] private Ease m_Ease = Ease.InOutSine;
        [SerializeField] private float m_FadeInDelay = 0f;

        private void OnEnable()
        {
            if (m_CanvasGroup != null)
            {
                m_CanvasGroup.alpha = 0f;
                m_CanvasGroup.DOFade(1f, m_FadeInDuration).SetEase(m_Ease).SetDelay(m_FadeInDelay);
            }
        }

        private void OnDisable()
        {
            if (m_CanvasGroup != null)
            {
                // If the object is disabled mid-fade, the group is left hidden, and the next
                // enable starts a fresh fade from 0.
                m_CanvasGroup.alpha = 0f;
                m_CanvasGroup.DOKill();
            }
        }
    }
}
