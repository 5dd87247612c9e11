/*
 * Drives a full-screen UI panel's show and hide transitions, either instantly or as a DOTween
 * scale or fade chosen in the Inspector, with optional Wwise sounds played through the game's
 * AudioManager. Start waits for the GameManager, registers the panel with the UIManager, and
 * caches the RectTransform, CanvasGroup and parent Canvas that the animation paths rely on. Every
 * public show, hide and toggle call funnels into SetVisibility, which tracks the running tween and
 * its target state. ApplyFinalState ends each transition by snapping the animated property and
 * setting the object's active flag. Subclasses override Start, Show and Hide and call the base
 * versions.
 */
using System.Collections;
using AK.Wwise;
using DG.Tweening;
using UnityEngine;
using Event = AK.Wwise.Event;

namespace CyreFen
{
    public class FullScreenUIPanel : MonoBehaviour
    {
        /// <summary>
        /// Listeners receive the panel plus its new and prior visibility. SetVisibility raises it
        /// when a transition starts, not when the tween ends.
        /// </summary>
        public delegate void UIPanelVisibilityDelegate(FullScreenUIPanel UIPanel, bool currentVisibility, bool previousVisibility);
        public event UIPanelVisibilityDelegate VisibilityChangedEvent;

        [Header("Animation Settings")]
        [SerializeField] private UIPanelAnimationType m_AnimationType;
        [SerializeField] protected float m_OpenAnimationDuration = 1f;
        public float OpenAnimationDuration => m_OpenAnimationDuration;
        [SerializeField] protected float m_CloseAnimationDuration = 1f;
        public float CloseAnimationDuration => m_CloseAnimationDuration;

        [Header("Audio Settings")]
        [SerializeField] private Event m_ShowSFXEvent;
        [SerializeField] private Event m_HideSFXEvent;

        [Header("Other Settings")]
        [SerializeField] private bool m_SubscribeToManager = true;
        [SerializeField] private bool m_WaitForGameStarted = true;
        [SerializeField] private bool m_ShowOnAwake = false;

        /// <summary>
        /// Captured once in Start, and scale animations grow back to this value, so a scale set
        /// elsewhere later is not picked up.
        /// </summary>
        private Vector3 m_OriginalScale = Vector3.one;
        private Canvas m_Canvas;
        private RectTransform m_RectTransform;
        private CanvasGroup m_CanvasGroup;
        /// <summary>
        /// Non-null while a transition is running, and ApplyFinalState clears it.
        /// m_CurrentTweenState holds that transition's target so SetVisibility can compare against
        /// where the panel is heading.
        /// </summary>
        private Tween m_CurrentTween;
        private bool m_CurrentTweenState;

        protected virtual IEnumerator Start()
        {
            // Polls once per frame. With m_WaitForGameStarted false, only the GameManager's
            // existence is awaited.
            while (GameManager.Instance == null || (m_WaitForGameStarted && !GameManager.Instance.IsGameStarted))
                yield return null;

            if (m_SubscribeToManager)
                GameManager.Instance.UIManager.SubscribeFullScreenUIPanel(this);

            // Until this point these references are null, so SetSortingOrder does nothing.
            // GetComponentInParent also checks this object itself.
            m_Canvas = GetComponentInParent<Canvas>();
            m_RectTransform = GetComponent<RectTransform>();
            m_CanvasGroup = GetComponent<CanvasGroup>();

            m_OriginalScale = m_RectTransform != null ? m_RectTransform.localScale : Vector3.one;

            if (m_ShowOnAwake)
            {
                Show(true, true);
            }
        }

        protected virtual void OnDestroy()
        {
            // Each link is checked because the GameManager or its UIManager may already be null
            // when this object is destroyed.
            if (m_SubscribeToManager && GameManager.Instance != null && GameManager.Instance.UIManager != null)
                GameManager.Instance.UIManager.UnsubscribeFullScreenUIPanel(this);
        }

        public void OnShow()
        {
            Show(false, false);
        }

        /// <summary>
        /// Calls made before Start has finished find no RectTransform or CanvasGroup, so an
        /// animated show then shows at once.
        /// </summary>
        public virtual void Show(bool skipAnimation = false, bool skipAudio = false)
        {
            SetVisibility(true, skipAnimation, skipAudio);
        }

        public void OnHide()
        {
            Hide(false, false);
        }

        public void HideImmediately()
        {
            Hide(true, true);
        }
        public virtual void Hide(bool skipAnimation = false, bool skipAudio = false)
        {
            SetVisibility(false, skipAnimation, skipAudio);
        }

        public void ToggleVisibility(bool skipAnimation = false, bool skipAudio = false)
        {
            // Uses activeSelf, not the tween target. During a hide tween the object is still
            // active, so a toggle asks for Hide again, which SetVisibility treats as no change.
            if (gameObject.activeSelf)
                Hide(skipAnimation, skipAudio);
            else
                Show(skipAnimation, skipAudio);
        }

