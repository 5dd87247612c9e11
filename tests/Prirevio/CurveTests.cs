/*
 * Tests Parabola, Bezier and CurveLineRenderer against one shared parabola. GetPosition takes a
 * fraction of the whole flight, and values outside 0..1 give the end points: with velocity (1, 1)
 * and gravity -2 the flight lasts 2·1/2 = 1 s, so 0.5 gives (0.5, 0.25). A Bezier built from a
 * parabola follows its changes through UpdatedEvent until disconnected, and a CurveLineRenderer
 * with auto update redraws whenever its curve changes.
 */
using Prirevio.Utilities;
using StandIn;
using UnityEngine;
using Xunit;
using static Tests.Prirevio.TestUtil;

namespace Tests.Prirevio
{
    public class CurveTests
    {
        // Thrown from the origin at (1, 1) under gravity -2: y = x - x², landing at x = 1.
        private readonly Parabola m_Parabola = new Parabola(Vector3.zero, new Vector3(1f, 1f, 0f), -2f);

        public CurveTests()
        {
            // xUnit creates a new instance for each test, so Player.Reset runs before every test
            // and the parabola field starts unchanged.
            Player.Reset();
        }

        [Fact]
        public void AParabolaAndABezierFollowingItGiveThePositionsAlongTheTrajectory()
        {
            Bezier bezier = new Bezier(m_Parabola);
            int updates = 0;
            bezier.UpdatedEvent += () => updates++;
            Near(new Vector3(0.5f, 0.25f, 0f), m_Parabola.GetPosition(0.5f));
            Near(Vector3.zero, m_Parabola.GetPosition(-1f));
            Near(new Vector3(0.5f, 0.25f, 0f), bezier.GetPosition(0.5f));
            Near(new Vector3(1f, 0f, 0f), bezier.GetPosition(2f));

            // Velocity (2, 2) doubles the flight to 2 s and stretches it to x = 4, so fraction 1
            // is (4, 0); the change raises one update and the bezier matches the new curve.
            m_Parabola.SetVelocity(new Vector3(2f, 2f, 0f));
            Assert.Equal(1, updates);
            Near(new Vector3(4f, 0f, 0f), m_Parabola.GetPosition(1f));
            Near(m_Parabola.GetPosition(0.5f), bezier.GetPosition(0.5f));
            // After disconnecting, a gravity change no longer reaches the bezier and raises no
            // update.
            bezier.DisconnectFromParabola();
            m_Parabola.SetGravity(-1f);
            Assert.Equal(1, updates);

            Parabola straightUp = new Parabola(Vector3.zero, new Vector3(0f, 2f, 0f), -2f);
            // Thrown straight up at 2 under -2, the peak is 2² / (2 · 2) = 1, which GetY(0)
            // returns, and after the full flight of 2 s the position is back at the origin.
            Assert.Equal(1f, straightUp.GetY(0f), 4);
            Near(Vector3.zero, straightUp.GetPosition(1f));
            // Default-constructed curves are not valid, which the renderer test relies on to clear
            // its line.
            Assert.False(new Parabola().IsValid() || new Bezier().IsValid());
        }

        private static CurveLineRenderer Line(out LineRenderer line, out GameObject arrow, float percentageToShow = 1f)
        {
            // Built inactive so the private fields are in place before the component wakes, then
            // activated and given one frame.
            GameObject go = Inactive("Curve");
            line = go.AddComponent<LineRenderer>();
            arrow = new GameObject("Arrow");
            CurveLineRenderer curve = Set(go.AddComponent<CurveLineRenderer>(), "m_LineRenderer", line);
            Set(Set(curve, "m_ArrowHead", arrow), "m_NumberOfPoints", 5);
            Set(Set(curve, "m_AutoUpdate", true), "m_PercentageToShow", percentageToShow);
            go.SetActive(true);
            Player.Frame();
            return curve;
        }

        [Fact]
        public void TheLineIsRedrawnAlongTheCurveWhenTheCurveChanges()
        {
            CurveLineRenderer curve = Line(out LineRenderer line, out GameObject arrow);

            curve.SetCurve(m_Parabola);
            // Five points spread evenly over the fraction, so point 2 is fraction 0.5; the arrow
            // sits at the landing point with its up axis pointing forward and down along the
            // descent.
            Assert.Equal(5, line.positionCount);
            Near(new Vector3(0.5f, 0.25f, 0f), line.GetPosition(2));
            Near(new Vector3(1f, 0f, 0f), arrow.transform.position);
            Assert.True(arrow.activeSelf && arrow.transform.up.x > 0f && arrow.transform.up.y < 0f);

            m_Parabola.SetVelocity(new Vector3(2f, 2f, 0f));
            // With auto update the line follows the velocity change without another SetCurve call,
            // its last point moving to the new landing point.
            Near(new Vector3(4f, 0f, 0f), line.GetPosition(4));

            // An invalid curve empties the line and hides the arrow.
            curve.SetCurve(new Parabola());
            Assert.Equal(0, line.positionCount);
            Assert.False(arrow.activeSelf);
        }

        [Fact]
        public void TheLineStopsAtTheLimitOrThePartShown()
        {
            Line(out LineRenderer half, out _, 0.5f).SetCurve(m_Parabola);
            // Showing half keeps the points at fractions 0, 0.25 and 0.5.
            Assert.Equal(3, half.positionCount);

            CurveLineRenderer limited = Line(out LineRenderer line, out GameObject arrow);
            limited.SetCurve(m_Parabola);
            // The points at x 0 and 0.25 come before the limit at x 0.3, and the limit itself ends
            // the line and carries the arrow, even though it is off the curve.
            limited.Draw(new Vector3(0.3f, 0f, 0f));
            Assert.Equal(3, line.positionCount);
            Near(new Vector3(0.3f, 0f, 0f), line.GetPosition(2));
            Near(new Vector3(0.3f, 0f, 0f), arrow.transform.position);
        }
    }
}
