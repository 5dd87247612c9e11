/*
 * Plays the example through the host's text commands and checks the outcome through the game's
 * singletons, the save file on disk, the screen text from Host.Look and the console output
 * captured by Printed. Each test begins from the game StartFixture started; the last one also
 * starts the host a second time to read the save back.
 */
using System.IO;
using System.Text.Json.Nodes;
using CyreFen;
using Example;
using StandIn;
using UnityEngine;
using Xunit;
using SceneManager = CyreFen.SceneManager;

namespace Tests
{
    // The jobs of "The start", played through the example's scenes as a player would.
    public class StartJobTests : StartFixture
    {
        [Fact]
        public void StartLoadsTheCommonSceneAndTheSaveAndOffersOfflineAndOnlinePlay()
        {
            Assert.True(SceneManager.Instance.IsSceneLoaded("SplashScene") && SceneManager.Instance.IsSceneLoaded("CommonScene"));
            Assert.True(File.Exists(SaveFile));
            Assert.Equal(GameSettings.PlayMode.All, Game.PlayMode);
            Assert.False(Game.IsGameStarted);
            string screen = Host.Look();
            Assert.Contains("OfflineButton [button]", screen);
            Assert.Contains("OnlineButton [button]", screen);

            // A click on a button under the login panel is refused and Run returns the reason as
            // text, so play can't begin before logging in.
            Assert.Equal("MapButton is covered by LoginPanel", Host.Run("click MapButton"));
            Assert.Equal("StartButton is covered by LoginPanel", Host.Run("click StartButton"));
            // Three seconds of waiting must not load a scenario by itself.
            Host.Run("wait 3");
            Assert.False(SceneManager.Instance.IsAnyScenarioLoaded());
        }

        [Fact]
        public void OfflinePlaySavesAStoneImageAndStartsTheGameOnTheIntro()
        {
            Login();

            int stone = Game.ActiveSaveGame.StoneImgId;
            Assert.InRange(stone, 0, GameSettings.Instance.AllStoneImages.Count - 1);
            // The save file stores each field as an object with a value member, here stone_img_id.
            Assert.Equal(stone, (int)JsonNode.Parse(File.ReadAllText(SaveFile))["stone_img_id"]["value"]);
            Assert.True(Game.IsGameStarted);
            Assert.Equal(GameSettings.PlayMode.Offline, Game.PlayMode);
            Assert.True(Game.AudioManager.IsPlayingMusic);
            string screen = Host.Look();
            Assert.DoesNotContain("LoginPanel", screen);
            Assert.Contains("StartButton [button]", screen);
        }

        [Fact]
        public void TheIntroButtonLoadsTheFirstScenarioWhileItIsNotCompleted()
        {
            Login();
            Host.Run("click StartButton");
            // Fourteen seconds cover the loading, yet the game state stays unset until the loading
            // screen's continue button is pressed.
            Assert.DoesNotContain("Setting game state", Printed("wait 14"));

            Assert.True(SceneManager.Instance.WaitingForLoadingScreenClick);
            Assert.Contains("LoadingContinueButton [button]", Host.Look());
            // The loading panel still covers the scene, so Bell can't be clicked yet.
            Assert.Equal("Bell is covered by LoadingPanel", Host.Run("click Bell"));
            Host.Run("click LoadingContinueButton");
            Assert.Contains("Setting game state to Arriving", Printed("wait 1"));
            Assert.Contains("SubtitleText \"Still Water. A pond at dawn.\"", Host.Look());

            Assert.True(SceneManager.Instance.IsSceneLoaded(First.SceneData.SceneName));
            Assert.False(SceneManager.Instance.IsSceneLoaded("SplashScene"));
            Assert.Null(Player.Find("LoadingPanel"));
            Assert.Null(Player.Find("IntroPanel"));
        }

        [Fact]
        public void TheIntroButtonShowsTheWorldMapWithThePlayerOnTheLastScenarioOnceItIsCompleted()
        {
            ToWorldMap();

            Assert.True(UI.WorldMapUI.IsVisible());
            Assert.Contains("PathName \"The Mountain Path\"", Host.Look());
            NodeUI node = UI.WorldMapUI.CurrentNode;
            Assert.Same(First, node.ScenarioData);
            Vector2 marker = Player.Find("PlayerMarker(Clone)").GetComponent<RectTransform>().anchoredPosition;
            // The player marker sits 60 units above the current node's anchored position.
            Assert.Equal(node.GetComponent<RectTransform>().anchoredPosition + new Vector2(0f, 60f), marker);
        }

        [Fact]
        public void OnTheWorldMapEscapeTogglesTheSettingsAndFocusPausesTheGame()
        {
            ToWorldMap();

            Host.Run("key Escape");
            Host.Run("wait 1");
            Assert.True(UI.SettingsUIPanel.IsVisible());
            Host.Run("key Escape");
            Host.Run("wait 1");
            Assert.False(UI.SettingsUIPanel.IsVisible());

            // Losing focus pauses the game and posts Pause_VO on the world map timeline; regaining
            // it posts Resume_VO and unpauses.
            Assert.Contains("PostEvent Pause_VO on WorldMapTimeline", Printed("focus off"));
            Assert.True(Game.IsGamePaused);
            Assert.Contains("PostEvent Resume_VO on WorldMapTimeline", Printed("focus on"));
            Assert.False(Game.IsGamePaused);
        }

        [Fact]
        public void QuitWritesTheSaveAndTheNextRunKeepsTheStoneImage()
        {
            Login();
            int stone = Game.ActiveSaveGame.StoneImgId;
            // Deleting the save first shows that quit writes it anew rather than leaving the file
            // from login.
            File.Delete(SaveFile);

            Host.Run("quit");
            Assert.True(Host.HasQuit);
            Assert.True(File.Exists(SaveFile));

            // A second start in the same test reads the save back; the stone image survives both
            // the start and the next login.
            Host.Start();
            Assert.Equal(stone, Game.ActiveSaveGame.StoneImgId);
            Login();
            Assert.Equal(stone, Game.ActiveSaveGame.StoneImgId);
        }
    }
}
