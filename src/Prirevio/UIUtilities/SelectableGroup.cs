/*
 * Keeps at most one Selectable in a list selected. It listens to each member's selected and
 * deselected events and routes them through Select. Select sets the current member, tells every
 * member whether it is selected, and reports changes with the member and its index. With
 * RequireSelection on, clearing is refused, and at Start the first member becomes the default when
 * none is given.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Prirevio.UIUtilities
{
    public class SelectableGroup : MonoBehaviour
    {
        [SerializeField]
        private List<Selectable> m_Selectables = null;

        public List<Selectable> Selectables
        {
            get { return m_Selectables; }
        }

        /// <summary>
        /// Set only by Select; null means no member is selected.
        /// </summary>
        private Selectable m_CurrentSelectable = null;

        public Selectable CurrentSelectable
        {
            get { return m_CurrentSelectable; }
        }

        [SerializeField]
        private Selectable m_DefaultSelectable = null;

        /// <summary>
        /// When true, Select(null) re-applies the current member instead of clearing it, and Start
        /// falls back to the first member.
        /// </summary>
        [SerializeField]
        private bool m_RequireSelection = false;

        #region Events

        [Header("Selectable Events")]
        [Space(5)]
        [SerializeField]
        public UnityEvent<Selectable, int> SelectedChangedEvent;

        #endregion 

        

        /// <summary>
        /// Subscribing here means the group also hears the member events caused by its own Select
        /// calls. OnSelect and OnDeselect ignore those, because the current member has already been
        /// updated.
        /// </summary>
        private void Awake()
        {
            // Subscribe to OnSelect and OnDeselect events
            foreach (Selectable selectable in m_Selectables)
            {
                selectable.SelectedEvent.AddListener(OnSelect);
                selectable.DeselectedEvent.AddListener(OnDeselect);
            }
        }

        private void OnDestroy()
        {
            // Unsubscribe to OnSelect and OnDeselect events
            foreach (Selectable selectable in m_Selectables)
            {
                selectable.SelectedEvent.RemoveListener(OnSelect);
                selectable.DeselectedEvent.RemoveListener(OnDeselect);
            }
        }

        // Application Start
        private void Start()
        {
            // Skips this when something already selected a member before Start.
            if(m_CurrentSelectable == null)
            {
                // Set Default if RequireSelection is true
                if(m_RequireSelection == true && m_DefaultSelectable == null && m_Selectables != null && m_Selectables.Count > 0)
                {
                    // Only fills in a missing default. With RequireSelection off and no default,
                    // the Select(null) below clears every member without firing
                    // SelectedChangedEvent.
                    m_DefaultSelectable = m_Selectables[0];
                }

                // Select Default
                Select(m_DefaultSelectable);
            }
        }

        /// <summary>
        /// Negative or out-of-range indices are ignored rather than throwing.
        /// </summary>
        public void Select(int selectableIndex)
        {
            if (m_Selectables == null)
            {
                return;
            }

            if (selectableIndex < 0 || selectableIndex >= m_Selectables.Count)
            {
                return;
            }

            Select(m_Selectables[selectableIndex]);
        }

        public void Select(Selectable selectable)
        {
            if (m_Selectables == null || m_Selectables.Count <= 0)
            {
                return;
            }

            // Never Deselect if RequireSelection is true, keep current selected one
            if (m_RequireSelection == true && selectable == null)
            {
                // Re-applies the current one, which turns a deselect click back into selected; with
                // none yet there is nothing to keep.
                if (m_CurrentSelectable != null)
                    Select(m_CurrentSelectable);
                return;
            }

            // Null yields -1 here and is let through as a request to clear the selection; any
            // other object not in the list is ignored.
            int selectableIndex = GetIndex(selectable);

            if (selectableIndex < 0 && selectable != null)
            {
                return;
            }

            Selectable previousSelectable = m_CurrentSelectable;

            // Assigned before the loop so that the member events fired by the loop find the group
            // already updated and do not call back into Select.
            m_CurrentSelectable = selectable;

            foreach (Selectable member in m_Selectables)
            {
                // Every member is told its state, which also fires that member's Selected or
                // Deselected event when its state changes.
                member.Select(member == selectable);
            }

            if (previousSelectable != m_CurrentSelectable)
            {
                // Fires only on an actual change; clearing the selection passes null and -1.
                SelectedChangedEvent.Invoke(m_CurrentSelectable, selectableIndex);
            }
        }

        public int GetIndex(Selectable selectable)
        {
            if (m_Selectables == null || m_Selectables.Count <= 0)
            {
                return -1;
            }

            return m_Selectables.IndexOf(selectable);
        }

        /// <summary>
        /// Reached when a member becomes selected on its own, for example by a click. Selecting it
        /// through the group deselects the others.
        /// </summary>
        private void OnSelect(Selectable selectable)
        {
            if (m_CurrentSelectable != selectable)
            {
                Select(selectable);
            }
        }

        /// <summary>
        /// Reached when the current member is deselected on its own. Select(null) then either
        /// clears the selection or, with RequireSelection on, selects that member again.
        /// </summary>
        private void OnDeselect(Selectable selectable)
        {
            if (m_CurrentSelectable == selectable)
            {
                Select(null);
            }
        }
    }
}
