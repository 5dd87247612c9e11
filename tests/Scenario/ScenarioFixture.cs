using System;
using CyreFen;
using Example;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

namespace Tests.Scenario
{
    // The start, then offline play into the first scenario (Still Water) with the skip button's debug flag on.
    public abstract class ScenarioFixture : StartFixture
    {
        protected static ScenarioManager Scenario => ScenarioManager.Instance;

        protected static TimelineManager Timeline => Scenario.TimelineManagerGO.GetComponent<TimelineManager>();

        protected static PlayableDirector Director => Scenario.TimelineManagerGO.GetComponent<PlayableDirector>();

        protected static BrushContainer Container => UnityEngine.Object.FindFirstObjectByType<BrushContainer>();

        protected static ScenarioManager.GameState State => Scenario.CurrentGameState;

        protected static void Enter()
        {
            Login();
            Prirevio.TestUtil.Set(GameSettings.Instance, "showSkipVOButton", true);
            Host.Run("click StartButton");
            Host.Run("wait 3");
            Host.Run("click LoadingContinueButton");
            Host.Run("wait 0.5");
            Assert.Equal(ScenarioManager.GameState.Arriving, State);
        }

        // Waits (a tenth of a second at a time) until the condition holds; fails after the seconds given.
        protected static void Until(Func<bool> condition, float seconds)
        {
            for (float waited = 0f; !condition(); waited += 0.1f)
            {
                Assert.True(waited < seconds, "still waiting after " + seconds + " s");
                Host.Run("wait 0.1");
            }
        }

        // Into the opening ritual, where the timeline waits for the bell.
        protected static void ToOpeningRitual()
        {
            Enter();
            Host.Run("click SkipButton");
            Until(() => Timeline.TimeLineIsPaused, 3f);
        }

        // The bell rung, both brushes out; the timeline waits for the first brush.
        protected static void ToBrushTutorial()
        {
            ToOpeningRitual();
            Host.Run("click Bell");
            Until(() => State == ScenarioManager.GameState.Painting && Timeline.TimeLineIsPaused, 4f);
        }

        // The brush spawned in a slot (0: RoundBrush, 1: FlatBrush), active or not.
        protected static Brush InSlot(int slot) => Container.transform.GetChild(0).GetChild(slot).GetChild(0).GetComponent<Brush>();
    }
}
