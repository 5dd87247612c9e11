/*
 * Samples an ICurve into a LineRenderer and places an optional arrowhead at the drawn end,
 * pointing along the last segment. SetCurve moves the UpdatedEvent subscription from the old curve
 * to the new one; each update redraws only when auto update is on, otherwise callers invoke Draw
 * themselves. Draw can cut the line short at a limit position and at a fraction of the curve. Hits
 * passed to OnRaycastCollision are handed on to RaycastCollisionEvent with this renderer as the
 * sender. ExecuteInEditMode makes Start and OnDestroy run in the editor too.
 */
using UnityEngine;

namespace Prirevio.Utilities
{
    [ExecuteInEditMode]
    public class CurveLineRenderer : MonoBehaviour
    {
        //------------------------------------------------------------------------------------------------------------------
        // Variables
        //------------------------------------------------------------------------------------------------------------------
        public delegate void RaycastCollisionDelegate(CurveLineRenderer curveLineRenderer, MonoBehaviour instigator, Vector3 intersectionPoint);

        //------------------------------------------------------------------------------------------------------------------
        // Exported
        //------------------------------------------------------------------------------------------------------------------
        [Header("References")]
        [SerializeField]
        private LineRenderer m_LineRenderer;

        [SerializeField]
        private GameObject m_ArrowHead;

        /// <summary>
        /// A point count of zero or below makes Draw clear the line and hide the arrowhead.
        /// </summary>
        [Header("Seettings")]
        [SerializeField]
        [Tooltip("Determines in how many segments the curve will be drawn. Sort of the resolution of the line")]
        private int m_NumberOfPoints = 20;

        /// <summary>
        /// Drawing stops at the first sample whose parameter reaches this fraction of the curve.
        /// </summary>
        [SerializeField, Range(0.0f, 1.0f)]
        private float m_PercentageToShow = 1.0f;

        /// <summary>
        /// x shifts the arrowhead sideways from the line end, y moves it along the end direction.
        /// </summary>
        [SerializeField]
        private Vector2 m_ArrowHeadOffset = Vector3.zero;

        [SerializeField]
        private bool m_AutoUpdate = false;

        //------------------------------------------------------------------------------------------------------------------
        // Variables
        //------------------------------------------------------------------------------------------------------------------
        private ICurve m_Curve;

        public RaycastCollisionDelegate RaycastCollisionEvent;

        //------------------------------------------------------------------------------------------------------------------
        // Unity API
        //------------------------------------------------------------------------------------------------------------------
        void Start()
        {
            if (m_LineRenderer != null)
            {
                // Local space is convenient for Parabola-defined curves
                // but we need these points to be in global space to
                // have them properly matching raycast points
                m_LineRenderer.useWorldSpace = true;
            }

            // Any curve assigned before Start runs is detached here, so the curve must be set
            // after Start.
            SetCurve(null);
        }

        void OnDestroy()
        {
            // Removes this component's handler from the curve's UpdatedEvent.
            SetCurve(null);
        }

        //------------------------------------------------------------------------------------------------------------------
        // Public
        //------------------------------------------------------------------------------------------------------------------

