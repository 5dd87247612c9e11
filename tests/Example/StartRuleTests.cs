/*
 * Drives the start through the host's text commands (wait, click, focus) and checks scene loading,
 * panel animations, the panel stack that the vignette closes, and pausing. Each test logs in or
 * reaches the world map through the fixture first, except the pause test, which also checks the
 * state before login. Timed checks read a value partway through an animation after a short wait
 * and again after a longer one, so the wait lengths decide which phase each assertion sees.
 */
using CyreFen;
using Example;
using StandIn;
using UnityEngine;
using Xunit;
using SceneManager = CyreFen.SceneManager;

namespace Tests
{
    // The rules the jobs of "The start" rest on: scene loading, panel animations and stack, pausing.
    public class StartRuleTests : StartFixture
    {
        /// <summary>
        /// Passing true makes the search include the loading panel while it is inactive, and its
        /// CanvasGroup alpha shows how far the fade has gone.
        /// </summary>
        private static CanvasGroup LoadingPanel => SceneManager.Instance.gameObject.GetComponentsInChildren<InGameLoadingUIPanel>(true)[0].GetComponent<CanvasGroup>();

        [Fact]
        public void LoadingASceneFadesThePanelInUnloadsTheOthersAndWaitsForTheClick()
        {
            Login();
            int loaded = 0;
            // Counting the loaded event lets the test show that it fires only after the continue
            // click, not as soon as the scene has loaded.
            SceneManager.Instance.OnSceneLoadedEvent.AddListener(() => loaded++);
            Assert.True(SceneManager.Instance.LoadScene(First.SceneData));

            // A quarter second in, the fade is partway, so alpha lies strictly between 0.1 and 0.9
            // and the indicator is still there.
            Host.Run("wait 0.25");
            Assert.InRange(LoadingPanel.alpha, 0.1f, 0.9f);
            Assert.NotNull(Player.Find("LoadingIndicator"));
            // Two seconds later the panel is fully opaque and the indicator and intro panel are
            // gone, yet the loaded event has not fired because it waits for the click.
            Host.Run("wait 2");
            Assert.Equal(1f, LoadingPanel.alpha);
            Assert.Null(Player.Find("LoadingIndicator"));
            Assert.Null(Player.Find("IntroPanel"));
            Assert.Equal(0, loaded);

            // After the click and a second's wait, the event has fired once, the panel is inactive
            // and the common scene is still loaded.
            Host.Run("click LoadingContinueButton");
            Host.Run("wait 1");
            Assert.Equal(1, loaded);
            Assert.False(LoadingPanel.gameObject.activeSelf);
            Assert.True(SceneManager.Instance.IsSceneLoaded("CommonScene"));
        }

        [Fact]
        public void UnloadingASceneHappensBehindTheLoadingPanel()
        {
            Login();
            SceneManager.Instance.LoadScene(GameSettings.Instance.EndGameScene);
            // Three seconds are enough for the end scene's panel to exist, without any continue
            // click.
            Host.Run("wait 3");
            Assert.NotNull(Player.Find("EndPanel"));

            SceneManager.Instance.UnloadScene(GameSettings.Instance.EndGameScene);
            // By 0.75 s the panel covers the screen, so the unload is hidden. 1.5 s later the
            // scene is gone and the panel is inactive again.
            Host.Run("wait 0.75");
            Assert.Equal(1f, LoadingPanel.alpha);
            Host.Run("wait 1.5");
            Assert.False(SceneManager.Instance.IsSceneLoaded("EndGameScene"));
            Assert.Null(Player.Find("EndPanel"));
            Assert.False(LoadingPanel.gameObject.activeSelf);
        }

        [Fact]
        public void PanelsScaleOrFadeInAndOutAndAreHiddenOnlyWhenTheAnimationEnds()
        {
            Login();
            SettingsUIPanel scaled = UI.SettingsUIPanel;
            // With the arguments (false, true) the show animates scale. At 0.1 s the x scale lies
            // between 0.05 and 0.95, and at 0.6 s it is exactly one.
            scaled.Show(false, true);
            Host.Run("wait 0.1");
            Assert.InRange(scaled.transform.localScale.x, 0.05f, 0.95f);
            Host.Run("wait 0.5");
            Assert.Equal(Vector3.one, scaled.transform.localScale);
            scaled.Hide(false, true);
            Host.Run("wait 0.25");
            // A quarter second into the hide, the panel still counts as visible. It counts as
            // hidden only after the animation ends.
            Assert.True(scaled.IsVisible());
            Host.Run("wait 0.5");
            Assert.False(scaled.IsVisible());

            FullScreenUIPanel faded = UI.ArrivingLeavingUIPanel;
            CanvasGroup group = faded.GetComponent<CanvasGroup>();
            faded.Show(false, true);
            Host.Run("wait 0.25");
            Assert.InRange(group.alpha, 0.1f, 0.9f);
            faded.Hide(false, true);
            Host.Run("wait 0.6");
            Assert.Equal(0f, group.alpha);
            Assert.False(faded.IsVisible());
            // With true as the first argument, the show completes within the call, with no wait:
            // the panel is visible and alpha is exactly 1.
            faded.Show(true, true);
            Assert.True(faded.IsVisible() && group.alpha == 1f);

            // A show while the hide still runs stops the hide.
            faded.Hide(false, true);
            Host.Run("wait 0.25");
            faded.Show(false, true);
            Host.Run("wait 1");
            // This would fail if the stopped hide later deactivated the panel or left alpha short
            // of 1.
            Assert.True(faded.IsVisible() && group.alpha == 1f);
        }

        [Fact]
        public void TheVignetteClosesOnlyTheTopPanel()
        {
            ToWorldMap();
            // Opening settings over the world map puts two panels on the stack, and the vignette
            // click closes only settings.
            Host.Run("click SettingsButton");
            Host.Run("wait 1");
            Assert.True(UI.SettingsUIPanel.IsVisible());

            Host.Run("click SettingsVignette");
            Host.Run("wait 1");
            Assert.False(UI.SettingsUIPanel.IsVisible());
            Assert.True(UI.WorldMapUI.IsVisible());

            // Calling OnVignettePressed directly acts like the click and now closes the map, which
            // is the new top.
            UI.OnVignettePressed();
            Host.Run("wait 1");
            Assert.False(UI.WorldMapUI.IsVisible());

            // A panel unsubscribed while shown leaves the stack, so the vignette reaches the one below.
            UI.WorldMapUI.Show();
            Host.Run("click SettingsButton");
            Host.Run("wait 1");
            UI.UnsubscribeFullScreenUIPanel(UI.SettingsUIPanel);
            UI.OnVignettePressed();
            Host.Run("wait 1");
            Assert.False(UI.WorldMapUI.IsVisible());
        }

        [Fact]
        public void TheGamePausesOnlyAfterLogin()
        {
            int pauses = 0;
            // The listener counts pause events. Before Login, losing focus neither pauses the game
            // nor fires the event.
            Game.onGamePausedEvent.AddListener(paused => pauses++);
            Host.Run("focus off");
            Assert.False(Game.IsGamePaused);
            Assert.Equal(0, pauses);
            // Focus comes back before login, so the later "focus off" is a fresh loss of focus.
            Host.Run("focus on");

            Login();
            // After login the same loss of focus pauses the game and fires the event exactly once.
            Host.Run("focus off");
            Assert.True(Game.IsGamePaused);
            Assert.Equal(1, pauses);
        }
    }
}
