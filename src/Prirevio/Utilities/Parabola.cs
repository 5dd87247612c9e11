/*
 * Trajectory in the x-y plane from a start point, velocity and signed gravity, written as y = g /
 * (2 vx²) (x - x0)² + (vy / vx)(x - x0) + y0, so a negative gravity bends the path downward.
 * GetPosition samples x linearly from the start to where the path crosses y = 0, found by
 * GetIntersection. Every setter raises UpdatedEvent, which a connected Bezier uses to refit
 * itself.
 */
using UnityEngine;

namespace Prirevio.Utilities
{
    public class Parabola : ICurve
    {
        public Vector3 StartPoint => m_StartPoint;
        private Vector3 m_StartPoint = Vector3.zero;
        
        public Vector3 Velocity => m_Velocity;
        private Vector3 m_Velocity = Vector3.zero;
        
        public float Gravity => m_Gravity;
        private float m_Gravity;

        public event VoidDelegate UpdatedEvent;

        //------------------------------------------------------------------------------------------------------------------
        // Public
        //------------------------------------------------------------------------------------------------------------------
        public Parabola()
        {
            m_StartPoint = Vector3.zero;
            m_Velocity = Vector3.zero;
            m_Gravity = 0.0f;
        }
        public Parabola(Vector3 startPoint, Vector3 velocity, float gravity)
        {
            m_StartPoint = startPoint;
            m_Velocity = velocity;
            m_Gravity = gravity;
        }

        public float GetIntersection(bool inverseDirection = false)
        {
            Vector3 velocity = m_Velocity;

            if (inverseDirection)
            {
                velocity *= -1;
            }

            // Solves y = 0 for x: x1 is the vertex offset -vx vy / g and x2 the half-width vx
            // √(vy² - 2 g y0) / g. With start (0, 0), velocity (1, 1) and gravity -2, x1 = 0.5, x2
            // = -0.5 and the crossing is at x = 1. Negating the velocity leaves x1 unchanged and
            // flips x2, giving the other root.
            float x1 = -1.0f * (velocity.x * velocity.y) / m_Gravity;
            // A negative delta means the path never reaches y = 0 and Mathf.Sqrt returns NaN; zero
            // gravity makes the divisions infinite or NaN.
            float delta = Mathf.Pow(velocity.y, 2.0f) - 2.0f * m_Gravity * m_StartPoint.y;
            float x2 = (velocity.x * Mathf.Sqrt(delta)) / m_Gravity;

            return x1 + -1 * x2 + m_StartPoint.x;
        }
        public float GetY(float x)
        {
            // If x velocity is 0, we don't divide by 0
            if(m_Velocity.x == 0.0f)
            {
                // If there is no gravity or y velocity (theoratically a static point) return the y of the start point
                if(m_Gravity == 0.0f || m_Velocity.y == 0.0f)
                {
                    return m_StartPoint.y;
                }

                // peak of y of parabola if there is no x velocity and there is gravity and y velocity
                float y1 = Mathf.Pow(m_Velocity.y, 2.0f) * -1.0f;
                float y2 = (2.0f * m_Gravity);
                return y1/ y2 + m_StartPoint.y;
            }

            float velocityAffectedByGravity = m_Gravity / (2.0f * Mathf.Pow(m_Velocity.x, 2.0f)) * Mathf.Pow((x - m_StartPoint.x), 2.0f);
            float velocityDirectionNormal = (m_Velocity.y / m_Velocity.x) * (x - m_StartPoint.x);
            return velocityAffectedByGravity + velocityDirectionNormal + m_StartPoint.y;
        }
        public Vector3 GetPosition(float t)
        {
            if(t <= 0.0f)
            {
                return m_StartPoint;
            }

            // Mathf.Lerp clamps t, so values above 1 give the crossing point.
            float x = Mathf.Lerp(m_StartPoint.x, GetIntersection(), t);
            float y = GetY(x);

            // Only t >= 1 can reach here; with no x velocity the end sample is put back at the
            // start height instead of the apex height.
            if(t <= 0.0f || t >= 1.0f)
            {
                if(m_Velocity.x == 0.0f)
                {
                    y = m_StartPoint.y;
                }
            }

            return new Vector3(x, y, m_StartPoint.z);
        }
        public Vector3 GetTop()
        {
            // Vertex x, where the slope is zero; for the example above it is 0.5, with y = 0.25.
            float top = (-1.0f * m_Velocity.x * m_Velocity.y) / m_Gravity + m_StartPoint.x;
            float y = GetY(top);

            return new Vector3(top, y, m_StartPoint.z);
        }

        // Certain values for velocity, gravity or origin can result in the parabola no longer describing a trajectory
        // it starts moving back towards the x it originated from.
        // This will determine wether or not the highest point of the parabola is actually the top of the trajectory
        public bool IsTopPartOfParabolaSegment()
        {
            Vector3 top = GetTop();
            float parabolaEnd = GetIntersection();

            // The apex counts only if it lies between the start and the y = 0 crossing in the
            // direction of x travel; zero x velocity gives false.
            if (m_Velocity.x > 0 && top.x >= m_StartPoint.x && top.x <= parabolaEnd)
            {
                return true;
            }
            if (m_Velocity.x < 0 && top.x <= m_StartPoint.x && top.x >= parabolaEnd)
            {
                return true;
            }

            return false;
        }

        public Vector3 GetDirection()
        {
            return m_Velocity.normalized;
        }
        
        public bool IsValid()
        {
            // Only a zero velocity is invalid; zero gravity still passes.
            if(m_Velocity == Vector3.zero)
            {
                return false;
            }

            return true;
        }

        public void SetStartPoint(Vector3 startPoint)
        {
            m_StartPoint = startPoint;

            if (UpdatedEvent != null)
            {
                UpdatedEvent();
            }
        }
        public void SetVelocity(Vector3 velocity)
        {
            m_Velocity = velocity;

            if (UpdatedEvent != null)
            {
                UpdatedEvent();
            }
        }
        public void SetGravity(float gravity)
        {
            m_Gravity = gravity;

            if (UpdatedEvent != null)
            {
                UpdatedEvent();
            }
        }
        public void SetData(Vector3 startPoint, Vector3 velocity, float gravity)
        {
            m_StartPoint = startPoint;
            m_Velocity = velocity;
            m_Gravity = gravity;

            if (UpdatedEvent != null)
            {
                UpdatedEvent();
            }
        }
    }
}
