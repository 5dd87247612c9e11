/*
 * Checks the rules under the scenario jobs by calling ScenarioManager, TimelineManager and the
 * director directly instead of clicking. It covers the order of states and what each change sets,
 * when the ritual counts as active, which brush pick makes the timeline jump, and how a
 * check-point jump searches its track. The last test builds its own timeline with signals at known
 * times, so each jump's target can be read straight from its table of cases.
 */
using System.Linq;
using CyreFen;
using Example;
using StandIn;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;
using GameState = CyreFen.ScenarioManager.GameState;

namespace Tests.Scenario
{
    // The rules the scenario's jobs rest on.
    public class ScenarioRuleTests : ScenarioFixture
    {
        [Fact]
        public void StatesFollowInOrderAndEachChangeRunsTheOldStatesExitThenTheNewStatesEntry()
        {
            // Each OnGotoNextGameState call moves one state on: Arriving, OpeningRitual, Painting,
            // ClosingRitual, Leaving, None. Entering OpeningRitual records scenario 0 as the last
            // played and swaps in the in-game timeline, which ClosingRitual still uses.
            Enter();
            Assert.Same(First.ArrivingTimeLine, Director.playableAsset);

            Scenario.OnGotoNextGameState();
            Assert.Equal(GameState.OpeningRitual, State);
            Assert.Equal(0, Game.ActiveSaveGame.LastScenarioId);
            Assert.Same(First.InGameTimeLine, Director.playableAsset);
            Assert.Equal(PlayState.Playing, Director.state);
            Scenario.OnGotoNextGameState();
            Assert.Equal(GameState.Painting, State);
            Scenario.OnGotoNextGameState();
            Assert.Equal(GameState.ClosingRitual, State);
            Assert.Same(First.InGameTimeLine, Director.playableAsset);

            Scenario.OnGotoNextGameState();
            Assert.Equal(GameState.Leaving, State);
            Assert.Same(First.LeavingTimeLine, Director.playableAsset);
            Assert.True(UI.ArrivingLeavingUIPanel.IsVisible());
            // Completion is only written when Leaving ends: it is not set here, and it is set once
            // the state is None, together with a cleared timeline and stopped music.
            Assert.NotEqual(ScenarioData.State.Completed, First.CurrentState);

            Scenario.OnGotoNextGameState();
            Assert.Equal(GameState.None, State);
            Assert.Null(Director.playableAsset);
            Assert.Equal(ScenarioData.State.Completed, First.CurrentState);
            Assert.False(Game.AudioManager.IsPlayingMusic);
            Assert.False(Game.IsInScenario());
            Host.Run("wait 0.6");
            Assert.True(UI.WorldMapUI.IsVisible());
        }

        [Fact]
        public void TheRitualIsActiveOnlyWhileTheBellHasItsJobToDo()
        {
            Enter();
            // Child 0 of the container is the object that holds the brush slots.
            UnityEngine.GameObject lid = Container.transform.GetChild(0).gameObject;
            Assert.False(Scenario.IsRitualActive);
            // In OpeningRitual the ritual is active only while this child is hidden, and in
            // ClosingRitual only while it is shown; in Arriving and Painting it is never active.
            Scenario.OnGotoNextGameState();
            Assert.True(Scenario.IsRitualActive);
            lid.SetActive(true);
            Assert.False(Scenario.IsRitualActive);
            Scenario.OnGotoNextGameState();
            Assert.False(Scenario.IsRitualActive);
            Scenario.OnGotoNextGameState();
            Assert.True(Scenario.IsRitualActive);
            lid.SetActive(false);
            Assert.False(Scenario.IsRitualActive);
        }

