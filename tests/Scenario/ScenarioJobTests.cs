/*
 * Drives the first scenario end to end with host commands (click, wait, key, focus), starting from
 * the fixture's Enter, ToOpeningRitual and ToBrushTutorial paths. Each test then checks the screen
 * text from Host.Look, what a command prints, the director's asset, time and state, and the save
 * file. The waits between commands are the timing the assertions depend on, since coroutines and
 * timeline playback only advance while the host waits. Until polls in 0.1 s steps, so its limits
 * are upper bounds rather than exact durations.
 */
using System.IO;
using System.Text.Json.Nodes;
using CyreFen;
using Example;
using StandIn;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;
using GameState = CyreFen.ScenarioManager.GameState;
using SceneManager = CyreFen.SceneManager;

namespace Tests.Scenario
{
    // The jobs of "Playing a scenario through", from the start as a player would.
    public class ScenarioJobTests : ScenarioFixture
    {
        [Fact]
        public void ArrivingShowsThePanelAndSubtitlesAndSkipJumpsToTheNextCheckPoint()
        {
            Enter();
            // The subtitle can appear a little after Enter's last wait, so this polls for up to 2
            // s instead of reading the screen once.
            Until(() => Host.Look().Contains("SubtitleText \"Still Water. A pond at dawn.\""), 2f);
            Assert.Contains("ArrivingSigil <sigil_mountain>", Host.Look());
            // Assert.Same checks for the very asset object the scenario holds, not an equal copy.
            Assert.Same(First.ArrivingTimeLine, Director.playableAsset);

            Host.Run("click SkipButton");
            // The skip moves the playhead to the next check point at once, with no wait in
            // between; the time is compared to 10.0 after rounding to one decimal place.
            Assert.Equal(10.0, Director.time, 1);
            Host.Run("wait 0.2");
            Assert.DoesNotContain("SubtitleText", Host.Look());
            // OpeningRitual is reached within 1.2 s of the skip, and the panel is only checked as
            // gone after a further 0.6 s.
            Until(() => State == GameState.OpeningRitual, 1.2f);
            Host.Run("wait 0.6");
            Assert.DoesNotContain("ArrivingLeavingPanel", Host.Look());
        }

        [Fact]
        public void OpeningRitualWaitsForTheBellWhichOpensTheContainerAndBringsTheBrushesOneByOne()
        {
            Enter();
            // While arriving, the panel covers the bell, so the host refuses the click and returns
            // this reason.
            Assert.Equal("Bell is covered by ArrivingLeavingPanel", Host.Run("click Bell"));
            Host.Run("click SkipButton");
            Until(() => Timeline.TimeLineIsPaused, 3f);
            // The extra 2 s shows that the pause holds: the director stays Paused and does not
            // resume on its own.
            Host.Run("wait 2");
            Assert.Equal(PlayState.Paused, Director.state);
            Assert.Contains("TutorialIndicator", Host.Look());
            Assert.Contains("<brush container, closed>", Host.Look());

            // The first ring prints both the ring and the container-open events and shows only
            // slot 0; slot 1 must appear within 1.3 s.
            string ring = Printed("click Bell");
            Assert.Contains("Play_Bell_Ring", ring);
            Assert.Contains("Play_BrushContainer_Open", ring);
            Assert.True(Container.IsOpen && InSlot(0).gameObject.activeSelf && !InSlot(1).gameObject.activeSelf);
            Assert.DoesNotContain("TutorialIndicator", Host.Look());
            Assert.Equal(PlayState.Playing, Director.state);
            Until(() => InSlot(1).gameObject.activeSelf, 1.3f);
            Until(() => State == GameState.Painting, 1f);
            // Once Painting is reached, a further bell click prints the tap event and no ring
            // event.
            string tap = Printed("click Bell");
            Assert.Contains("Play_Bell_Tap", tap);
            Assert.DoesNotContain("Play_Bell_Ring", tap);

            // Opening while a close still runs stops the close.
            Container.CloseBrushContainer(false);
            // The reopen comes half a second into the close; after 5 s the container must be open
            // with both brushes shown, so the reopen has to undo the partly run close.
            Host.Run("wait 0.5");
            Container.OpenBrushContainer(false);
            Host.Run("wait 5");
            Assert.True(Container.IsOpen && InSlot(0).gameObject.activeSelf && InSlot(1).gameObject.activeSelf);
        }

        [Fact]
        public void PaintingPicksABrushThatFliesToTheCameraAndPickingAnotherReturnsTheFirst()
        {
            ToBrushTutorial();
            Assert.Contains("TutorialIndicator", Host.Look());
            Brush round = InSlot(0), flat = InSlot(1);
            Vector3 slot = round.transform.position;

            // The brush is clicked by its spawned clone name, and picking it sets it as current
            // and lets the waiting timeline run on.
            Host.Run("click RoundBrush(Clone)");
            Assert.Same(round, Scenario.CurrentBrush);
            Assert.False(Timeline.TimeLineIsPaused);
            Host.Run("wait 0.6");
            Assert.False(round.gameObject.activeSelf);
            // After 0.6 s the picked brush is hidden and placed exactly half a unit in front of
            // the main camera.
            Assert.Equal(Camera.main.transform.position + Camera.main.transform.forward * 0.5f, round.transform.position);
            Assert.DoesNotContain("TutorialIndicator", Host.Look());

            // Picking the other brush shows the first again and sends it back, so after 1.1 s it
            // sits at the slot position recorded before the first pick.
            Host.Run("click FlatBrush(Clone)");
            Assert.Same(flat, Scenario.CurrentBrush);
            Assert.True(round.gameObject.activeSelf);
            Host.Run("wait 1.1");
            Assert.Equal(slot, round.transform.position);
            Assert.False(flat.gameObject.activeSelf);
        }

