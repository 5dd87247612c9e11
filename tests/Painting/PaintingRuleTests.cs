/*
 * Checks the scenario rules the painting relies on: the rain-amount curve of ScenarioData, how the
 * evaporation multiplier switches and speeds the surface's CwGraduallyFade, which hits
 * PaintHitEventForwarder passes on, and how PaintInputCoordinator chooses an input device. Three
 * of the four tests enter scenario 0 through the inherited fixture, advance time with Host.Run
 * wait commands and look up scene components with Find, so their numbers hold for that scenario
 * only.
 */
using CyreFen;
using Example;
using PaintCore;
using PaintIn3D;
using UnityEngine;
using Xunit;

namespace Tests.Painting
{
    // The rules the painting jobs rest on.
    public class PaintingRuleTests : PaintingFixture
    {
        [Fact]
        public void RainAmountRisesGentlyToTheBreakpointThenSteeply()
        {
            // CreateInstance gives a ScenarioData with its default field values, so the curve
            // tested is the one a new asset starts with and no scene is needed.
            ScenarioData rain = ScriptableObject.CreateInstance<ScenarioData>();
            // The samples pin two straight pieces meeting at 0.4: from 5 up to 100, then from 100
            // up to 1000; 0.2 and 0.7 each sit halfway along their piece, giving 52.5 and 550.
            float[] at = { 0f, 0.2f, 0.4f, 0.7f, 1f };
            float[] expected = { 5f, 52.5f, 100f, 550f, 1000f };
            for (int i = 0; i < at.Length; i++)
            {
                Assert.Equal(expected[i], rain.GetRainAmount(at[i]), 3);
            }
        }

        [Fact]
        public void DryingIsTheScenarioSpeedTimesTheMultiplierAndRainOnlyFallsWhereTheScenarioHasIt()
        {
            Enter(0);
            // After half a second of play the fade is still off, so drying only starts once a
            // multiplier is set.
            Host.Run("wait 0.5");
            CwGraduallyFade fade = Surface.GetComponent<CwGraduallyFade>();
            Assert.False(fade.enabled);

            // A multiplier of 0.5 giving 15000 puts scenario 0's own speed at 30000; the fade's
            // speed is 1000 over that result, about 0.0667, and a multiplier of 0 disables the
            // fade again.
            Scenario.OnEvaporationTimeMultiplierChanged(0.5f);
            Assert.Equal(15000f, Scenario.GetEvaporationSpeed());
            Assert.True(fade.enabled);
            Assert.Equal(1000f / 15000f, fade.Speed, 5);
            Scenario.OnEvaporationTimeMultiplierChanged(0f);
            Assert.False(fade.enabled);

            // Scenario 0 has no rain, so a strength of 0.9 still normalizes to 0 and the rain
            // particles do not play.
            Scenario.OnRainStrengthChanged(0.9f);
            Assert.Equal(0f, Scenario.RainStrengthNormalized);
            Assert.False(Find<RainPainter>().GetComponent<ParticleSystem>().isPlaying);
        }

        [Fact]
        public void OnlyHitsInsideAnActivePaintableRenderersBoundsAreForwarded()
        {
            Enter(0);
            PaintHitEventForwarder forwarder = Find<PaintHitEventForwarder>();
            int forwarded = 0;
            forwarder.HitPointEvent += (preview, priority, pressure, seed, position, rotation) => forwarded++;
            forwarder.HitLineEvent += (preview, priority, pressure, seed, position, end, rotation, clip) => forwarded++;
            void Hit(Vector3 at) => forwarder.HandleHitPoint(false, 0, 1f, 0, at, Quaternion.identity);

            // Both points lie inside the surface renderer's bounds near their edges, and the line
            // starts on the surface while ending far outside, so all three are forwarded.
            Hit(new Vector3(1.5f, -0.45f, 3f));
            Hit(new Vector3(-1.49f, -0.54f, 1.01f));
            forwarder.HandleHitLine(false, 0, 1f, 0, OnSurface, new Vector3(9f, 9f, 9f), Quaternion.identity, false);
            Assert.Equal(3, forwarded);
            // Dropped: x 1.6 and y -0.4 are just outside the bounds, a line that only ends on the
            // surface is judged by its start, and an inactive surface takes no hits.
            Hit(new Vector3(1.6f, -0.5f, 2f));
            Hit(new Vector3(0f, -0.4f, 2f));
            forwarder.HandleHitLine(false, 0, 1f, 0, new Vector3(9f, 9f, 9f), OnSurface, Quaternion.identity, false);
            Surface.gameObject.SetActive(false);
            Hit(OnSurface);
            Assert.Equal(3, forwarded);
        }

        [Fact]
        public void PenComesBeforeTouchBeforeMouseAndTheOldDeviceMustBeIdleTwoSeconds()
        {
            Enter(0);
            PaintInputCoordinator coordinator = Find<PaintInputCoordinator>();
            // Mouse, touch and pen are all busy at once, and the pen wins as the first in the
            // order.
            StandIn.Input.MouseDown();
            StandIn.Input.Touches = 1;
            StandIn.Input.Pen = true;
            Host.Run("wait 1.1");
            Assert.Equal(PaintInputCoordinator.InputDevice.Pen, coordinator.CurrentDevice);

            StandIn.Input.Pen = false;
            // 1.9 s of pen idleness is short of the two-second limit, so the pen stays current; at
            // 2.1 s the next busy device, touch, takes over and its pointer component becomes the
            // enabled one.
            Host.Run("wait 1.9");
            Assert.Equal(PaintInputCoordinator.InputDevice.Pen, coordinator.CurrentDevice);
            Host.Run("wait 0.2");
            Assert.Equal(PaintInputCoordinator.InputDevice.Touch, coordinator.CurrentDevice);
            Assert.True(coordinator.GetComponent<CwPointerTouch>().enabled && !coordinator.GetComponent<CwPointerPen>().enabled);

            StandIn.Input.Touches = 0;
            // Once touch has been idle for 2.1 s the mouse, still held down from the start,
            // becomes current.
            Host.Run("wait 2.1");
            Assert.Equal(PaintInputCoordinator.InputDevice.Mouse, coordinator.CurrentDevice);
        }
    }
}
