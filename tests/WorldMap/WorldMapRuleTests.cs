/*
 * Checks the rules underneath the world map jobs. It covers which path a popup names, its progress
 * dots and status text, saves whose path ids don't resolve, how a completion moves successors, the
 * reveal fade, and which scenes a scenario load keeps or replaces. It uses the same save rewriting
 * and screen readers as the job tests.
 */
using System.Text.RegularExpressions;
using CyreFen;
using Example;
using StandIn;
using UnityEngine;
using Xunit;
using SceneManager = CyreFen.SceneManager;

namespace Tests.WorldMap
{
    // The rules the world map's jobs rest on.
    public class WorldMapRuleTests : WorldMapFixture
    {
        [Fact]
        public void ThePopupUsesTheLastPlayedPathWhenTheNodeIsOnItAndElseTheNodesFirstPath()
        {
            // With LotusCircle as the last scenario, the map names the Forest Path, and it is
            // LotusCircle rather than StoneGarden that waits to unlock.
            Game.ActiveSaveGame.SetLastScenario(LotusCircle);
            ToWorldMap();
            Assert.Contains("PathName \"The Forest Path\"", Host.Look());
            Assert.Equal(ScenarioData.State.UnlocksNext, LotusCircle.CurrentState);
            Assert.Equal(ScenarioData.State.Locked, StoneGarden.CurrentState);

            Host.Run("click StillWaterNode");
            // StillWater lies on both paths, so the popup takes the last-played Forest Path and
            // lists Mountain as the crossing path.
            Assert.Contains("PopupPath \"Forest Path\"", Shown("NodePopup"));
            Assert.Contains("CrossingPath \"Mountain Path\"", Shown("NodePopup"));
            Host.Run("click StoneGardenNode");
            // StoneGarden isn't on the Forest Path, so its popup falls back to its first path.
            Assert.Contains("PopupPath \"Mountain Path\"", Shown("NodePopup"));
        }

        [Fact]
        public void ThePopupHasADotPerNonHubScenarioOfThePathLitUpToThisOneAndNoneOnAHub()
        {
            Returning(("scenario_0", "Completed"), ("scenario_1", "Unlocked"));
            ToWorldMap();

            Host.Run("click StoneGardenNode");
            string dots = Shown("Progress");
            // The path has two non-hub scenarios, so there are two dots; one is lit, and it comes
            // before the last dot because StoneGarden is the first of them.
            Assert.Equal(2, Regex.Matches(dots, "ProgressDot").Count);
            Assert.Single(Regex.Matches(dots, "Fill"));
            Assert.True(dots.IndexOf("Fill") < dots.LastIndexOf("ProgressDot"));

            Host.Run("click StillWaterNode");
            // StillWater is the hub, so its popup has no dots.
            Assert.DoesNotContain("ProgressDot", Shown("NodePopup"));
        }

        [Fact]
        public void TheStatusCountsDownTheWholeWaitOrSaysWhyTheNodeIsClosed()
        {
            // 93600 s is 26 h, so the countdown reads 25:59:5x. The ids are numbers, which
            // Returning writes as ints.
            Returning(("scenario_0", "Completed"), ("scenario_1", "UnlocksNext+93600"), ("scenario_2", "Unrevealed"), ("last_scenario_id", 2), ("last_path_id", 1));
            ToWorldMap();
            Assert.Contains("Hidden <image>", Shown("LotusCircleNode"));

            Host.Run("click StoneGardenNode");
            Assert.Matches("PopupStatus \"Come back in 25:59:5\\d\"", Shown("PopupStatus"));
            Host.Run("click CloudTerraceNode");
            Assert.Contains("PopupStatus \"The way there is still hidden.\"", Shown("PopupStatus"));
            Host.Run("click LotusCircleNode");
            // The unrevealed LotusCircle, drawn as Hidden, gives a different reason from the
            // hidden way to CloudTerrace.
            Assert.Contains("PopupStatus \"You can't go here, because you don't know the way.\"", Shown("PopupStatus"));
        }

