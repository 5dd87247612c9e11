using System.Collections.Generic;
using CyreFen;
using Prirevio.UIUtilities;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using static Example.Build;
using SceneManager = CyreFen.SceneManager;

namespace Example
{
    // The persistent scene: managers, the UI with its panels, login and the debug displays. Roots are made in this
    // order so that the managers the others unsubscribe from on destruction go last.
    internal static class CommonScene
    {
        private static readonly Vector2[] s_NodePositions = { new Vector2(0f, -200f), new Vector2(-300f, 100f), new Vector2(300f, 100f), new Vector2(-300f, 400f) };

        internal static void Build()
        {
            UIManager ui = new GameObject("UIManager").AddComponent<UIManager>();
            Canvas canvas = Canvas("UICanvas", 10, ui.transform);
            SettingsUIPanel settings = null;
            Set(ui, "m_WorldMapUI", WorldMap(canvas.transform, () => settings.OnToggleVisibilityPressed()));
            settings = Settings(canvas.transform, ui);
            Set(ui, "m_SettingsUIPanel", settings);
            Set(ui, "m_ArrivingLeavingUIPanel", ArrivingLeaving(canvas.transform));
            Set(ui, "m_SubtitleUIPanel", Subtitles(canvas.transform));
            Set(ui, "m_TutorialIndicatorUI", Tutorial(canvas.transform));
            Login(Canvas("LoginCanvas", 20, ui.transform).transform);
            DebugDisplays();
            Audio();
            new GameObject("FirebaseManager").AddComponent<FirebaseManager>();
            Scenes();
            new GameObject("GameManager").AddComponent<GameManager>();
            Extras.Common(ui.transform);
        }

        private static void Scenes()
        {
            GameObject go = new GameObject("SceneManager");
            SceneManager manager = go.AddComponent<SceneManager>();
            Set(manager, "m_AudioListener", go.AddComponent<AkAudioListener>());
            Canvas canvas = Canvas("LoadingCanvas", 100, go.transform);
            InGameLoadingUIPanel panel = Panel<InGameLoadingUIPanel>("LoadingPanel", canvas.transform, UIPanelAnimationType.Fade, false);
            Set(panel, "m_SubscribeToManager", false);
            Set(panel, "m_LoadingIndicator", Text("LoadingIndicator", panel.transform, "Loading...").gameObject);
            Set(panel, "m_ContinueInstruction", Button("LoadingContinueButton", panel.transform, manager.OnLoadingScreenClicked).gameObject);
            Set(manager, "m_FadePanel", panel);
        }

        private static void Audio()
        {
            AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
            foreach (string name in new[] { "Master", "Music", "Ambience", "Voiceover", "SFX", "BrushSFX" })
            {
                Set(audio, "m_" + name + "VolumeRTPC", Wwise.RTPC(name + "_Volume"));
            }
            Set(audio, "m_PauseVOEvent", Wwise.Event("Pause_VO"));
            Set(audio, "m_ResumeVOEvent", Wwise.Event("Resume_VO"));
            Set(audio, "m_GeneralBankName", "General");
            Set(audio, "m_MenuBankName", "Menu");
            Set(audio, "m_InGameBankName", "InGame");
        }

