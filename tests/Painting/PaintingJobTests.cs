/*
 * Enters scenarios through the painting fixture and checks painting behaviour: which strokes reach
 * the brush painter and the surface, the brush sound and its parameters, the camera zoom during a
 * stroke, which pointer the input coordinator enables, what each scenario puts on the surface, and
 * the rain timeline. Many checks read the text the host prints for a command, through Printed or
 * the Host.Look scene dump. CollideNow captures console output around a particle collision in the
 * same way.
 */
using System.Linq;
using CyreFen;
using Example;
using PaintCore;
using PaintIn3D;
using StandIn;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

namespace Tests.Painting
{
    // The jobs of "Painting in a scenario", from the start as a player would.
    public class PaintingJobTests : PaintingFixture
    {
        [Fact]
        public void StrokesOnTheSurfaceReachThePainterWithTheHeldBrushOnly()
        {
            Enter(0);
            Host.Run("wait 12");
            // Before the brush is picked up, the pointer reports no input and a brush radius of
            // zero.
            Assert.Contains("PaintPointer input None brush radius 0", Host.Look());
            Host.Run("click Bell");
            Host.Run("wait 3");
            Host.Run("click RoundBrush(Clone)");
            // The press inside MouseDown paints nothing because no pointer is enabled yet, so only
            // the following paint makes the single stroke.
            MouseDown(OnSurface);
            Paint(OnSurface);

            PaintStroke stroke = Assert.Single(StandIn.Paint.Strokes(BrushPainter));
            // The round brush paints with radius 0.05 and its own texture at the pressed point.
            Assert.Equal((0.05f, "round_brush", OnSurface), (stroke.Radius, stroke.Texture.name, stroke.Position));
            Assert.Contains("PaintSurface paint: 1 strokes", Host.Look());

            Host.Run("click FlatBrush(Clone)");
            Paint(OnSurface);
            // After the switch to the flat brush, the next stroke uses radius 0.1 and the
            // flat_brush texture.
            Assert.Equal((0.1f, "flat_brush"), (StandIn.Paint.Strokes(BrushPainter).Last().Radius, StandIn.Paint.Strokes(BrushPainter).Last().Texture.name));
            Assert.Contains("PaintSurface paint: 2 strokes", Host.Look());

            // After release, a paint off the surface still reaches the painter (3 strokes) but not
            // the surface (still 2), and no brush sound plays then or 0.1 s later.
            Host.Run("paint up");
            string outside = Printed("paint 0 1 2");
            Assert.Equal(3, StandIn.Paint.Strokes(BrushPainter).Count);
            Assert.Equal(2, StandIn.Paint.PaintOn(Surface).Count);
            Assert.DoesNotContain("Play_Brush_Paint", outside + Printed("wait 0.1"));
        }

        [Fact]
        public void StrokesPlayTheBrushSoundWithTheirSpeedUntilTheyPauseAFifthOfASecond()
        {
            HoldBrush(0);
            MouseDown(OnSurface);
            // The first two moves of a stroke start the brush sound and set its acceleration
            // parameter.
            string start = Printed("paint 0 -0.5 2") + Printed("paint 0.1 -0.5 2");
            Assert.Contains("PostEvent Play_Brush_Paint", start);
            Assert.Contains("SetRTPCValue Brush_Acceleration", start);
            // Four more moves, 0.1 apart along x, keep the velocity parameter between 0.5 and 5.
            for (int i = 2; i < 6; i++)
            {
                Paint(OnSurface + new Vector3(0.1f * i, 0f, 0f));
            }
            Assert.InRange(Wwise.GetRTPC("Brush_Velocity").Value, 0.5f, 5f);
            Assert.True(Game.AudioManager.IsPlayingBrushSFX);

            // The sound keeps playing through a 0.15 s pause and stops once the pause reaches 0.25
            // s, which also resets velocity to 0.
            Assert.DoesNotContain("Stop_Brush_Paint", Printed("wait 0.15"));
            Assert.Contains("PostEvent Stop_Brush_Paint", Printed("wait 0.1"));
            Assert.False(Game.AudioManager.IsPlayingBrushSFX);
            Assert.Equal(0f, Wwise.GetRTPC("Brush_Velocity"));
        }

