/*
 * Plays the world map jobs end to end through the host's text commands ("click", "hover", "wait")
 * and checks what appears on the screen. Shown returns an object's block of screen lines, and
 * Children returns the names of its direct children. Returning rewrites the save and restarts the
 * game first, so a test can start from chosen scenario states; tests that skip it use the fresh
 * save's states.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using CyreFen;
using Example;
using SimpleJSON;
using StandIn;
using UnityEngine;
using Xunit;
using SceneManager = CyreFen.SceneManager;

namespace Tests.WorldMap
{
    // The jobs of "World map, node popup, starting a scenario, and the end scene", played as a player would.
    public class WorldMapJobTests : WorldMapFixture
    {
        [Fact]
        public void TheMapShowsRevealedPathsAndEachNodeAndSegmentInItsStateAndAHoveredNodePulses()
        {
            // StillWater is completed, StoneGarden is open, CloudTerrace unlocks in an hour, and
            // LotusCircle is unrevealed, which keeps it and its Forest Path off the screen.
            Returning(("scenario_0", "Completed"), ("scenario_1", "Unlocked"), ("scenario_3", "UnlocksNext+3600"), ("scenario_2", "Unrevealed"));
            ToWorldMap();

            Assert.Contains("MountainPathSigil <sigil_mountain>", Shown("MountainPath"));
            Assert.Contains("MountainPathTitle \"Mountain Path\"", Shown("MountainPath"));
            // Shown returns "" when no line starts with the name, so this asserts the path isn't
            // drawn at all.
            Assert.Equal("", Shown("ForestPath"));
            // Children strips a trailing " <image>", so the image-only children compare by bare
            // name, while CloudTerrace's tinted Locked keeps its full text.
            Assert.Equal(new[] { "Available", "Completed", "Scenery" }, Children("StillWaterNode"));
            Assert.Equal(new[] { "Available", "Scenery" }, Children("StoneGardenNode"));
            Assert.Equal(new[] { "Locked <image> tint #808080", "UnlocksNext" }, Children("CloudTerraceNode"));
            Assert.Equal("", Shown("LotusCircleNode"));
            // Revealed segments are drawn as tinted solid lines; the segment past the open node
            // stays dotted.
            Assert.Contains("Line <image> tint #FFCC4C", Shown("MountainPathSegment1"));
            Assert.EndsWith("DottedLine <image>", Shown("MountainPathSegment2"));

            Assert.Contains("PostEvent Play_Node_Hover", Printed("hover StoneGardenNode"));
            Host.Run("wait 0.1");
            // While hovered, the node shows a scale starting with "1.", and the position (-300,
            // 100) is the anchor the marker test builds on.
            Assert.StartsWith("StoneGardenNode @(-300, 100) scale 1.", Shown("StoneGardenNode").TrimStart());
            Assert.Contains("PostEvent Play_Node_Unhover", Printed("leave StoneGardenNode"));
            Host.Run("wait 0.3");
            // 0.3 s after the pointer leaves, the line ends right after the position, so no scale
            // is shown any more.
            Assert.StartsWith("StoneGardenNode @(-300, 100)\n", Shown("StoneGardenNode").TrimStart());
            // Hovering an unrevealed node posts no sound.
            Assert.Equal("", Printed("hover LotusCircleNode"));
        }

        [Fact]
        public void ClickingANodeMovesTheMarkerThereAndOpensItsPopup()
        {
            // The other player's last scenario is id 1, so "Aiko" is expected in StoneGarden's
            // popup and not in LotusCircle's.
            Game.SetOtherPlayers(new List<FirebaseManager.FirebaseUserData>
            {
                new FirebaseManager.FirebaseUserData { playerName = "Aiko", lastScenarioId = 1, stoneImgId = 2 }
            });
            ToWorldMap();
            Assert.Null(Player.Find("NodePopup"));

            Host.Run("click StoneGardenNode");
            // The marker sits at (-300, 160), 60 units above the node's (-300, 100).
            Assert.Equal(new Vector2(-300f, 160f), Player.Find("PlayerMarker(Clone)").GetComponent<RectTransform>().anchoredPosition);
            string popup = Shown("NodePopup");
            Assert.Contains("PopupTitle \"Unknown place\"", popup);
            Assert.Contains("PopupPath \"Mountain Path\"", popup);
            Assert.Contains("Name \"Aiko\"", popup);
            Assert.Contains("Name \"Journeyer\"", popup);
            // On a fresh save StoneGarden waits 86400 s (24:00:00), so a few seconds later the
            // countdown reads 23:59:5x; \d tolerates the elapsed seconds.
            Assert.Matches("PopupStatus \"Come back in 23:59:5\\d\"", popup);
            Assert.DoesNotContain("StartScenarioButton", popup);

            Host.Run("click LotusCircleNode");
            popup = Shown("NodePopup");
            Assert.Contains("PopupPath \"Forest Path\"", popup);
            Assert.Contains("PopupStatus \"The way there is still hidden.\"", popup);
            Assert.DoesNotContain("Aiko", popup);

            // Clicking another node replaces the popup's contents; the open node shows its title,
            // the crossing path and a start button, but no status.
            Host.Run("click StillWaterNode");
            popup = Shown("NodePopup");
            Assert.Contains("PopupTitle \"Still Water\"", popup);
            Assert.Contains("CrossingPath \"Forest Path\"", popup);
            Assert.Contains("StartScenarioButton [button]", popup);
            Assert.DoesNotContain("PopupStatus", popup);
        }

        [Fact]
        public void TheStartButtonLoadsTheScenarioBehindTheLoadingPanelAndItBeginsAfterTheClick()
        {
            ToWorldMap();
            Host.Run("click StillWaterNode");
            Host.Run("click StartScenarioButton");
            Host.Run("wait 0.25");
            // "alpha 0." shows the loading panel part way through its fade at 0.25 s.
            Assert.Contains("LoadingPanel alpha 0.", Host.Look());
            // The scenario music must not start during loading; it waits for the continue click.
            Assert.DoesNotContain("PostEvent Play_Music_StillWater", Printed("wait 3"));

            Assert.False(UI.WorldMapUI.IsVisible());
            Assert.True(SceneManager.Instance.IsSceneLoaded(StillWater.SceneData.SceneName));
            // Loading the scenario also unloads the splash scene.
            Assert.False(SceneManager.Instance.IsSceneLoaded("SplashScene"));
            Assert.Contains("LoadingContinueButton [button]", Host.Look());
            Assert.Contains("PostEvent Play_Music_StillWater", Printed("click LoadingContinueButton"));
            Host.Run("wait 1");
            // One second after continuing, the loading panel is removed.
            Assert.Null(Player.Find("LoadingPanel"));
            Assert.Contains("ArrivingSigil <sigil_mountain>", Host.Look());
        }

        [Fact]
        public void TheDebugSceneButtonsLoadAndUnloadAScenarioTheSameWay()
        {
            Login();
            Host.Run("click LoadSceneButton");
            Host.Run("wait 3");
            Assert.True(SceneManager.Instance.IsSceneLoaded(StillWater.SceneData.SceneName));
            Host.Run("click LoadingContinueButton");
            Host.Run("wait 1");

            Host.Run("click UnloadSceneButton");
            Host.Run("wait 0.75");
            // 0.75 s into the unload, the loading panel covers the transition.
            Assert.Contains("LoadingPanel", Host.Look());
            Host.Run("wait 1.5");
            // After 2.25 s in all, the scene is gone and the panel is removed.
            Assert.False(SceneManager.Instance.IsSceneLoaded(StillWater.SceneData.SceneName));
            Assert.Null(Player.Find("LoadingPanel"));
        }

        [Fact]
        public void AfterACompletionTheNextScenarioOnTheLastPathWaitsAndThenBecomesStartable()
        {
            ToWorldMap();
            Host.Run("click StoneGardenNode");
            Assert.Matches("Come back in 23:59:5\\d", Shown("PopupStatus"));
            // Reading the unlock time from the save file shows the waiting state was already
            // written to disk.
            long unlocks = (long)JsonNode.Parse(File.ReadAllText(SaveFile))["scenario_1"]["value"]["set_to_unlocks_next_time"];
            // 86400 s is 24 h; the range allows up to two seconds between writing the save and
            // this check.
            Assert.InRange(unlocks - System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 86398, 86400);
            // Only the next scenario on the path starts waiting; LotusCircle stays Locked.
            Assert.Equal(ScenarioData.State.Locked, LotusCircle.CurrentState);

            // The wait is over: the scenario's unlock time lies in the past, loaded as the game loads it from the save.
            JSONNode passed = StoneGarden.SaveToJSON();
            // Setting the time one second in the past and loading it back goes through the same
            // LoadFromJSON as a real save.
            passed["set_to_unlocks_next_time"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1;
            StoneGarden.LoadFromJSON(passed);
            // The popup is already open, so one short wait must be enough for it to refresh to the
            // opened state without another click.
            Host.Run("wait 0.1");

            Assert.Equal(ScenarioData.State.Unlocked, StoneGarden.CurrentState);
            Assert.Contains("PopupTitle \"Stone Garden\"", Shown("NodePopup"));
            Assert.Contains("StartScenarioButton [button]", Shown("NodePopup"));
            Assert.Equal(new[] { "Available", "Scenery" }, Children("StoneGardenNode"));
        }

        [Fact]
        public void TheBackButtonPausesAndOpensTheEndSceneWhoseButtonsSignUpSurveyRestartAndQuit()
        {
            ToWorldMap();
            Host.Run("click CloseButton");
            Assert.True(Game.IsGamePaused);
            Host.Run("wait 3");
            Assert.Contains("EndText \"Thank you for walking with us. Join the fellowship to keep your stones.\"", Host.Look());

            Host.Run("click JoinButton");
            // The sign-up flag is set on the active save as soon as Join is clicked.
            Assert.True(Game.ActiveSaveGame.SignUpClicked);
            // The survey button opens a survey URL whose query carries the game version.
            Assert.Contains("OpenURL: https://survey.cyrefen.example/feedback?version=1.0.0", Printed("click SurveyButton"));
            Host.Run("click QuitButton");
            Assert.True(Host.HasQuit);
            // The flag is in the save file after quitting.
            Assert.True((bool)JsonNode.Parse(File.ReadAllText(SaveFile))["sign_up_clicked"]["value"]);

            // Restarting on the same save makes the end scene drop the join sentence and the Join
            // button.
            Host.Start();
            ToWorldMap();
            Host.Run("click CloseButton");
            Host.Run("wait 3");
            Assert.Contains("EndText \"Thank you for walking with us.\"", Host.Look());
            Assert.Null(Player.Find("JoinButton"));
            // Restart resumes the voice-over and unpauses the game before returning to the splash
            // scene.
            Assert.Contains("Resume_VO", Printed("click RestartButton"));
            Assert.False(Game.IsGamePaused);
            Host.Run("wait 2");
            Assert.True(SceneManager.Instance.IsSceneLoaded("SplashScene"));
            Assert.False(SceneManager.Instance.IsSceneLoaded("EndGameScene"));
            Assert.Contains("StartButton [button]", Shown("IntroPanel"));
        }

        // The names (and what they show) of an object's children on the screen.
        private static string[] Children(string name)
        {
            // Shown(name) is this object's block of lines, and its first line is the object
            // itself.
            string[] lines = Shown(name).Split('\n');
            // Direct children are indented two spaces deeper than the object, so deeper lines are
            // left out.
            int indent = lines[0].Length - lines[0].TrimStart().Length + 2;
            // 8 is the length of " <image>", so "Available <image>" becomes "Available"; lines
            // with text after <image> keep it.
            return System.Array.ConvertAll(System.Array.FindAll(lines, line => line.Length - line.TrimStart().Length == indent),
                line => line.Trim().EndsWith(" <image>") ? line.Trim()[..^8] : line.Trim());
        }
    }
}
