/*
 * Quadratic Bezier curve defined by start, control and end points, which are either set directly
 * or fitted to a Parabola. When connected, it subscribes to the parabola's UpdatedEvent,
 * recomputes its points through Calculate on every change, and then raises its own UpdatedEvent so
 * listeners such as a line renderer can redraw.
 */
using UnityEngine;

namespace Prirevio.Utilities
{
    public class Bezier : ICurve
    {
        private Vector3 m_StartPoint;
        public Vector3 StartPoint => m_StartPoint;

        private Vector3 m_EndPoint;
        public Vector3 EndPoint => m_EndPoint;

        private Vector3 m_ControlPoint;
        public Vector3 ControlPoint => m_ControlPoint;

        public event VoidDelegate UpdatedEvent;

        private Parabola m_Parabola;

        //------------------------------------------------------------------------------------------------------------------
        // Public
        //------------------------------------------------------------------------------------------------------------------
        public Bezier()
        {
            m_StartPoint = Vector3.zero;
            m_EndPoint = Vector3.zero;
            m_ControlPoint = Vector3.zero;
        }
        public Bezier(Vector3 startPoint, Vector3 endPoint, Vector3 controlPoint)
        {
            m_StartPoint = startPoint;
            m_EndPoint = endPoint;
            m_ControlPoint = controlPoint;
        }
        // Creates a curve that will follow (a part of) the
        // trajectory of a parabola
        public Bezier(Parabola parabola)
        {
            ConnectToParabola(parabola);
        }
        ~Bezier()
        {
            DisconnectFromParabola();
        }

        public void ConnectToParabola(Parabola parabola)
        {
            // Unhooks the previously connected parabola first so the old one stops driving this
            // curve.
            DisconnectFromParabola();

            m_Parabola = parabola;
            if (m_Parabola != null)
            {
                m_Parabola.UpdatedEvent += OnParabolaUpdated;
            }

            // Fits the points at once instead of waiting for the next change; a null parabola
            // leaves the points as they were.
            OnParabolaUpdated();
        }
        public void DisconnectFromParabola()
        {
            if (m_Parabola != null)
            {
                m_Parabola.UpdatedEvent -= OnParabolaUpdated;
            }
        }

        public void Calculate(Parabola parabola)
        {
            if (parabola == null)
            {
                return;
            }

            // The end is where the parabola crosses y = 0, so the curve runs from the start point
            // to that crossing.
            float endX = parabola.GetIntersection();
            float endY = 0;

            float middleDetla = (endX - parabola.StartPoint.x) * 0.50f;
            float middlePointX = parabola.StartPoint.x + middleDetla;
            float middlePointY = parabola.GetY(middlePointX);
            // The control point is chosen so the curve passes through the parabola's point at the
            // half-way x: B(0.5) = P0/4 + C/2 + P2/4 = M gives C = 2M - P0/2 - P2/2. With start
            // (0, 0), end (4, 0) and middle (2, 2) this yields control (2, 4).
            float controlPointX = 2.00f * middlePointX - parabola.StartPoint.x/2.0f - endX / 2.0f;
            float controlPointY = 2.00f * middlePointY - parabola.StartPoint.y / 2.0f - endY / 2.0f;

            m_StartPoint = parabola.StartPoint;
            // End and control points reuse the start z, keeping the curve in the parabola's plane.
            m_EndPoint = new Vector3(endX, endY, m_StartPoint.z);
            m_ControlPoint = new Vector3(controlPointX, controlPointY, m_StartPoint.z);

            if (UpdatedEvent != null)
            {
                UpdatedEvent();
            }
        }
        public Vector3 GetPosition(float t)
        {
            t = Mathf.Clamp01(t);
            return (1 - t) * (1 - t) * m_StartPoint + 2 * (1 - t) * t * m_ControlPoint + t * t * m_EndPoint;
        }

        public bool IsValid()
        {
            // Only the fully degenerate case, all three points equal as after the default
            // constructor, counts as invalid.
            if (m_StartPoint == m_EndPoint && m_StartPoint == m_ControlPoint)
            {
                return false;
            }

            return true;
        }

        //------------------------------------------------------------------------------------------------------------------
        // Restricted
        //------------------------------------------------------------------------------------------------------------------
        private void OnParabolaUpdated()
        {
            Calculate(m_Parabola);
        }
    }
}