        public virtual void SetVisibility(bool state, bool skipAnimation = false, bool skipAudio = false)
        {
            // Read before any change, because the scale and fade paths activate the object at once
            // on show. While a tween runs the panel counts as already in its target state, so a
            // show during a hide (the object is still active) is a change and stops the hide.
            bool previousVisibility = m_CurrentTween != null ? m_CurrentTweenState : IsVisible();

            // Only animate if the panel state is changing
            if (previousVisibility != state)
            {
                // Kill any existing tween first
                if (m_CurrentTween != null)
                {
                    // Kill without arguments does not complete the tween, so its OnComplete
                    // callback and the final state it would apply are dropped. The branch below
                    // sets the state instead.
                    m_CurrentTween.Kill();
                }

                // Example: showing a hidden panel with the default 1 second open duration animates
                // for 1 second. A duration of 0 or less takes the instant branch below.
                float animDuration = state ? m_OpenAnimationDuration : m_CloseAnimationDuration;

                if (!skipAudio)
                {
                    // The sound plays even when the animation is skipped; only skipAudio
                    // suppresses it.
                    GameManager.Instance.AudioManager.PlaySFX(state ? m_ShowSFXEvent.Id : m_HideSFXEvent.Id, null);
                }

                if (skipAnimation || animDuration <= 0f)
                {
                    // Instant visibility change
                    ApplyFinalState(state);
                    FireVisibilityChangedEvent(state, previousVisibility);
                    return;
                }

                // Animate based on type
                m_CurrentTweenState = state;
                switch (m_AnimationType)
                {
                    case UIPanelAnimationType.Scale:
                        AnimateScale(state, animDuration);
                        break;
                    case UIPanelAnimationType.Fade:
                        AnimateFade(state, animDuration);
                        break;
                }
            }

            // Also reached when the requested state equals the current one, so listeners then get
            // an event whose two visibility values are equal. For an animated change it fires
            // right after the tween starts.
            FireVisibilityChangedEvent(state, previousVisibility);
        }

        private void AnimateScale(bool show, float duration)
        {
            // With no RectTransform there is nothing to scale, so the change is applied at once.
            if (m_RectTransform == null)
            {
                ApplyFinalState(show);
                return;
            }

            // Traced show: the object is activated, its scale forced to zero, then tweened to
            // m_OriginalScale with OutBack, which overshoots slightly before settling.
            if (show)
            {
                // Show: Scale from 0 to original scale
                gameObject.SetActive(true);
                m_RectTransform.localScale = Vector3.zero;
                m_CurrentTween = m_RectTransform.DOScale(m_OriginalScale, duration)
                    .SetEase(Ease.OutBack)
                    .OnComplete(() => OnAnimationCompleted(show));
            }
            else
            {
                // Hide: Scale from original scale to 0
                m_CurrentTween = m_RectTransform.DOScale(Vector3.zero, duration)
                    .OnComplete(() => OnAnimationCompleted(show));
            }
        }

        private void AnimateFade(bool show, float duration)
        {
            // Same fallback as the scale path: without a CanvasGroup the change is applied at
            // once.
            if (m_CanvasGroup == null)
            {
                ApplyFinalState(show);
                return;
            }

            if (show)
            {
                // Show: Fade in
                gameObject.SetActive(true);
                // Alpha restarts at 0 even when a fade-out was interrupted, since SetVisibility
                // killed that tween first.
                m_CanvasGroup.alpha = 0f;
                m_CurrentTween = m_CanvasGroup.DOFade(1f, duration)
                    .OnComplete(() => OnAnimationCompleted(show));
            }
            else
            {
                // Hide: Fade out
                m_CurrentTween = m_CanvasGroup.DOFade(0f, duration)
                    .OnComplete(() => OnAnimationCompleted(show));
            }
        }

        private void ApplyFinalState(bool show)
        {
            // Reset transform state
            if (m_RectTransform != null && m_AnimationType == UIPanelAnimationType.Scale)
                m_RectTransform.localScale = show ? m_OriginalScale : Vector3.zero;

            // Reset canvas group state
            if (m_CanvasGroup != null && m_AnimationType == UIPanelAnimationType.Fade)
                m_CanvasGroup.alpha = show ? 1f : 0f;

            // True visibility in this case is only dependent on the last set value, not necessarily on the animation status
            gameObject.SetActive(show);
            // Clearing the tween makes the next SetVisibility read IsVisible again instead of
            // m_CurrentTweenState.
            m_CurrentTween = null;
        }

        private void OnAnimationCompleted(bool show)
        {
            ApplyFinalState(show);
        }

        public void SetSortingOrder(int sortingOrder)
        {
            if (m_Canvas != null)
                m_Canvas.sortingOrder = sortingOrder;
        }

        protected void FireVisibilityChangedEvent(bool state, bool previousVisibility)
        {
            VisibilityChangedEvent?.Invoke(this, state, previousVisibility);
        }


        public bool IsVisible()
        {
            // True only when the object and all its parents are active, so a panel under an
            // inactive parent reads as hidden.
            return gameObject.activeInHierarchy && gameObject.activeSelf;
        }

        public void OnToggleVisibilityPressed()
        {
            ToggleVisibility(false, false);
        }
    }
}
