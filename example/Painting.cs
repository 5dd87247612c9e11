/*
 * Builds the painting half of a scenario scene and describes it for look. WithSignals adds float
 * signal markers to the in-game timeline. Build gives the timeline object a receiver that pairs
 * the same two signal assets with the ScenarioManager's rain and drying handlers. It then creates
 * the surface, pointer, sound, mandala and settings objects, handing components to each other
 * through named fields, and finishes with BuildRain. The two layer constants tie the surface and
 * ground objects to the rain painter's masks, and Shown reads the same components back.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CyreFen;
using PaintCore;
using PaintIn3D;
using Prirevio.Utilities;
using StandIn;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Timeline;
using static Example.Build;

namespace Example
{
    // A scenario scene's painting objects: the paint surface, the pointer that paints on it (mouse, pen, touch), the
    // brush sound, the game modes' stencil and mandala, the rain and the drying; and the in-game timelines' rain and
    // drying signals.
    internal static class Painting
    {
        /// <summary>
        /// These layers are set on the surface and ground objects and turned into the rain
        /// painter's masks as 1 &lt;&lt; layer, so layer 8 becomes mask 256 and layer 9 becomes
        /// 512. Changing a value here changes both sides.
        /// </summary>
        internal const int PaintLayer = 8;
        internal const int GroundLayer = 9;

        /// <summary>
        /// Created once, when the class is first used. The emitters that WithSignals adds and the
        /// receiver pairs that Build makes refer to these same assets, which is how a marker
        /// reaches its handler.
        /// </summary>
        internal static SignalAsset RainStrength { get; } = Timelines.Signal("RainStrength");
        internal static SignalAsset DryingSpeed { get; } = Timelines.Signal("DryingSpeed");

        // The in-game timeline's rain and drying markers, in its painting part (from the first brush's check point at
        // 5 s to the closing ritual at 12.5 s): drying at the scenario's speed at 6 s, a drizzle at 7 s, then heavier
        // rain and twice the drying at 10 s.
        internal static TimelineAsset WithSignals(TimelineAsset inGame)
        {
            TrackAsset track = Timelines.MarkerTrack(inGame);
            Float(track, 6, DryingSpeed, 1f);
            Float(track, 7, RainStrength, 0.2f);
            // Both markers at 10 s sit on one track but carry different signals, so each reaches
            // only its own handler.
            Float(track, 10, RainStrength, 0.7f);
            Float(track, 10, DryingSpeed, 2f);
            return inGame;
        }

        // The scene's painting objects; the timeline's object receives the rain and drying signals for the manager.
        internal static void Build(ScenarioManager manager, GameObject timeline)
        {
            // The receiver goes on the timeline object, the object that holds the scenario's
            // PlayableDirector.
            SignalReceiverWithFloat receiver = timeline.AddComponent<SignalReceiverWithFloat>();
            // The pair list is written into the receiver's field by name.
            Set(receiver, "m_SignalAssetEventPairs", new List<SignalAssetEventPair<float>>
            {
                Pair(RainStrength, manager.OnRainStrengthChanged),
                Pair(DryingSpeed, manager.OnEvaporationTimeMultiplierChanged)
            });

            // A flat surface below and ahead of the main camera (at the origin, looking along +z).
            GameObject surface = new GameObject("PaintSurface") { layer = PaintLayer };
            surface.transform.position = new Vector3(0f, -0.5f, 2f);
            surface.AddComponent<MeshFilter>().sharedMesh = StandIn.Assets.CreateMesh("PaintSurface", Vector3.zero, new Vector3(3f, 0.1f, 2f));
            surface.AddComponent<Renderer>();
            // The paintable and its fade share one object. Shown looks for the fade only on the
            // paintable's object, and the stencil and evaporation settings below receive these two
            // components.
            CwPaintableMeshTexture paintable = surface.AddComponent<CwPaintableMeshTexture>();
            CwGraduallyFade fade = surface.AddComponent<CwGraduallyFade>();
            // The ground has only a position and GroundLayer, which the rain's splash data uses as
            // its mask.
            new GameObject("Ground") { layer = GroundLayer }.transform.position = new Vector3(0f, -0.55f, 2f);

            GameObject pointer = new GameObject("PaintPointer");
            // All three pointer kinds share one object with the coordinator, the brush painter and
            // the hit forwarder. Host's paint command finds this object through its
            // CwPointerMouse.
            pointer.AddComponent<CwPointerMouse>();
            pointer.AddComponent<CwPointerPen>();
            pointer.AddComponent<CwPointerTouch>();
            PaintInputCoordinator coordinator = pointer.AddComponent<PaintInputCoordinator>();
            Set(coordinator, "m_ActivityThreshold", 1f);
            Set(coordinator, "m_InactivityTimeout", 2f);
            Set(coordinator, "m_PrioritizePenOverMouse", true);
            Set(coordinator, "m_ShowDebugLogs", false);
            // The same brush painter goes to the brush sound and to the brush settings below.
            CwPaintDecal brushPainter = pointer.AddComponent<CwPaintDecal>();
            PaintHitEventForwarder forwarder = pointer.AddComponent<PaintHitEventForwarder>();

            BrushSFXManager sound = new GameObject("BrushSFXManager").AddComponent<BrushSFXManager>();
            Set(sound, "m_PaintHitEventForwarder", forwarder);
            Set(sound, "m_DecalPainter", brushPainter);
            // 0.016 s is about one sample per frame at 60 frames a second (1 / 60 ≈ 0.0167).
            Set(sound, "m_VelocitySampleRate", 0.016f);
            Set(sound, "m_VelocityAverageWindow", 0.1f);
            Set(sound, "m_AccelerationAverageWindow", 0.1f);
            Set(sound, "m_RectifyAcceleration", true);
            Set(sound, "m_NormalizeAcceleration", true);
            Set(sound, "m_AutoNormalizeAcceleration", true);
            Set(sound, "m_AccelerationReference", 2f);
            Set(sound, "m_AccelPeakDecayPerSecond", 2f);
            Set(sound, "m_AccelerationMinReference", 0.2f);
            Set(sound, "m_AccelWarmupSamples", 2);
            Set(sound, "m_VelocityHistoryLength", 100);
            Set(sound, "m_GraphUpdateInterval", 0.1f);
            // Debug info follows the Extras flag named brushSound.
            Set(sound, "m_ShowDebugInfo", Extras.Flag("brushSound"));

            GameObject mandala = new GameObject("MandalaDecal");
            // At x 0 and z 2, the mandala stands directly above the surface's centre at (0, -0.5,
            // 2).
            mandala.transform.position = new Vector3(0f, 0f, 2f);
            DecalProjector projector = mandala.AddComponent<DecalProjector>();

            GameObject settings = new GameObject("PaintSettings");
            AssignBrushSettings brush = settings.AddComponent<AssignBrushSettings>();
            Set(brush, "m_DecalPainter", brushPainter);
            Set(brush, "m_BrushSFXManager", sound);
            Set(settings.AddComponent<AssignStencil>(), "m_PaintableMeshTexture", paintable);
            Set(settings.AddComponent<AssignMandala>(), "m_DecalProjector", projector);
            Set(settings.AddComponent<AssignEvaporationSpeedSettings>(), "m_PaintFadeHandler", fade);

            // BuildRain takes no arguments. It links only its own objects and reaches the surface
            // through PaintLayer.
            BuildRain();
        }

        // The rain: its particles, the painter of its drops (a random radius) and the splashes it leaves on the ground.
        private static void BuildRain()
        {
            GameObject rain = new GameObject("Rain");
            // The rain starts 3 units up, over the same x and z as the surface.
            rain.transform.position = new Vector3(0f, 3f, 2f);
            ParticleSystem drops = rain.AddComponent<ParticleSystem>();
            CwPaintDecal dropPainter = rain.AddComponent<CwPaintDecal>();
            // The random-radius modifier goes only on the drop painter, not on the brush painter.
            dropPainter.Modifiers.Instances.Add(new CwModifyRadiusRandom());
            AssignRainSettings settings = rain.AddComponent<AssignRainSettings>();
            Set(settings, "m_PartcileSystem", drops);
            Set(settings, "m_Painter", dropPainter);
            // Six play events, named with suffixes 0 to 5.
            AK.Wwise.Event[] intensities = new AK.Wwise.Event[6];
            for (int i = 0; i < intensities.Length; i++)
            {
                intensities[i] = Wwise.Event("Play_Rain_Intensity_" + i);
            }
            Set(settings, "m_Rain_IntensityPlayEvents", intensities);

            ParticleSystem splashes = new GameObject("RainSplashes").AddComponent<ParticleSystem>();
            // Because the splashes are parented to Rain, they show under it in look.
            splashes.transform.parent = rain.transform;
            RainPainter painter = rain.AddComponent<RainPainter>();
            Set(painter, "m_AssignRainSettings", settings);
            Set(painter, "m_Painter", dropPainter);
            // 1 << 8 is 256, so drops paint only on objects in PaintLayer, which is the surface.
            Set(painter, "m_PaintLayer", new LayerMask { value = 1 << PaintLayer });
            Set(painter, "m_RainDropSingleEvent", Wwise.Event("Play_Rain_Drop"));
            Set(painter, "m_PlayRainDropSingleEventMaxIntensity", 1);
            Set(painter, "m_DecalData", new List<RainPainter.RainDecalData>
            {
                new RainPainter.RainDecalData
                {
                    // The splashes use GroundLayer (1 << 9 = 512) as their mask, a maximum ground
                    // angle deviation of 30, and a random rotation range of 180 about y only.
                    m_DecalParticles = splashes,
                    m_DecalLayer = new LayerMask { value = 1 << GroundLayer },
                    m_MaxGroundAngleDeviation = 30f,
                    m_RandomizeRotation = new Vector3(0f, 180f, 0f)
                }
            });
        }

        // The main camera's zoom toward strokes.
        internal static CameraManager AddCameraManager(Camera camera)
        {
            // The manager goes on the camera's own object and is returned so the caller can use
            // it.
            CameraManager manager = camera.gameObject.AddComponent<CameraManager>();
            Set(manager, "m_MainCamera", camera);
            Set(manager, "m_MaxZoomPercentage", 0.3f);
            Set(manager, "m_ZoomDuration", 5f);
            Set(manager, "m_SnapBackDuration", 3f);
            Set(manager, "m_ZoomUpdateInterval", 0.05f);
            return manager;
        }

        // What a painting object shows for `look`.
        internal static string Shown(GameObject go)
        {
            StringBuilder shown = new StringBuilder();
            if (go.GetComponent<CwPaintableMeshTexture>() is CwPaintableMeshTexture paintable)
            {
                // The stroke count and stencil state come from StandIn.Paint's view of the
                // paintable.
                shown.Append(" paint: ").Append(StandIn.Paint.PaintOn(paintable).Count).Append(" strokes");
                if (StandIn.Paint.LoadedData(paintable) != null)
                {
                    shown.Append(", stencil loaded");
                }
                if (go.GetComponent<CwGraduallyFade>() is CwGraduallyFade fade)
                {
                    shown.Append(fade.enabled ? ", drying at fade speed " + Number(fade.Speed) : ", not drying");
                }
            }
            if (go.GetComponent<PaintInputCoordinator>() is PaintInputCoordinator coordinator)
            {
                shown.Append(" input ").Append(coordinator.CurrentDevice);
            }
            // The rain object also holds a CwPaintDecal, so requiring no ParticleSystem limits
            // this to the brush painter on the pointer object.
            if (go.GetComponent<CwPaintDecal>() is CwPaintDecal painter && go.GetComponent<ParticleSystem>() == null)
            {
                shown.Append(" brush radius ").Append(Number(painter.Radius)).Append(painter.Texture != null ? " <" + painter.Texture.name + ">" : "");
            }
            if (go.GetComponent<DecalProjector>() is DecalProjector projector && projector.enabled)
            {
                shown.Append(" decal <").Append(projector.material != null ? projector.material.name : "none").Append('>');
            }
            // Rain is described only while the rain object's own particle system plays.
            if (go.GetComponent<AssignRainSettings>() is AssignRainSettings rain && go.GetComponent<ParticleSystem>().isPlaying)
            {
                ParticleSystem drops = go.GetComponent<ParticleSystem>();
                shown.Append(" raining ").Append(Number(Services.EmissionRate(drops))).Append(" drops/s at speed ").Append(Number(Services.SpeedModifier(drops)))
                    .Append(", intensity ").Append(rain.CurrentRainIntensity);
            }
            // Only a camera that carries a CameraManager reports its position.
            if (go.GetComponent<CameraManager>() != null && go.GetComponent<Camera>() is Camera camera)
            {
                Vector3 p = camera.transform.position;
                shown.Append(" position (").Append(Number(p.x)).Append(", ").Append(Number(p.y)).Append(", ").Append(Number(p.z)).Append(')');
            }
            return shown.ToString();
        }

        private static void Float(TrackAsset track, double time, SignalAsset signal, float value)
        {
            // Each call adds one emitter marker at the given second and sets the float it sends.
            Timelines.AddMarker<SignalEmitterWithFloat>(track, time, signal).parameter = value;
        }

        private static SignalAssetEventPair<float> Pair(SignalAsset signal, System.Action<float> reaction)
        {
            // The reaction is bound into a fresh event. The signal and the event are then written
            // into the pair's fields by name.
            SignalAssetEventPair<float>.ParameterizedEvent events = new SignalAssetEventPair<float>.ParameterizedEvent();
            Persistent.Bind(events, reaction);
            SignalAssetEventPair<float> pair = new SignalAssetEventPair<float>();
            Set(pair, "m_Signal", signal);
            Set(pair, "m_Events", events);
            return pair;
        }

        /// <summary>
        /// Three decimals here, one more than Look's Number: a sample rate of 0.016 prints as
        /// "0.016", which Look would print as "0.02".
        /// </summary>
        private static string Number(float value) => value.ToString("0.###", CultureInfo.InvariantCulture);
    }
}
