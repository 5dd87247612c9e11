/*
 * Extends the pressable element with a selected flag. The flag swaps between a separate selected
 * VisualState and the default one, fires SelectedEvent or DeselectedEvent when it changes, and
 * flips on each pointer release. isOn exposes the same flag as a toggle-style property.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Prirevio.UIUtilities
{
    public class Selectable : Pressable
    {
        [Header("Selected State")]
        [SerializeField]
        private VisualState m_SelectedVisualState = null;

        /// <summary>
        /// Serialized so the starting selection can be set in the Inspector; Awake applies it.
        /// </summary>
        [SerializeField]
        private bool m_IsSelected = false;

        public bool IsSelected
        {
            get { return m_IsSelected; }
        }

        #region NS_Toggle
        // Add Toggle component functionality to this Selectable

        public bool isOn
        {
            get { return m_IsSelected; }
            set { Select(value); }
        }
        #endregion

        #region Events

        [Header("Selectable Events")]
        [Space(5)]
        [SerializeField]
        public UnityEvent<Selectable> SelectedEvent;

        [SerializeField]
        public UnityEvent<Selectable> DeselectedEvent;

        #endregion

        /// <summary>
        /// The selected set is initialized and hidden before base.Awake shows the default set, then
        /// Select applies the Inspector value. Since the flag already equals that value, no event
        /// fires at startup.
        /// </summary>
        protected override void Awake()
        {
            InitializeSelectedVisualState();
            base.Awake();
            Select(m_IsSelected);
        }

        /// <summary>
        /// The visual set is always switched and hover or press looks reapplied, even when the
        /// state does not change; only the events depend on a change. Example: Select(true) when
        /// already selected redraws the selected look and fires nothing.
        /// </summary>
        public virtual void Select(bool state)
        {
            bool wasSelectedPrevious = m_IsSelected;
            m_IsSelected = state;

            if (state)
            {
                SetSelectedVisualState();
            }
            else
            {
                SetDefaultVisualState();
            }

            UpdateVisuals();

            if (state && state != wasSelectedPrevious)
            { 
                 if(SelectedEvent != null)
                {
                    SelectedEvent.Invoke(this);
                } 
            }

            if (!state && state != wasSelectedPrevious)
            {
                if (DeselectedEvent != null)
                {
                    DeselectedEvent.Invoke(this);
                } 
            }
        }

        public void Select() => Select(true);
        public void Deselect() => Select(false);
        public void ToggleSelection() => Select(!m_IsSelected);

        private void InitializeSelectedVisualState()
        {
            if (m_SelectedVisualState != null)
            {
                m_SelectedVisualState.Initialize();
                m_SelectedVisualState.Deactivate();
            }
        }

        private void SetSelectedVisualState()
        {
            SetVisualState(m_SelectedVisualState);
        }

        /// <summary>
        /// Toggles after the base release handling, so each release flips the selection. The
        /// resulting SelectedEvent or DeselectedEvent is what a SelectableGroup listens for.
        /// </summary>
        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            ToggleSelection();
        }
    }
}