        [Fact]
        public void ASaveWhosePathDoesNotResolveStillOpensTheMapAndAPopupWithNoPath()
        {
            // Ids of 99 match no scenario or path, and the map must still open.
            Returning(("scenario_1", "Unlocked"), ("last_scenario_id", 99), ("last_path_id", 99));
            ToWorldMap();
            Assert.True(UI.WorldMapUI.IsVisible());

            // Emptying the node's path list gives a popup with no path: the title still shows but
            // no dots appear.
            Player.Find("StoneGardenNode").GetComponent<NodeUI>().PathData.Clear();
            Host.Run("click StoneGardenNode");
            Assert.Contains("PopupTitle \"Stone Garden\"", Shown("NodePopup"));
            Assert.DoesNotContain("ProgressDot", Shown("NodePopup"));
        }

        [Fact]
        public void ACompletionMovesOnlySuccessorsNotFurtherAlongAndAOneScenarioPathIsJudgedByIt()
        {
            Login();
            LotusCircle.UpdateState(ScenarioData.State.Unlocked);
            StillWater.UpdateState(ScenarioData.State.Completed);
            // Completing StillWater makes StoneGarden wait, but LotusCircle, already Unlocked, is
            // left as it is.
            Assert.Equal(ScenarioData.State.UnlocksNext, StoneGarden.CurrentState);
            Assert.Equal(ScenarioData.State.Unlocked, LotusCircle.CurrentState);

            // The private scenario list is set by name, so this path holds only LotusCircle and is
            // judged by that scenario's Unlocked state.
            PathData single = Prirevio.TestUtil.Set(ScriptableObject.CreateInstance<PathData>(), "m_ScenariosInOrder", new System.Collections.Generic.List<ScenarioData> { LotusCircle });
            Assert.True(single.IsPathAvailable() && single.IsPathVisible());
        }

        [Fact]
        public void ARevealFadesTheNodeSegmentAndPathIn()
        {
            Returning(("scenario_2", "Unrevealed"));
            ToWorldMap();
            // Opening the map turns the unrevealed LotusCircle into Locked.
            Assert.Equal(ScenarioData.State.Locked, LotusCircle.CurrentState);
            Host.Run("wait 0.4");

            // At 0.4 s the node and the path's sigil are still fading in, so each shows a partial
            // alpha.
            Assert.Matches("Locked <image> alpha 0\\.\\d+ tint", Shown("LotusCircleNode"));
            Assert.Matches("ForestPathSigil <sigil_forest> alpha 0\\.\\d+", Shown("ForestPath"));
            Host.Run("wait 1");
            Assert.Contains("Locked <image> tint #808080", Shown("LotusCircleNode"));
            Assert.Contains("DottedLine <image> tint #808080", Shown("ForestPathSegment1"));
            Assert.Contains("ForestPathTitle \"Forest Path\"", Shown("ForestPath"));
            // After the fade, no alpha appears anywhere in the path's block.
            Assert.DoesNotContain("alpha", Shown("ForestPath"));
        }

        [Fact]
        public void ASceneReplacesTheNonPersistentScenesAndLoadsOnlyRequiredScenesNotYetLoaded()
        {
            Login();
            foreach (ScenarioData scenario in new[] { StillWater, StoneGarden })
            {
                // Each load is followed by the same wait and continue click a player would make.
                Assert.True(SceneManager.Instance.LoadScene(scenario.SceneData));
                Host.Run("wait 3");
                Host.Run("click LoadingContinueButton");
                Host.Run("wait 1");
            }

            // Loading StoneGarden replaced StillWater and the splash scene but kept CommonScene.
            Assert.False(SceneManager.Instance.IsSceneLoaded(StillWater.SceneData.SceneName));
            Assert.False(SceneManager.Instance.IsSceneLoaded("SplashScene"));
            Assert.True(SceneManager.Instance.IsSceneLoaded(StoneGarden.SceneData.SceneName));
            Assert.True(SceneManager.Instance.IsSceneLoaded("CommonScene"));
            // A single UIManager shows CommonScene was not loaded a second time.
            Assert.Single(Object.FindObjectsByType<UIManager>(FindObjectsSortMode.None));
        }
    }
}
