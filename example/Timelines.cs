using System;
using System.Collections.Generic;
using CyreFen;
using Prirevio.Utilities;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Timeline;
using static Example.Build;

namespace Example
{
    // Each scenario's timelines (arriving, in-game, leaving, world map) as the timeline editor would save them, and
    // the signal receivers' reactions on the objects that play them. Check points lie on output track 1 (the first
    // signal track), where TimelineManager looks for them; every other marker lies on the markers track (0). A
    // "Pause" marker holds the timeline until the player acts; the player's act jumps to the check point after it.
    internal static class ScenarioTimelines
    {
        internal static SignalAsset FirstGameState { get; } = Timelines.Signal("FirstGameState");
        internal static SignalAsset NextGameState { get; } = Timelines.Signal("NextGameState");
        internal static SignalAsset PauseTimeline { get; } = Timelines.Signal("PauseTimeline");
        internal static SignalAsset ShowSubtitle { get; } = Timelines.Signal("ShowSubtitle");
        internal static SignalAsset HideSubtitle { get; } = Timelines.Signal("HideSubtitle");
        internal static SignalAsset HideSubtitleNow { get; } = Timelines.Signal("HideSubtitleImmediately");
        internal static SignalAsset ShowBellTutorial { get; } = Timelines.Signal("ShowBellTutorial");
        internal static SignalAsset ShowBrushTutorial { get; } = Timelines.Signal("ShowBrushTutorial");
        internal static SignalAsset HideTutorial { get; } = Timelines.Signal("HideTutorial");
        internal static SignalAsset ShowExitGameTutorial { get; } = Timelines.Signal("ShowExitGameTutorial");

        // Voice-over until the check point at 10 s (the skip button's target), then the opening ritual.
        internal static TimelineAsset Arriving(string key, string name, string tagLine)
        {
            TimelineAsset timeline = New(key + "_Arriving");
            Mark(timeline, 0, FirstGameState);
            Say(timeline, 1, 5, name + ". " + tagLine);
            Say(timeline, 5.5, 9.5, "Take a breath. Nothing here is in a hurry.");
            CheckPoint(timeline, 10);
            Mark(timeline, 10.05, HideSubtitleNow);
            Mark(timeline, 11, NextGameState);
            return timeline;
        }

        // Opening ritual: waits for the bell (check point 2 s); painting: waits for the first brush (check point
        // 5 s), then paints until 12.5 s (the painting objects add their rain and drying markers); closing ritual:
        // waits for the bell (check point 14.5 s); then leaving.
        internal static TimelineAsset InGame(string key)
        {
            TimelineAsset timeline = New(key + "_InGame");
            Say(timeline, 0.5, -1, "Ring the bell to open the brushes.");
            Mark(timeline, 1, ShowBellTutorial);
            Mark(timeline, 1.5, PauseTimeline);
            CheckPoint(timeline, 2);
            Mark(timeline, 2.05, HideSubtitleNow);
            Mark(timeline, 2.5, NextGameState);
            Say(timeline, 3.9, -1, "Pick up a brush.");
            Mark(timeline, 4, ShowBrushTutorial);
            Mark(timeline, 4.5, PauseTimeline);
            CheckPoint(timeline, 5);
            Mark(timeline, 5.05, HideTutorial);
            Mark(timeline, 5.05, HideSubtitleNow);
            Say(timeline, 6, 10, "Let the brush wander. The water takes back what it is given.");
            Mark(timeline, 12.5, NextGameState);
            Say(timeline, 13, -1, "Ring the bell to close.");
            Mark(timeline, 13.5, ShowBellTutorial);
            Mark(timeline, 14, PauseTimeline);
            CheckPoint(timeline, 14.5);
            Mark(timeline, 14.55, HideTutorial);
            Mark(timeline, 14.55, HideSubtitleNow);
            Mark(timeline, 15, NextGameState);
            return timeline;
        }

        // Voice-over until the check point at 5 s (the skip button's target), then the scenario ends.
        internal static TimelineAsset Leaving(string key)
        {
            TimelineAsset timeline = New(key + "_Leaving");
            Say(timeline, 0.5, 4.5, "The path goes on. Walk well.");
            CheckPoint(timeline, 5);
            Mark(timeline, 5.05, HideSubtitleNow);
            Mark(timeline, 6, NextGameState);
            return timeline;
        }