        [Fact]
        public void TheCameraZoomsTowardTheStrokeAtMostMaxZoomAndSnapsBackWhenItEnds()
        {
            HoldBrush(0);
            Transform camera = Camera.main.transform;
            float max = Find<CameraManager>().MaxZoomPercentage;
            // A press and a move to a second point start the zoom, and after a second the camera
            // has left the origin.
            Paint(OnSurface);
            Paint(Beside);
            Host.Run("wait 1");
            Assert.NotEqual(Vector3.zero, camera.position);
            Host.Run("wait 6");

            // The zoom aims at the press point's ray, 5 units deep (the camera sits at the origin, looking along +z).
            Vector3 target = OnSurface * (5f / OnSurface.z);
            // OnSurface (0, -0.5, 2) scaled by 5/2 gives a target of (0, -1.25, 5), about 5.154
            // from the origin. The camera must lie on that ray at MaxZoomPercentage of that
            // distance, to three decimals.
            Assert.True(Vector3.Angle(camera.position, target) < 0.5f);
            Assert.Equal(max * Vector3.Distance(target, Vector3.zero), Vector3.Distance(camera.position, Vector3.zero), 3);

            // 1.5 s after release the camera is still partway back, and 1.6 s later it is at the
            // origin.
            Host.Run("paint up");
            Host.Run("wait 1.5");
            Assert.InRange(Vector3.Distance(camera.position, Vector3.zero), 0.001f, max * Vector3.Distance(target, Vector3.zero));
            Host.Run("wait 1.6");
            Assert.Contains("Main Camera position (0, 0, 0)", Host.Look());

            // With no camera a press still starts a drag and a release ends it.
            CameraManager manager = Find<CameraManager>();
            bool? dragging = null;
            manager.OnDragStateChanged += state => dragging = state;
            Tests.Prirevio.TestUtil.Set(manager, "m_MainCamera", null);
            Paint(OnSurface);
            Assert.True(dragging);
            Host.Run("paint up");
            Assert.False(dragging);
        }

        [Fact]
        public void TheInputCoordinatorEnablesOnlyThePointerOfTheDeviceInUse()
        {
            HoldBrush(0);
            GameObject pointer = Find<PaintInputCoordinator>().gameObject;
            bool[] Enabled() => new bool[] { pointer.GetComponent<CwPointerMouse>().enabled, pointer.GetComponent<CwPointerPen>().enabled, pointer.GetComponent<CwPointerTouch>().enabled };

            // Before a second of mouse use, no pointer is enabled and the paint reports nothing
            // painted. At one second the mouse pointer is enabled, and the paint prints nothing,
            // meaning it painted.
            Assert.Contains("nothing painted", Host.Run("paint 0 -0.5 2"));
            Host.Run("wait 0.9");
            Assert.Equal(new[] { false, false, false }, Enabled());
            Host.Run("wait 0.1");
            Assert.Equal(new[] { true, false, false }, Enabled());
            Assert.Equal("", Host.Run("paint 0 -0.5 2"));

            // With one touch active, the mouse is still the input at 1.9 s. By 2.1 s only the
            // touch pointer is enabled, so a mouse paint does nothing.
            StandIn.Input.Touches = 1;
            Host.Run("wait 1.9");
            Assert.Contains("PaintPointer input Mouse", Host.Look());
            Host.Run("wait 0.2");
            Assert.Equal(new[] { false, false, true }, Enabled());
            Assert.Contains("nothing painted", Host.Run("paint 0 -0.5 2"));
        }

        [Fact]
        public void FreePaintingAddsNothingAStencilFillsTheSurfaceAndAMandalaShowsItsDecal()
        {
            Enter(0);
            Host.Run("wait 0.5");
            // In free painting nothing is loaded into the surface, the decal projector is off and
            // there is no mandala decal.
            Assert.Null(StandIn.Paint.LoadedData(Surface));
            Assert.False(Find<DecalProjector>().enabled);
            Assert.DoesNotContain("MandalaDecal", Host.Look());

            // Host.Start begins a fresh run before each of the other scenarios is entered.
            Host.Start();
            Enter(1);
            StencilPaintingGameModeSettings stencil = (StencilPaintingGameModeSettings)Scenario.ScenarioData.GameModeSettings;
            // The stencil scenario loads the current stencil's PNG bytes into the surface, with no
            // strokes yet.
            Assert.Equal(stencil.CurrentStencil.GetTextureAsPNG(), StandIn.Paint.LoadedData(Surface));
            Assert.Contains("PaintSurface paint: 0 strokes, stencil loaded", Host.Look());
            Assert.False(Find<DecalProjector>().enabled);

            Host.Start();
            Enter(2);
            // The mandala scenario shows its decal and loads nothing into the surface.
            Assert.Contains("MandalaDecal decal <lotus_mandala>", Host.Look());
            Assert.Null(StandIn.Paint.LoadedData(Surface));
        }

