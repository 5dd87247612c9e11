/*
 * Keeps a RectTransform's width and height between optional minimum and maximum sizes, as a layout
 * self-controller. Enabling the component, or changing a limit to a new value, marks the layout
 * for rebuild. The layout system then calls SetLayoutHorizontal and SetLayoutVertical, which
 * resize the rect with its current anchors and register each clamped size axis with the tracker.
 * Disabling the component clears the tracker and asks for another rebuild.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyreFen
{
    /// <summary>
    /// Clamps the size of a RectTransform between a minimum and maximum Size.
    /// </summary>
    [ExecuteInEditMode]
    public class ContentSizeFitterLimiter : UIBehaviour, ILayoutSelfController
    {
        /// <summary>
        /// A component of zero or below turns off that bound on that axis; the default of zero
        /// leaves both axes unbounded.
        /// </summary>
        [SerializeField] protected Vector2 m_MinSize = Vector2.zero;
        [SerializeField] protected Vector2 m_MaxSize = Vector2.zero;

        /// <summary>
        /// Set in the inspector rather than looked up on this object, and every method uses it
        /// without a null check.
        /// </summary>
        [SerializeField] private RectTransform m_RectTransform;

        /// <summary>
        /// Records the size axes this component drives. Entries stay until OnDisable clears them,
        /// even if later passes no longer clamp.
        /// </summary>
        private DrivenRectTransformTracker m_Tracker;

        /// <summary>
        /// The minimum size this layout element should have.
        /// </summary>
        public Vector2 MinSize
        {
            get { return m_MinSize; }
            set
            {
                // Assigning the same value again does not request a rebuild.
                if (m_MinSize != value)
                {
                    m_MinSize = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// The maximum size this layout element should have.
        /// </summary>
        public Vector2 MaxSize
        {
            get { return m_MaxSize; }
            set
            {
                if (m_MaxSize != value)
                {
                    m_MaxSize = value;
                    SetDirty();
                }
            }
        }

        #region Unity Lifetime Functions

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            m_Tracker.Clear();
            // The rebuild after clearing lets the rect be laid out again without these limits.
            LayoutRebuilder.MarkLayoutForRebuild(m_RectTransform);
            base.OnDisable();
        }
        #endregion

        /// <summary>
        /// Mark the ContentSizeFitterLimiter as dirty.
        /// </summary>
        protected void SetDirty()
        {
            // An inactive limiter requests nothing; OnEnable calls this again once the component
            // is active.
            if (!IsActive())
                return;

            LayoutRebuilder.MarkLayoutForRebuild(m_RectTransform);
        }

        /// <summary>
        /// Method called by the layout system.
        /// </summary>
        public void SetLayoutHorizontal()
        {
            // The maximum is checked before the minimum, so a minimum larger than the maximum
            // wins. With max 100, min 150 and width 120, the width becomes 100 and then 150.
            if (m_MaxSize.x > 0)
            {
                if (m_RectTransform.rect.width > m_MaxSize.x)
                {
                    m_RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, MaxSize.x);
                    // An axis is registered only when a clamp actually happens.
                    m_Tracker.Add(this, m_RectTransform, DrivenTransformProperties.SizeDeltaX);
                }
            }
            if (m_MinSize.x > 0)
            {
                if (m_RectTransform.rect.width < m_MinSize.x)
                {
                    m_RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, MinSize.x);
                    m_Tracker.Add(this, m_RectTransform, DrivenTransformProperties.SizeDeltaX);
                }
            }

        }

        /// <summary>
        /// Method called by the layout system.
        /// </summary>
        public void SetLayoutVertical()
        {
            // Height follows the same order and rules as width.
            if (m_MaxSize.y > 0)
            {
                if (m_RectTransform.rect.height > m_MaxSize.y)
                {
                    m_RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, MaxSize.y);
                    m_Tracker.Add(this, m_RectTransform, DrivenTransformProperties.SizeDeltaY);
                }
            }
            if (m_MinSize.y > 0)
            {
                if (m_RectTransform.rect.height < m_MinSize.y)
                {
                    m_RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, MinSize.y);
                    m_Tracker.Add(this, m_RectTransform, DrivenTransformProperties.SizeDeltaY);
                }
            }
        }
    }
}
