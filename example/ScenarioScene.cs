using System.Collections.Generic;
using CyreFen;
using Prirevio.UIUtilities;
using StandIn;
using UnityEngine;
using UnityEngine.Playables;
using static Example.Build;

namespace Example
{
    // A scenario's scene: the ScenarioManager with the bell, the brush container and the tutorial positions (in front
    // of the common scene's main camera), the timeline object that plays the scenario's timelines, and the skip
    // button (shown when GameSettings' showSkipVOButton is on). The painting objects are added beside them.
    internal static class ScenarioScene
    {
        private const int SlotCount = 3;

        internal static void Build(ScenarioData scenario)
        {
            new GameObject("SceneRoot").AddComponent<SceneRoot>();
            ScenarioManager manager = new GameObject("ScenarioManager").AddComponent<ScenarioManager>();
            Set(manager, "m_scenarioData", scenario);
            Bell bell = World<Bell>("Bell", manager.transform, new Vector3(0.4f, -0.3f, 1.2f));
            Set(bell, "m_ActiveSoundEvent", Wwise.Event("Play_Bell_Ring"));
            Set(bell, "m_InactiveSoundEvent", Wwise.Event("Play_Bell_Tap"));
            Set(manager, "m_BellTutorialPosition", Point("BellTutorialPosition", bell.transform, new Vector3(0f, 0.15f, 0f)));
            BrushContainer container = Container(manager.transform);
            Set(manager, "m_BrushContainer", container);
            Set(manager, "m_BrushTutorialPosition", Point("BrushTutorialPosition", container.transform, new Vector3(0f, 0.1f, 0f)));
            Set(manager, "m_DecalTutorialPosition", Point("DecalTutorialPosition", manager.transform, new Vector3(0f, -0.4f, 1.5f)));

            GameObject timelineObject = new GameObject("ScenarioTimeline");
            TimelineManager timeline = timelineObject.AddComponent<TimelineManager>();
            Timelines.SetPlayOnAwake(timelineObject.GetComponent<PlayableDirector>(), false);
            Set(timeline, "m_CheckPointSignal", GameAssets.CheckPoint);
            ScenarioTimelines.BindScenario(timelineObject, manager, timeline, timelineObject.AddComponent<SubtitleManager>());
            Set(manager, "m_TimelineManager", timeline);

            // The controls show only while the scenario runs (a state other than None), above the arriving/leaving panel.
            Canvas canvas = Canvas("ScenarioCanvas", 15);
            RectTransform controls = Ui("ScenarioControls", canvas.transform);
            controls.gameObject.SetActive(false);
            ShowInGameState show = canvas.gameObject.AddComponent<ShowInGameState>();
            Set(show, "showInScenario", true);
            Set(show, "objectToShow", controls.gameObject);
            SkipVOButton skip = null;
            Pressable skipButton = Button("SkipButton", controls, () => skip.OnSkipClicked());
            Text("SkipLabel", skipButton.transform, "Skip");
            skip = skipButton.gameObject.AddComponent<SkipVOButton>();
            Painting.Build(manager, timelineObject);
        }

        // Made at each start (the player's reset destroys every object, prefabs too) and set on the brush assets.
        internal static void MakeBrushPrefabs(GameSettings settings)
        {
            foreach (BrushData data in settings.AllBrushes)
            {
                string name = string.Concat(System.Array.ConvertAll(((Object)data).name.Split('_'), w => char.ToUpperInvariant(w[0]) + w.Substring(1)));
                GameObject prefab = new GameObject(name);
                Player.MarkAsset(prefab);
                Brush brush = prefab.AddComponent<Brush>();
                Set(brush, "m_BrushData", data);
                Set(brush, "m_WiggleAnimation", prefab.AddComponent<YoyoRotationOverTime>());
                Set(data, "prefab", prefab);
            }
        }

        // The container's brushes sit in slots under the part that opens (its brush parent), closed at first.
        private static BrushContainer Container(Transform parent)
        {
            BrushContainer container = World<BrushContainer>("BrushContainer", parent, new Vector3(-0.3f, -0.3f, 1.2f));
            GameObject brushes = new GameObject("Brushes");
            brushes.transform.parent = container.transform;
            brushes.SetActive(false);
            List<Transform> slots = new List<Transform>();
            for (int i = 0; i < SlotCount; i++)
            {
                slots.Add(Point("BrushSlot" + (i + 1), brushes.transform, new Vector3((i - 1) * 0.1f, 0f, 0f)).transform);
            }
            Set(container, "m_BrushSlots", slots);
            Set(container, "m_BrushParent", brushes);
            Set(container, "m_OpenSoundEvent", Wwise.Event("Play_BrushContainer_Open"));
            Set(container, "m_CloseSoundEvent", Wwise.Event("Play_BrushContainer_Close"));
            return container;
        }

        private static T World<T>(string name, Transform parent, Vector3 localPosition) where T : Component
        {
            return Point(name, parent, localPosition).AddComponent<T>();
        }

        // What the scenario's objects show for `look`: the bell, the container (open or closed) and the brushes.
        internal static string Shown(GameObject go)
        {
            if (go.GetComponent<Bell>() != null)
            {
                return " <bell>";
            }
            if (go.GetComponent<BrushContainer>() is BrushContainer container)
            {
                return container.IsOpen ? " <brush container, open>" : " <brush container, closed>";
            }
            return go.GetComponent<Brush>() != null ? " <brush>" : "";
        }

        private static GameObject Point(string name, Transform parent, Vector3 localPosition)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            go.transform.localPosition = localPosition;
            return go;
        }
    }
}