        // Played when the world map shows after the scenario; a path's last scenario points at the exit.
        internal static TimelineAsset WorldMap(string key, bool lastOnPath)
        {
            TimelineAsset timeline = New(key + "_WorldMap");
            Say(timeline, 1, 5, "Rest now. The path opens further when you return.");
            if (lastOnPath)
            {
                Mark(timeline, 5.5, ShowExitGameTutorial);
            }
            return timeline;
        }

        // The scenario's timeline object: the state changes and tutorials go to ScenarioManager, the pause to
        // TimelineManager, the subtitles to SubtitleManager.
        internal static void BindScenario(GameObject go, ScenarioManager scenario, TimelineManager timeline, SubtitleManager subtitles)
        {
            SignalReceiver receiver = go.AddComponent<SignalReceiver>();
            React(receiver, FirstGameState, scenario.OnGotoFirstGameState);
            React(receiver, NextGameState, scenario.OnGotoNextGameState);
            React(receiver, ShowBellTutorial, scenario.OnShowBellTutorial);
            React(receiver, ShowBrushTutorial, scenario.OnShowBrushTutorial);
            React(receiver, HideTutorial, scenario.OnHideTutorial);
            React(receiver, PauseTimeline, timeline.OnPauseTimeline);
            React(receiver, HideSubtitle, subtitles.OnHideSubtitle);
            React(receiver, HideSubtitleNow, subtitles.OnHideSubtitleImmediately);
            ReceiveText(go, ShowSubtitle, subtitles.OnShowSubtitle);
        }

        // The world map's timeline object: subtitles through its TimelineManager, the exit tutorial on the map.
        internal static void BindWorldMap(GameObject go, TimelineManager timeline, WorldMapUI map)
        {
            SignalReceiver receiver = go.AddComponent<SignalReceiver>();
            React(receiver, HideSubtitle, timeline.OnHideSubtitle);
            React(receiver, HideSubtitleNow, timeline.OnHideSubtitleImmediately);
            React(receiver, ShowExitGameTutorial, map.OnShowExitGameTutorial);
            ReceiveText(go, ShowSubtitle, timeline.OnShowSubtitle);
        }

        private static TimelineAsset New(string name)
        {
            TimelineAsset timeline = Timelines.Create(name);
            Timelines.AddSignalTrack(timeline, "CheckPoints");
            return timeline;
        }

        private static void Mark(TimelineAsset timeline, double time, SignalAsset signal)
        {
            Timelines.AddSignal(Timelines.MarkerTrack(timeline), time, signal);
        }

        private static void CheckPoint(TimelineAsset timeline, double time)
        {
            Timelines.AddSignal(timeline.GetOutputTrack(1), time, GameAssets.CheckPoint);
        }

        // A subtitle from start to end (none: it stays until a later marker hides it).
        private static void Say(TimelineAsset timeline, double start, double end, string text)
        {
            Timelines.AddMarker<SignalEmitterWithString>(Timelines.MarkerTrack(timeline), start, ShowSubtitle).parameter = text;
            if (end >= 0)
            {
                Mark(timeline, end, HideSubtitle);
            }
        }

        private static void React(SignalReceiver receiver, SignalAsset signal, Action reaction)
        {
            UnityEvent unityEvent = new UnityEvent();
            Persistent.Bind(unityEvent, reaction);
            Timelines.AddReaction(receiver, signal, unityEvent);
        }

        // A string receiver whose one pair passes the emitter's text on.
        private static void ReceiveText(GameObject go, SignalAsset signal, Action<string> reaction)
        {
            SignalAssetEventPair<string> pair = Set(Set(new SignalAssetEventPair<string>(), "m_Signal", signal), "m_Events", new SignalAssetEventPair<string>.ParameterizedEvent());
            Persistent.Bind(pair.Events, reaction);
            Set(go.AddComponent<SignalReceiverWithString>(), "m_SignalAssetEventPairs", new List<SignalAssetEventPair<string>> { pair });
        }
    }
}
