/*
 * Drives a UI element's look from pointer input. Pointer enter, exit, down and up set a hover flag
 * and a press flag, fire the matching UnityEvent and call UpdateVisuals, which shows pressed
 * before hovering before default. A VisualState bundles a text visual and two image visuals, and
 * each of these holds a default, a hovering and a pressed state visual. Switching turns the other
 * two states off before turning the wanted one on, so a label or image shared between states ends
 * up enabled and styled by the last one. Each state visual can shift its RectTransform by an
 * offset from the anchored position recorded at Initialize and can set its scale, either tweened
 * with DOTween or at once.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prirevio.UIUtilities
{
    /// <summary>
    /// Subclasses override the virtual Awake, OnEnable and pointer handlers. An override should
    /// call the base so that flags, events and visuals stay in step, as Selectable does.
    /// </summary>
    public class Pressable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        #region VisualStateAnimations

        /// <summary>
        /// Holds one state's offset and scale for a RectTransform, plus the tweens that animate
        /// them. Only the fields marked SerializeField are set in the Inspector; the RectTransform,
        /// recorded position and tweens are filled at runtime.
        /// </summary>
        [System.Serializable]
        public class PressableStateVisual   // Used for ImageVisuals, TextVisuals etc.
        {
            [SerializeField]
            private Vector3 m_Offset = Vector3.zero;
            /// <summary>
            /// Anchored position captured by Initialize. Offsets are always added to this value
            /// rather than to the current position, so repeated activations do not accumulate.
            /// Example: a recorded (10, 0, 0) with an offset of (0, -4, 0) gives a target of (10,
            /// -4, 0).
            /// </summary>
            private Vector3 m_DefaultAnchoredPosition = Vector3.zero;

            private RectTransform m_RectTransform = null;

            [SerializeField]
            private float m_OffsetAnimationDuration = 0.0f;
            private Tween m_OffsetTween;

            /// <summary>
            /// Absolute target localScale, not a multiplier of the original scale; the default of
            /// one means normal size.
            /// </summary>
            [SerializeField]
            private Vector3 m_Scale = Vector3.one;

            [SerializeField]
            private float m_ScaleAnimationDuration = 0.0f;

            private Tween m_ScaleTween;

            /// <summary>
            /// Caches the RectTransform on the first call only, but records its anchored position
            /// on every call that finds one. It therefore has to run before this state, or any
            /// state sharing the element, applies an offset, or that offset becomes part of the
            /// base. With no RectTransform, SetActive later only stops tweens.
            /// </summary>
            public void Initialize(GameObject gameObject)
            {
                if(m_RectTransform == null)
                {
                    m_RectTransform = gameObject.GetComponent<RectTransform>();
                }

                if (m_RectTransform != null) 
                { 
                    m_DefaultAnchoredPosition = m_RectTransform.anchoredPosition3D;
                }
            }

            /// <summary>
            /// Turning a state off only stops its running tweens; only the state being turned on
            /// moves and scales the shared RectTransform, so the last activated state decides where
            /// it ends up.
            /// </summary>
            public virtual void SetActive(bool state)
            {
                // With no RectTransform, or when deactivating, nothing moves and no tween is
                // started. A deactivated state's tweens are killed without completing, so they
                // cannot snap a shared element to this state's look after another state took over.
                if (m_RectTransform == null || !state)
                {
                    m_OffsetTween?.Kill();
                    m_OffsetTween = null;
                    m_ScaleTween?.Kill();
                    m_ScaleTween = null;
                    return;
                }

                // Cancel Tweens
                if (m_OffsetTween != null)
                {
                    // Completing rather than plainly killing snaps the element to the earlier
                    // tween's end and runs its OnComplete, and the new tween then starts from
                    // there.
                    m_OffsetTween.Kill(true);
                    m_OffsetTween = null;
                }

                // A duration of zero or less skips tweening and applies the end position at once
                // through the same completion routine.
                if(m_OffsetAnimationDuration > 0.0f)
                {
                    // Example: a recorded (0, 0, 0), an offset of (0, -4, 0) and a duration of 0.1
                    // move the element to (0, -4, 0) over 0.1 seconds. OnOffsetAnimationCompleted
                    // then sets the exact value.
                    m_OffsetTween = m_RectTransform.DOAnchorPos3D(m_DefaultAnchoredPosition + m_Offset, m_OffsetAnimationDuration).OnComplete(OnOffsetAnimationCompleted);
                }
                else
                {
                    OnOffsetAnimationCompleted();
                }

                // Cancel Tweens
                if (m_ScaleTween != null)
                {
                    // Same completion rule as the offset tween, so the scale jumps to its target
                    // before re-tweening.
                    m_ScaleTween.Kill(true);
                    m_ScaleTween = null;
                }

                // Scale Effect
                if (m_ScaleAnimationDuration > 0.0f)
                {
                    m_ScaleTween = m_RectTransform.DOScale(m_Scale, m_ScaleAnimationDuration).OnComplete(OnScaleAnimationCompleted);
                }
                else
                {
                    OnScaleAnimationCompleted();
                }

                // Could be a Coroutine aswell
                void OnOffsetAnimationCompleted()
                {
                    // Setting the final value here makes the end state exact on both the tweened
                    // and the instant path. Clearing the field marks that no offset tween is
                    // running.
                    m_RectTransform.anchoredPosition3D = m_DefaultAnchoredPosition + m_Offset;
                    m_OffsetTween = null;
                }

                void OnScaleAnimationCompleted()
                {
                    // Writes the absolute scale; a state whose scale is left at one resets any
                    // scale a previous state applied.
                    m_RectTransform.localScale = m_Scale;
                    m_ScaleTween = null;
                }
            }
        }

        /// <summary>
        /// Groups the three text state visuals for a label-driven part of the element and switches
        /// which one is active.
        /// </summary>
        [System.Serializable]
        public class PressableTextVisual
        {
            [System.Serializable]
            public class PressableTextStateVisual : PressableStateVisual
            {
                [SerializeField]
                private TextMeshProUGUI m_Label = null;

                [SerializeField]
                private string m_Text = string.Empty;

                [SerializeField]
                private Color m_Color = Color.white;

                /// <summary>
                /// Only a state with a label assigned gets its RectTransform cached and its base
                /// position recorded.
                /// </summary>
                public void Initialize()
                {
                    if (m_Label != null)
                    {
                        Initialize(m_Label.gameObject);
                    }
                }

                /// <summary>
                /// With no label this returns at once, so not even the tweens are cancelled.
                /// Otherwise it applies the label changes first, then lets the base class move and
                /// scale the label.
                /// </summary>
                public override void SetActive(bool state)
                {
                    if (m_Label == null)
                    {
                        return;
                    }

                    // Hides this label while its state is off when states use separate labels.
                    // With a shared label, the later activation enables it again.
                    m_Label.enabled = state;

                    if (state)
                    {
                        // An empty text keeps whatever the label already shows, so a state can
                        // change only the colour.
                        if(!string.IsNullOrEmpty(m_Text))
                        {
                            m_Label.text = m_Text;
                        }

                        m_Label.color = m_Color;
                    }

                    base.SetActive(state);
                }
            }

            /// <summary>
            /// Any of the three may be null; that state then changes nothing when switched.
            /// </summary>
            [SerializeField]
            private PressableTextStateVisual m_DefaultVisuals = null;

            [SerializeField]
            private PressableTextStateVisual m_HoveringVisuals = null;

            [SerializeField]
            private PressableTextStateVisual m_PressedVisuals = null;

            public void Initialize()
            {
                if(m_DefaultVisuals != null)
                {
                    m_DefaultVisuals.Initialize();
                }

                if (m_HoveringVisuals != null)
                {
                    m_HoveringVisuals.Initialize();
                }

                if (m_PressedVisuals != null)
                {
                    m_PressedVisuals.Initialize();
                }
            }

            /// <summary>
            /// Deactivating the other two states before activating default matters when they share
            /// one label, because each deactivation disables it. The final activation enables it
            /// again with this state's text and colour; the reverse order would leave it disabled.
            /// </summary>
            public void SetDefault()
            {
                if(m_HoveringVisuals != null)
                {
                    m_HoveringVisuals.SetActive(false);
                }

                if (m_PressedVisuals != null)
                {
                    m_PressedVisuals.SetActive(false);
                }

                if (m_DefaultVisuals != null)
                {
                    m_DefaultVisuals.SetActive(true);
                }
            }

            /// <summary>
            /// Same ordering rule as SetDefault, with hovering activated last.
            /// </summary>
            public void SetHovering()
            {
                if (m_DefaultVisuals != null)
                {
                    m_DefaultVisuals.SetActive(false);
                }

                if (m_PressedVisuals != null)
                {
                    m_PressedVisuals.SetActive(false);
                }

                if (m_HoveringVisuals != null)
                {
                    m_HoveringVisuals.SetActive(true);
                }
            }

            /// <summary>
            /// Same ordering rule, with pressed activated last.
            /// </summary>
            public void SetPressed()
            {
                if (m_DefaultVisuals != null)
                {
                    m_DefaultVisuals.SetActive(false);
                }

                if (m_HoveringVisuals != null)
                {
                    m_HoveringVisuals.SetActive(false);
                }

                if (m_PressedVisuals != null)
                {
                    m_PressedVisuals.SetActive(true);
                }
            }

            /// <summary>
            /// Turns every state off, which disables all assigned labels and stops their tweens. A
            /// visual set that is not current therefore shows nothing.
            /// </summary>
            public void Deactivate()
            {
                if (m_DefaultVisuals != null)
                {
                    m_DefaultVisuals.SetActive(false);
                }

                if (m_HoveringVisuals != null)
                {
                    m_HoveringVisuals.SetActive(false);
                }

                if (m_PressedVisuals != null)
                {
                    m_PressedVisuals.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Same structure as the text visual, but drives an Image's enabled flag, sprite override
        /// and colour instead of a label.
        /// </summary>
        [System.Serializable]
        public class PressableImageVisual
        {
            [System.Serializable]
            public class PressableImageStateVisual : PressableStateVisual
            {
                [SerializeField]
                private Image m_Image = null;

                [SerializeField]
                private Sprite m_Sprite = null;

                [SerializeField]
                private Color m_Color = Color.white;

                public void Initialize()
                {
                    if (m_Image != null)
                    {
                        Initialize(m_Image.gameObject);
                    }
                }

                public override void SetActive(bool state)
                {
                    if (m_Image == null)
                    {
                        return;
                    }

                    m_Image.enabled = state;

                    if (state)
                    {
                        // A null sprite leaves whatever overrideSprite the Image already shows.
                        if (m_Sprite != null)
                        {
                            m_Image.overrideSprite = m_Sprite;
                        }

                        // The colour is applied on every activation; white is the default.
                        m_Image.color = m_Color;
                    }
                    base.SetActive(state);
                }
            }

            [SerializeField]
            private PressableImageStateVisual m_DefaultVisuals = null;

            [SerializeField]
            private PressableImageStateVisual m_HoveringVisuals = null;

            [SerializeField]
            private PressableImageStateVisual m_PressedVisuals = null;

            public void Initialize()
            {
                if (m_DefaultVisuals != null)
                {
                    m_DefaultVisuals.Initialize();
                }

                if (m_HoveringVisuals != null)
                {
                    m_HoveringVisuals.Initialize();
                }

                if (m_PressedVisuals != null)
                {
                    m_PressedVisuals.Initialize();
                }
            }

            public void SetDefault()
            {
                if (m_HoveringVisuals != null)
                {
                    m_HoveringVisuals.SetActive(false);
                }

                if (m_PressedVisuals != null)
                {
                    m_PressedVisuals.SetActive(false);
                }

                if (m_DefaultVisuals != null)
                {
                    m_DefaultVisuals.SetActive(true);
                }
            }

            public void SetHovering()
            {
                if (m_DefaultVisuals != null)
                {
                    m_DefaultVisuals.SetActive(false);
                }

                if (m_PressedVisuals != null)
                {
                    m_PressedVisuals.SetActive(false);
                }

                if (m_HoveringVisuals != null)
                {
                    m_HoveringVisuals.SetActive(true);
                }
            }

            public void SetPressed()
            {
                if (m_DefaultVisuals != null)
                {
                    m_DefaultVisuals.SetActive(false);
                }

                if (m_HoveringVisuals != null)
                {
                    m_HoveringVisuals.SetActive(false);
                }

                if (m_PressedVisuals != null)
                {
                    m_PressedVisuals.SetActive(true);
                }
            }

            public void Deactivate()
            {
                if (m_DefaultVisuals != null)
                {
                    m_DefaultVisuals.SetActive(false);
                }

                if (m_HoveringVisuals != null)
                {
                    m_HoveringVisuals.SetActive(false);
                }

                if (m_PressedVisuals != null)
                {
                    m_PressedVisuals.SetActive(false);
                }
            }
        }
        #endregion

        #region VisualState
        /// <summary>
        /// One complete look for the element: a text, a foreground image and a background image
        /// visual. Each is optional, and all three are switched together.
        /// </summary>
        [System.Serializable]
        public class VisualState
        {
            [SerializeField]
            private PressableTextVisual m_TextVisual = null;

            [SerializeField]
            private PressableImageVisual m_ForegroundImageVisual = null;

            [SerializeField]
            private PressableImageVisual m_BackgroundImageVisual = null;

            public void Initialize()
            {
                if (m_TextVisual != null)
                {
                    m_TextVisual.Initialize();
                }

                if (m_ForegroundImageVisual != null)
                {
                    m_ForegroundImageVisual.Initialize();
                }

                if (m_BackgroundImageVisual != null) 
                {
                    m_BackgroundImageVisual.Initialize();
                }
            }

            public void SetDefault()
            {
                if (m_TextVisual != null)
                {
                    m_TextVisual.SetDefault();
                }

                if (m_ForegroundImageVisual != null)
                {
                    m_ForegroundImageVisual.SetDefault();
                }

                if (m_BackgroundImageVisual != null)
                {
                    m_BackgroundImageVisual.SetDefault();
                }
            }

            public void SetHovering()
            {
                if (m_TextVisual != null)
                {
                    m_TextVisual.SetHovering();
                }

                if (m_ForegroundImageVisual != null)
                {
                    m_ForegroundImageVisual.SetHovering();
                }

                if (m_BackgroundImageVisual != null)
                {
                    m_BackgroundImageVisual.SetHovering();
                }
            }

            public void SetPressed()
            {
                if (m_TextVisual != null)
                {
                    m_TextVisual.SetPressed();
                }

                if (m_ForegroundImageVisual != null)
                {
                    m_ForegroundImageVisual.SetPressed();
                }

                if (m_BackgroundImageVisual != null)
                {
                    m_BackgroundImageVisual.SetPressed();
                }
            }

            public void Deactivate()
            {
                if (m_TextVisual != null)
                {
                    m_TextVisual.Deactivate();
                }

                if (m_ForegroundImageVisual != null)
                {
                    m_ForegroundImageVisual.Deactivate();
                }

                if (m_BackgroundImageVisual != null)
                {
                    m_BackgroundImageVisual.Deactivate();
                }
            }
        }
        #endregion

        /// <summary>
        /// The look used outside of any other state set; Selectable swaps in a different
        /// VisualState through SetVisualState.
        /// </summary>
        [Header("Default Visual State")]
        [SerializeField]
        private VisualState m_DefaultVisualState = null;

        /// <summary>
        /// The VisualState currently shown; only this set receives hover and press changes.
        /// </summary>
        private VisualState m_CurrentVisualState = null;

        #region State

        /// <summary>
        /// Flags read by UpdateVisuals; pressed takes priority over hovering.
        /// </summary>
        private bool m_IsHovering = false;
        private bool m_IsPressed = false;

        #endregion

        #region Events

        /// <summary>
        /// Each event passes this Pressable and is invoked before the visuals update.
        /// </summary>
        [Header("Events")]
        [Space(5)]
        [SerializeField]
        public UnityEvent<Pressable> StartHoverEvent;

        [SerializeField]
        public UnityEvent<Pressable> StopHoverEvent;

        [SerializeField]
        public UnityEvent<Pressable> PressEvent;

        [SerializeField]
        public UnityEvent<Pressable> ReleaseEvent;

        #endregion

        /// <summary>
        /// Order matters here. Flags are cleared first, then the default set is initialized and
        /// hidden, made current in its default look, and finally UpdateVisuals applies the look for
        /// the flags.
        /// </summary>
        protected virtual void Awake()
        {
            ResetState();
            InitializeDefaultVisualState();
            SetDefaultVisualState();
            UpdateVisuals();
        }
        
        /// <summary>
        /// Clears the hover and press flags on every enable, so the element returns showing the
        /// default look of its current visual set.
        /// </summary>
        protected virtual void OnEnable()
        {
            ResetState();
            UpdateVisuals();
        }

        #region NS_Visuals
        /// <summary>
        /// Initialize records base positions before Deactivate hides every part, so nothing shows
        /// until a state is set.
        /// </summary>
        protected void InitializeDefaultVisualState()
        {
            if (m_DefaultVisualState != null)
            {
                m_DefaultVisualState.Initialize();
                m_DefaultVisualState.Deactivate();
            }
        }

        protected void SetDefaultVisualState()
        {
            SetVisualState(m_DefaultVisualState);
        }

        /// <summary>
        /// Hides the previous set entirely before showing the new one in its default look. Callers
        /// follow this with UpdateVisuals to reapply hover or press; passing null only hides the
        /// current set.
        /// </summary>
        protected void SetVisualState(VisualState visualState)
        {
            if(m_CurrentVisualState != null)
            {
                m_CurrentVisualState.Deactivate();
            }

            m_CurrentVisualState = visualState;

            if (m_CurrentVisualState != null)
            {
                m_CurrentVisualState.SetDefault();
            }
        }


        private void ResetState()
        {
            m_IsHovering = false;
            m_IsPressed = false;
        }


        /// <summary>
        /// Each Show method forwards to the current visual set and does nothing when there is none.
        /// </summary>
        protected void ShowDefaultVisuals()
        {
            if (m_CurrentVisualState != null)
            {
                m_CurrentVisualState.SetDefault();
            }
        }

        protected void ShowHoverVisuals()
        {
            if (m_CurrentVisualState != null)
            {
                m_CurrentVisualState.SetHovering();
            }
        }

        protected void ShowPressedVisuals()
        {
            if (m_CurrentVisualState != null)
            {
                m_CurrentVisualState.SetPressed();
            }
        }

        /// <summary>
        /// Example: a pointer held down while hovering leaves both flags true and shows the pressed
        /// look. After release with the pointer still over the element, hovering shows.
        /// </summary>
        protected void UpdateVisuals()
        {
            if (m_IsPressed)
            {
                ShowPressedVisuals();
            }
            else if (m_IsHovering)
            {
                ShowHoverVisuals();
            }
            else
            {
                ShowDefaultVisuals();
            }
        }
        #endregion

        #region IPointer Methods
        /// <summary>
        /// An enter while the element is still pressed keeps the pressed look, because
        /// UpdateVisuals checks the press flag first.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            m_IsHovering = true;

            if (StartHoverEvent != null)
            {
                StartHoverEvent.Invoke(this);
            }

            UpdateVisuals();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            // Because OnPointerExit also clears the press flag, a later OnPointerUp returns early
            // and ReleaseEvent does not fire.
            m_IsHovering = false;

            if (StopHoverEvent != null)
            {
                StopHoverEvent.Invoke(this);
            }

            // In case this object was being pressed on but the user dragged their pointer away from it before releasing it
            m_IsPressed = false;

            UpdateVisuals();
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // PressEvent listeners run before the visuals update, so they already see the press
            // flag set.
            m_IsPressed = true;

            if (PressEvent != null) 
            { 
                PressEvent.Invoke(this);
            }

            UpdateVisuals();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            // Ignores an up event that has no matching press on this object, including one after
            // the pointer left while held.
            if (!m_IsPressed)
            {
                return;
            }

            m_IsPressed = false;

            if(ReleaseEvent != null)
            {
                ReleaseEvent.Invoke(this);
            }

            UpdateVisuals();
        }
        #endregion

        #region IDrag Methods
        // Passing the drag events to the parent (e.g. the scrollbar that this button is a handle of)
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // Implementing the drag handlers makes this object the drag target, so without these
            // forwards an ancestor would never get the drag. ExecuteHierarchy starts at the parent
            // and walks up to the first object that handles the event.
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.beginDragHandler);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.endDragHandler);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.dragHandler);
        }
        #endregion
    }
}