        // Hidden (alpha 0) until the game has started and its Start hides it for good.
        private static WorldMapUI WorldMap(Transform parent, System.Action openSettings)
        {
            WorldMapUI map = Panel<WorldMapUI>("WorldMap", parent, UIPanelAnimationType.Fade);
            map.GetComponent<CanvasGroup>().alpha = 0f;
            Set(map, "m_CurrentPathName", Text("PathName", map.transform));
            Set(map, "m_CloseButtonTutorialPosition", Button("CloseButton", map.transform, map.OnBackPressed).transform);
            Button("SettingsButton", map.transform, openSettings);

            List<ScenarioData> scenarios = GameAssets.Settings.AllScenarios;
            List<PathUI> paths = new List<PathUI>();
            foreach (PathData path in GameAssets.Settings.AllPaths)
            {
                paths.Add(Path(path, map.transform, paths.Count));
            }
            Transform nodesParent = Ui("Nodes", map.transform);
            Dictionary<ScenarioData, NodeUI> nodes = new Dictionary<ScenarioData, NodeUI>();
            for (int i = 0; i < scenarios.Count; i++)
            {
                nodes[scenarios[i]] = Node(scenarios[i], nodesParent, s_NodePositions[i]);
            }
            foreach (PathUI path in paths)
            {
                Set(path, "m_NodesInOrder", path.PathData.ScenariosInOrder.ConvertAll(s => nodes[s]));
            }
            Set(map, "m_Paths", paths);
            Set(map, "m_PlayersParent", Ui("Players", map.transform));
            PlayerIndicator marker = Ui<PlayerIndicator>("PlayerMarker", null);
            Set(marker, "m_PlayerImage", Image("Stone", marker.transform));
            Player.MarkAsset(marker.gameObject);
            Set(map, "m_PlayerPrefab", marker);
            Set(map, "m_NodePopup", Popup(map.transform));

            GameObject timeline = Ui("WorldMapTimeline", map.transform).gameObject;
            TimelineManager timelineManager = timeline.AddComponent<TimelineManager>();
            Timelines.SetPlayOnAwake(timeline.GetComponent<PlayableDirector>(), false);
            Set(timelineManager, "m_CheckPointSignal", GameAssets.CheckPoint);
            Set(map, "m_TimelineManager", timelineManager);
            ScenarioTimelines.BindWorldMap(timeline, timelineManager, map);
            return map;
        }

        // A path's sigil, title and segments; as many segments as scenarios, as PathUI checks.
        private static PathUI Path(PathData data, Transform parent, int index)
        {
            string key = data.PathName.Replace(" ", "");
            PathUI path = Ui<PathUI>(key, parent);
            Image frame = Image(key + "SigilFrame", path.transform);
            Set(path, "m_Sigil", Image(key + "Sigil", frame.transform));
            Set(path, "m_SigilParent", frame.gameObject);
            Set(path, "m_Title", Text(key + "Title", path.transform));
            Set(path, "m_RevealTriggerNodeIndex", index == 0 ? 0 : 1);
            Set(path, "m_PathData", data);
            List<PathSegmentUI> segments = new List<PathSegmentUI>();
            for (int i = 1; i <= data.AmountOfScenarios; i++)
            {
                PathSegmentUI segment = Ui<PathSegmentUI>(key + "Segment" + i, path.transform);
                Set(segment, "m_AvailablePathImage", Image("Line", segment.transform));
                Set(segment, "m_LockedPathImage", Image("DottedLine", segment.transform));
                Set(segment, "m_NormalColor", Color.white);
                Set(segment, "m_CurrentColor", new Color(1f, 0.8f, 0.3f, 1f));
                Set(segment, "m_LockedColor", new Color(0.5f, 0.5f, 0.5f, 1f));
                segments.Add(segment);
            }
            Set(path, "m_PathSegmentsInOrder", segments);
            return path;
        }