        [Fact]
        public void ClosingRitualBellReturnsTheBrushClosesTheContainerAndStartsLeaving()
        {
            ToBrushTutorial();
            Host.Run("click RoundBrush(Clone)");
            // Painting plays on until the timeline reaches the closing ritual and waits again; 10
            // s covers that stretch of playback.
            Until(() => State == GameState.ClosingRitual && Timeline.TimeLineIsPaused, 10f);
            Assert.Contains("TutorialIndicator", Host.Look());

            // The closing bell prints the put-down and close events and clears the current brush
            // at once; the container itself may take up to 3 s to report closed.
            string bell = Printed("click Bell");
            Assert.Contains("Play_Brush_PutDown", bell);
            Assert.Contains("Play_BrushContainer_Close", bell);
            Assert.Null(Scenario.CurrentBrush);
            Until(() => State == GameState.Leaving, 1f);
            Assert.Same(First.LeavingTimeLine, Director.playableAsset);
            Assert.Contains("ArrivingLeavingPanel", Host.Look());
            Until(() => !Container.IsOpen, 3f);
        }

        [Fact]
        public void CompletionSavesTheScenarioCompletedAndShowsTheMapWithTheNextWaitingToUnlock()
        {
            // This follows the closing test's path, then the skip ends Leaving, and state None
            // marks the scenario as done.
            ToBrushTutorial();
            Host.Run("click RoundBrush(Clone)");
            Until(() => State == GameState.ClosingRitual && Timeline.TimeLineIsPaused, 10f);
            Host.Run("click Bell");
            Until(() => State == GameState.Leaving, 1f);
            Host.Run("click SkipButton");
            Until(() => State == GameState.None, 2f);
            Host.Run("wait 0.6");
            Assert.True(UI.WorldMapUI.IsVisible());
            Host.Run("wait 1");

            // After the map shows, the scenario scene is unloaded, its manager is gone, and the
            // save file holds scenario_0 Completed, scenario_1 UnlocksNext and last_scenario_id 0.
            Assert.False(SceneManager.Instance.IsSceneLoaded(First.SceneData.SceneName));
            Assert.Null(Player.Find("ScenarioManager"));
            JsonNode save = JsonNode.Parse(File.ReadAllText(SaveFile));
            Assert.Equal("Completed", (string)save["scenario_0"]["value"]["status"]);
            Assert.Equal("UnlocksNext", (string)save["scenario_1"]["value"]["status"]);
            Assert.Equal(0, (int)save["last_scenario_id"]["value"]);
            Assert.Contains("SubtitleText \"Rest now.", Host.Look());
        }

        [Fact]
        public void ExitEarlyReturnsToTheMapWithoutCompleting()
        {
            ToOpeningRitual();
            Assert.Contains("TutorialIndicator", Host.Look());
            // Escape opens the settings, which inside a scenario offer ReturnToMapButton; leaving
            // this way must record no completion, neither in memory nor in the saved scenario_0
            // entry.
            Host.Run("key Escape");
            Host.Run("wait 0.6");
            Host.Run("click ReturnToMapButton");
            Host.Run("wait 1.5");

            Assert.True(UI.WorldMapUI.IsVisible());
            Assert.DoesNotContain("TutorialIndicator", Host.Look());
            Assert.Null(Player.Find("ScenarioManager"));
            Assert.False(Game.IsInScenario());
            Assert.NotEqual(ScenarioData.State.Completed, First.CurrentState);
            Assert.DoesNotContain("Completed", JsonNode.Parse(File.ReadAllText(SaveFile))["scenario_0"].ToJsonString());
        }

        [Fact]
        public void FocusPausesTheTimelineAndItsVoiceOverAndResumesUnlessWaitingOnACheckPoint()
        {
            Enter();
            // Losing focus prints a voice-over pause on the scenario timeline and freezes the
            // director, so its time after 1 s equals the time read at the pause.
            Assert.Contains("Pause_VO on ScenarioTimeline", Printed("focus off"));
            double paused = Director.time;
            Host.Run("wait 1");
            Assert.Equal(paused, Director.time);
            Assert.Contains("Resume_VO on ScenarioTimeline", Printed("focus on"));
            Assert.Equal(PlayState.Playing, Director.state);

            // Once the timeline waits at a check point, a focus off and on does not restart the
            // director; it stays Paused.
            Host.Run("click SkipButton");
            Until(() => Timeline.TimeLineIsPaused, 3f);
            Host.Run("focus off");
            Host.Run("focus on");
            Assert.Equal(PlayState.Paused, Director.state);

            // A timeline that was set but not played stays still after a pause.
            Timeline.SetPlayableAsset(Director.playableAsset);
            Host.Run("focus off");
            Host.Run("focus on");
            Assert.NotEqual(PlayState.Playing, Director.state);
        }
    }
}