        [Fact]
        public void OnlyTheFirstBrushPickedWhileTheTimelineWaitsJumpsToTheNextCheckPoint()
        {
            ToBrushTutorial();
            double waiting = Director.time;
            // A null pick returns false and leaves the waiting timeline untouched.
            Assert.False(Scenario.SetCurrentBrush(null));
            Assert.True(Timeline.TimeLineIsPaused && Director.time == waiting);

            // The first real pick while the timeline waits returns false, jumps the time to the
            // check point at 5.0 and unpauses the timeline; the second pick returns true and
            // leaves the time at 5.0.
            Assert.False(Scenario.SetCurrentBrush(InSlot(0)));
            Assert.Equal(5.0, Director.time);
            Assert.False(Timeline.TimeLineIsPaused);
            Assert.True(Scenario.SetCurrentBrush(InSlot(1)));
            Assert.Equal(5.0, Director.time);
        }

        [Fact]
        public void AFirstBrushPickedInPaintingBeforeTheTutorialJumpsToo()
        {
            ToOpeningRitual();
            Host.Run("click Bell");
            Until(() => State == GameState.Painting, 1f);
            // The pick comes in Painting before the time reaches 4 s, so before the tutorial's
            // wait, and it still jumps to 5.0.
            Assert.True(Director.time < 4.0);
            Scenario.SetCurrentBrush(InSlot(0));
            Assert.Equal(5.0, Director.time);
        }

        [Fact]
        public void AFirstBrushPickedInTheOpeningRitualDoesNotJumpButTheBrushTutorialThenSkipsItself()
        {
            ToOpeningRitual();
            Host.Run("click Bell");
            double time = Director.time;
            // A pick right after the bell, still in OpeningRitual, leaves the time as it was;
            // later the tutorial's wait skips itself, so past 5.0 the timeline runs on with no
            // indicator.
            Scenario.SetCurrentBrush(InSlot(0));
            Assert.Equal(time, Director.time);

            Until(() => Director.time >= 5.0, 2.5f);
            Assert.False(Timeline.TimeLineIsPaused);
            Assert.DoesNotContain("TutorialIndicator", Host.Look());
        }

        [Fact]
        public void ACheckPointJumpGoesToTheFirstCheckPointOnItsTrackStrictlyAfterThePlayhead()
        {
            // The world map's timeline manager is given a six-second timeline built here; the
            // check-point signal asset is taken from the first marker on output track 1 of the
            // arriving timeline.
            Login();
            TimelineManager manager = UI.WorldMapUI.TimelineManagerGO.GetComponent<TimelineManager>();
            PlayableDirector director = manager.GetComponent<PlayableDirector>();
            SignalAsset checkPoint = ((SignalEmitter)First.ArrivingTimeLine.GetOutputTrack(1).GetMarkers().First()).asset;
            TimelineAsset timeline = Timelines.Create("Search", 6);
            TrackAsset checkPoints = Timelines.AddSignalTrack(timeline);
            // Check points at 4 and 2 go on the signal track out of order, an unrelated signal at
            // 1, and a check point at 3 on a separate marker track; only check points on the
            // signal track become targets.
            Timelines.AddSignal(checkPoints, 4, checkPoint);
            Timelines.AddSignal(checkPoints, 2, checkPoint);
            Timelines.AddSignal(checkPoints, 1, Timelines.Signal("Other"));
            Timelines.AddSignal(Timelines.MarkerTrack(timeline), 3, checkPoint);
            manager.SetPlayableAsset(timeline);

            // From 0 or 1.5 the next check point is 2. From 2 it is 4, because the search looks
            // strictly after the playhead. From 3 it skips the marker track's 3 and lands on 4.
            // From 4 or 5 nothing lies ahead, so the time stays put.
            foreach ((double from, double to) in new[] { (0.0, 2.0), (1.5, 2.0), (2.0, 4.0), (3.0, 4.0), (4.0, 4.0), (5.0, 5.0) })
            {
                director.time = from;
                manager.JumpToNextCheckpointMarker();
                Assert.Equal(to, director.time);
            }
            // A jump also restarts a timeline paused by OnPauseTimeline and clears its paused
            // flag.
            manager.OnPauseTimeline();
            director.time = 0;
            manager.JumpToNextCheckpointMarker();
            Assert.True(director.state == PlayState.Playing && !manager.TimeLineIsPaused);
        }
    }
}