        private static NodeUI Node(ScenarioData scenario, Transform parent, Vector2 position)
        {
            NodeUI node = Ui<NodeUI>(scenario.ScenarioName.Replace(" ", "") + "Node", parent);
            Set(node, "m_InvisibleNodeImage", Image("Hidden", node.transform));
            Set(node, "m_AvailableNodeImage", Image("Available", node.transform));
            Set(node, "m_LockedNodeImage", Image("Locked", node.transform));
            Set(node, "m_UnlockedNextImage", Image("UnlocksNext", node.transform));
            Set(node, "m_CompletedNodeImage", Image("Completed", node.transform));
            Set(node, "m_EnvironmentImages", new List<GameObject> { Image("Scenery", node.transform).gameObject });
            Set(node, "m_NormalColor", Color.white);
            Set(node, "m_LockedColor", new Color(0.5f, 0.5f, 0.5f, 1f));
            Set(node, "m_PlayerPosition", new Vector2(0f, 60f));
            Set(node, "m_NextPlayerMinXOffset", -20f);
            Set(node, "m_NextPlayerMaxXOffset", 20f);
            Set(node, "m_NextPlayerYOffset", 30f);
            Set(node, "m_HoverEnterSFXEvent", Wwise.Event("Play_Node_Hover"));
            Set(node, "m_HoverExitSFXEvent", Wwise.Event("Play_Node_Unhover"));
            Set(node, "m_ClickSFXEvent", Wwise.Event("Play_Node_Click"));
            node.GetComponent<RectTransform>().anchoredPosition = position;
            return node;
        }

        // Active when built so that its Awake makes the pools; the map hides it.
        private static NodePopupUI Popup(Transform parent)
        {
            NodePopupUI popup = Ui<NodePopupUI>("NodePopup", parent);
            Set(popup, "m_Title", Text("PopupTitle", popup.transform));
            Set(popup, "m_CurrentPathText", Text("PopupPath", popup.transform));
            Set(popup, "m_CurrentPathNodeParent", Ui("Progress", popup.transform));
            NodeIndicatorInPopupUI dot = Ui<NodeIndicatorInPopupUI>("ProgressDot", null);
            Set(dot, "m_NodeIndicator", Image("Fill", dot.transform));
            Set(dot, "m_NodeIndicatorBackground", Image("Slot", dot.transform));
            Player.MarkAsset(dot.gameObject);
            Set(popup, "m_NodeIndicatorPrefab", dot.gameObject);
            RectTransform crossing = Ui("Crossing", popup.transform);
            Set(popup, "m_IntersectionObject", crossing.gameObject);
            Set(popup, "m_IntersectionText", Text("CrossingPath", crossing));
            Set(popup, "m_LockedScenarioTitle", "Unknown place");
            Set(popup, "m_OtherPlayersIndicatorParent", Ui("PlayersHere", popup.transform));
            PlayerIndicatorInPopupUI here = Ui<PlayerIndicatorInPopupUI>("PlayerHere", null);
            Set(here, "m_PlayerIndicator", Image("Stone", here.transform));
            Set(here, "m_PlayerName", Text("Name", here.transform));
            Player.MarkAsset(here.gameObject);
            Set(popup, "m_OtherPlayersIndicatorPrefab", here.gameObject);
            Set(popup, "m_ScenarioStatusText", Text("PopupStatus", popup.transform));
            Set(popup, "m_StartScenarioButton", Button("StartScenarioButton", popup.transform, null));
            return popup;
        }

        private static SettingsUIPanel Settings(Transform parent, UIManager ui)
        {
            SettingsUIPanel settings = Panel<SettingsUIPanel>("SettingsPanel", parent, UIPanelAnimationType.Scale, false);
            Button("SettingsVignette", settings.transform, ui.OnVignettePressed);
            foreach (string name in new[] { "Master", "Music", "SFX", "Voiceover", "BrushSFX", "Ambience" })
            {
                VolumeSliderUI volume = Ui<VolumeSliderUI>(name + "Volume", settings.transform);
                Slider slider = volume.gameObject.AddComponent<Slider>();
                Persistent.Bind(slider, volume.OnSliderValueChanged);
                Set(volume, "m_Slider", slider);
                Set(settings, "m_" + name + "VolumeSlider", volume);
            }
            Transform mapButtons = Ui("MapButtons", settings.transform);
            Button("UnlockNextButton", mapButtons, settings.OnUnlockScenariosToBeNextUnlockedPressed);
            Button("UnlockAllButton", mapButtons, settings.OnUnlockAllScenariosPressed);
            Transform scenarioButtons = Ui("ScenarioButtons", settings.transform);
            Button("ReturnToMapButton", scenarioButtons, settings.OnReturnToMapPressed);
            Button("SaveButton", settings.transform, settings.OnSavePressed);
            Button("SettingsBackButton", settings.transform, settings.OnBackPressed);
            Set(settings, "m_ParentMapButtons", mapButtons.gameObject);
            Set(settings, "m_ParentScenearioButtons", scenarioButtons.gameObject);
            return settings;
        }