        [Fact]
        public void TheTimelineRainsAndDriesAndDropsPaintTheSurfaceAndSplashFlatGround()
        {
            HoldBrush(1);
            // 2.1 s after the brush is picked up, the rain runs at intensity 1: 52.5 drops a
            // second, speed 0.8, and a drop radius between 0.0186 and 0.034.
            Host.Run("wait 2.1");
            GameObject rain = Find<RainPainter>().gameObject;
            ParticleSystem drops = rain.GetComponent<ParticleSystem>();
            CwModifyRadiusRandom size = (CwModifyRadiusRandom)rain.GetComponent<CwPaintDecal>().Modifiers.Instances[0];
            Assert.Equal(52.5f, Services.EmissionRate(drops), 3);
            Assert.Equal(0.8f, Services.SpeedModifier(drops), 3);
            Assert.Equal(0.0186f, size.Min, 4);
            Assert.Equal(0.034f, size.Max, 4);
            Assert.Contains("Rain raining 52.5 drops/s at speed 0.8, intensity 1", Host.Look());
            Assert.Contains("drying at fade speed 0.033", Host.Look());

            // A drop that hits the surface plays the drop sound and paints one stroke whose radius
            // lies in the modifier's range.
            Assert.Contains("PostEvent Play_Rain_Drop", CollideNow(drops, Surface.gameObject, (OnSurface, Vector3.up)));
            Assert.InRange(Assert.Single(StandIn.Paint.PaintOn(Surface)).Radius, size.Min, size.Max);
            GameObject ground = Player.Find("Ground");
            ParticleSystem splashes = rain.transform.GetChild(0).GetComponent<ParticleSystem>();
            // Two drops hit the ground, one with an upward normal and one with a tilted normal.
            // Only one splash is emitted, so only flat ground splashes.
            Services.Collide(drops, ground, (new Vector3(0f, -0.55f, 2f), Vector3.up), (new Vector3(1f, -0.55f, 2f), new Vector3(0f, 1f, 1f)));
            Assert.Equal(1, Services.Emitted(splashes));

            // Three seconds later the rain is at intensity 4, with its sound posted, 550 drops a
            // second, speed 1.55 and a lower fade speed.
            Assert.Contains("PostEvent Play_Rain_Intensity_4", Printed("wait 3"));
            Assert.Equal(550f, Services.EmissionRate(drops), 2);
            Assert.Equal(1.55f, Services.SpeedModifier(drops), 3);
            Assert.Contains("intensity 4", Host.Look());
            Assert.Contains("drying at fade speed 0.017", Host.Look());
            // At this intensity a drop on the surface plays no drop sound.
            Assert.DoesNotContain("Play_Rain_Drop", CollideNow(drops, Surface.gameObject, (OnSurface, Vector3.up)));

            // A stronger rain within the same intensity band posts its sound no second time.
            Assert.DoesNotContain("Play_Rain_Intensity", Settings.SettingsJobTests.Capture(() => Scenario.OnRainStrengthChanged(0.71f)));
            // The emission still rises above 550, while the band stays at 4.
            Assert.True(Services.EmissionRate(drops) > 550f);
            Assert.Contains("intensity 4", Host.Look());
        }

        private static string CollideNow(ParticleSystem drops, GameObject other, params (Vector3, Vector3)[] hits)
        {
            // The console writer is swapped only for the collision and restored in finally, so
            // output does not stay redirected if the collision throws.
            System.IO.TextWriter console = System.Console.Out;
            System.IO.StringWriter printed = new System.IO.StringWriter();
            System.Console.SetOut(printed);
            try
            {
                Services.Collide(drops, other, hits);
            }
            finally
            {
                System.Console.SetOut(console);
            }
            return printed.ToString();
        }
    }
}