        public void SetCurve(ICurve curve)
        {
            if (m_Curve != null)
            {
                m_Curve.UpdatedEvent -= OnCurveUpdated;
            }

            m_Curve = curve;

            if (m_Curve != null)
            {
                m_Curve.UpdatedEvent += OnCurveUpdated;
            }

            // With auto update on, a null curve clears the line and hides the arrowhead.
            OnCurveUpdated();
        }
        public void Draw(Vector3? limitPosition=null)
        {
            // Both early exits hide the arrowhead so it does not mark a stale line end.
            void ExitDraw()
            {
                if (m_ArrowHead != null)
                {
                    m_ArrowHead.SetActive(false);
                }
            }

            if (m_LineRenderer == null)
            {
                ExitDraw();
                return;
            }

            if (m_Curve == null || !(m_Curve.IsValid()) || m_NumberOfPoints <= 0)
            {
                m_LineRenderer.positionCount = 0;
                ExitDraw();
                return;
            }

            if (m_NumberOfPoints > 0)
            {
                m_LineRenderer.positionCount = m_NumberOfPoints;
            }

            int direction = 0;

            // direction records on which side of the limit the curve starts: +1 when its start x
            // is at or left of the limit x, -1 otherwise; it stays 0 with no limit, which disables
            // clipping below.
            if (limitPosition != null)
            {
                if (m_Curve.GetPosition(0.0f).x <= limitPosition.Value.x)
                {
                    direction = 1;
                }
                else
                {
                    direction = -1;
                }
            }

            for (int i = 0; i < m_NumberOfPoints; ++i)
            {
                // Samples t evenly from 0 to 1 inclusive; a single point sits at t = 0.
                float percentage = m_NumberOfPoints > 1 ? (float)i / (m_NumberOfPoints - 1) : 0f;
                Vector3 position = m_Curve.GetPosition(percentage);
                bool break_ = false;

                // In case the curve goes across an edge of the screen
                if ((direction > 0 && position.x > limitPosition.Value.x) || (direction < 0 && position.x < limitPosition.Value.x))
                {
                    // The crossing sample is replaced by the limit point itself, so the line ends
                    // exactly on it; with a start x of 0 and a limit x of 5, the first sample past
                    // x = 5 becomes the limit and drawing stops there.
                    position = limitPosition.Value;
                    break_ = true;
                }

                // Scrolls the curve open/expands the curve
                if (percentage >= m_PercentageToShow)
                {
                    // With 20 points and a fraction of 0.5, samples are t = i / 19; i = 10 gives
                    // 0.526, the first at or past 0.5, so 11 points are drawn and the line ends
                    // slightly beyond the fraction. A fraction of 0 draws a single point.
                    break_ = true;
                }

                m_LineRenderer.SetPosition(i, position);

                // To stop drawing the curve when we come across a limit
                if (break_)
                {
                    // Drops the unwritten tail so the line ends at the last position set.
                    m_LineRenderer.positionCount = i+1;
                    break;
                }
            }

            // Possibly update Arrow
            if (m_ArrowHead != null)
            {
                // Positions are read as Vector2, dropping z, so the arrowhead is placed in the x-y
                // plane at z = 0.
                Vector2 arrowPosition = m_LineRenderer.GetPosition(m_LineRenderer.positionCount - 1);
                // Upward is the fallback when only one point was drawn or the last segment has
                // zero length.
                Vector2 arrowDirection = Vector2.up;
                
                if (m_LineRenderer.positionCount > 1)
                {
                    Vector2 previousPoint = m_LineRenderer.GetPosition(m_LineRenderer.positionCount - 2);

                    Vector2 resultDirection = (arrowPosition - previousPoint).normalized;

                    if (resultDirection != Vector2.zero)
                    {
                        arrowDirection = resultDirection;
                    }
                }

                if (m_ArrowHeadOffset != Vector2.zero)
                {
                    if (m_ArrowHeadOffset.x != 0.0f)
                    {
                        // The x offset is applied along arrowDirection.PerpendicularClockwise(),
                        // sideways to the line end.
                        arrowPosition += arrowDirection.PerpendicularClockwise() * m_ArrowHeadOffset.x;
                    }

                    if (m_ArrowHeadOffset.y != 0.0f)
                    {
                        arrowPosition += arrowDirection * m_ArrowHeadOffset.y;
                    }
                }

                m_ArrowHead.transform.position = arrowPosition;
                // Aligns the arrowhead's local up axis with the end direction.
                m_ArrowHead.transform.up = arrowDirection;

                m_ArrowHead.SetActive(true);
            }
        }

        //------------------------------------------------------------------------------------------------------------------
        // Private
        //------------------------------------------------------------------------------------------------------------------
        private void OnCurveUpdated()
        {
            if (m_AutoUpdate)
            {
                Draw();
            }
        }

        public void OnRaycastCollision(MonoBehaviour instigator, Vector3 intersectionPoint)
        {
            if (RaycastCollisionEvent != null)
            {
                RaycastCollisionEvent(this, instigator, intersectionPoint);
            }
        }
    }
}