        private static ArrivingLeavingUIPanel ArrivingLeaving(Transform parent)
        {
            ArrivingLeavingUIPanel panel = Panel<ArrivingLeavingUIPanel>("ArrivingLeavingPanel", parent, UIPanelAnimationType.Fade, false);
            Set(panel, "m_SigilImage", Image("ArrivingSigil", panel.transform));
            return panel;
        }

        private static SubtitleUI Subtitles(Transform parent)
        {
            SubtitleUI subtitles = Ui<SubtitleUI>("Subtitles", parent);
            Set(subtitles, "m_CanvasGroup", subtitles.gameObject.AddComponent<CanvasGroup>());
            Set(subtitles, "m_Label", Text("SubtitleText", subtitles.transform));
            Set(subtitles, "m_FadeInTime", 0.3f);
            Set(subtitles, "m_FadeOutTime", 0.3f);
            return subtitles;
        }

        private static TutorialIndicatorUI Tutorial(Transform parent)
        {
            TutorialIndicatorUI tutorial = Ui<TutorialIndicatorUI>("TutorialIndicator", parent);
            tutorial.gameObject.AddComponent<Image>();
            Set(tutorial, "rectTransform", tutorial.GetComponent<RectTransform>());
            tutorial.gameObject.SetActive(false);
            return tutorial;
        }

        private static void Login(Transform parent)
        {
            LoginUIPanel login = Panel<LoginUIPanel>("LoginPanel", parent, UIPanelAnimationType.Fade, false);
            Transform playMode = Ui("PlayModePanel", login.transform);
            Button("OfflineButton", playMode, login.OnOfflinePlayButtonClicked);
            Button("OnlineButton", playMode, login.OnOnlinePlayButtonClicked);
            Transform signUp = Ui("SignUpPanel", login.transform);
            Set(login, "m_OfflinePlayPanel", playMode.gameObject);
            Set(login, "m_SignUpPanel", signUp.gameObject);
            Set(login, "m_PlayerNameInputField", Ui<TMP_InputField>("PlayerNameInput", signUp));
            Set(login, "m_GroupIdInputField", Ui<TMP_InputField>("FellowshipCodeInput", signUp));
            Set(login, "m_ContinueSignUpButton", Button("SignUpButton", signUp, login.OnContinueSignUpButtonClicked));
            Set(login, "m_BackButton", Button("SignUpBackButton", signUp, login.OnBackButtonClicked).gameObject);
            Set(login, "m_ErrorText", Text("ErrorText", login.transform));
            Set(login, "m_LoadingText", Text("LoadingText", login.transform));
        }

        private static void DebugDisplays()
        {
            Transform canvas = Canvas("DebugCanvas", 200).transform;
            Display<FPSDisplay>("FPSDisplay", canvas);
            Display<VersionDisplay>("VersionDisplay", canvas);
            Display<UserDisplay>("UserDisplay", canvas);
            Ui<InGameConsoleDisplay>("InGameConsole", canvas);
            Extras.DebugDisplays(canvas);
            SceneButtons.Build(canvas, GameAssets.Settings.AllScenarios[0].SceneData);
        }

        private static void Display<T>(string name, Transform canvas) where T : MonoBehaviour
        {
            TextMeshProUGUI text = Text(name, canvas);
            Set(text.gameObject.AddComponent<T>(), "m_Text", text);
        }
    }
}
