/*
 * Plays the settings panel, audio, debug displays, camera framing and idle animations from a fresh
 * start, and reads the screen, the save file and what each step prints. Capture swaps the console
 * writer for the length of one action and restores it in a finally block. With sets an environment
 * variable around a Capture and clears it afterwards, so flags read at start-up only affect the
 * Host.Start inside it. Saved reads the save file again on each call, so it sees only what has
 * been written to disk.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using CyreFen;
using Example;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests.Settings
{
    // The jobs of the settings panel, audio, debug displays, framing and the small behaviours, played from the start.
    public class SettingsJobTests : StartFixture
    {
        /// <summary>
        /// Shorthand for the scenario at a given position in the game settings' list.
        /// </summary>
        private static ScenarioData Scenario(int index) => GameSettings.Instance.AllScenarios[index];

        /// <summary>
        /// Reads key.value as a float from the file as it is on disk now, so settings that are
        /// changed but not saved do not show.
        /// </summary>
        private float Saved(string key) => (float)JsonNode.Parse(File.ReadAllText(SaveFile))[key]["value"];

        // What the action prints.
        internal static string Capture(Action action)
        {
            // The old writer is kept so the finally block can restore it even when the action
            // throws; without that, later prints would land in a discarded buffer.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        // What the action prints with an environment variable set.
        internal static string With(string variable, string value, Action action)
        {
            // Setting the variable to null in the finally block removes it, so later starts in the
            // same process run without it.
            Environment.SetEnvironmentVariable(variable, value);
            try
            {
                return Capture(action);
            }
            finally
            {
                Environment.SetEnvironmentVariable(variable, null);
            }
        }

        [Fact]
        public void EscapeOpensTheSettingsWhoseSlidersSetTheVolumesAndBackSavesAndResumes()
        {
            ToWorldMap();
            // The music volume is set to 0.5 before the panel opens, so the slider's shown value
            // is read from the saved game.
            Game.ActiveSaveGame.SetVolume(UserSaveGame.MUSIC_VOLUME, 0.5f, true);

            Host.Run("key Escape");
            Host.Run("wait 1");
            Assert.True(Game.IsGamePaused);
            string screen = Host.Look();
            Assert.Contains("MusicVolume slider 0.5", screen);
            Assert.Contains("UnlockAllButton [button]", screen);
            Assert.DoesNotContain("ReturnToMapButton", screen);

            // A slide applies at once, with the RTPC at 30 (slider 0.3 times 100), but the file
            // keeps 0.5 until Save is clicked.
            Assert.Contains("[Wwise] SetRTPCValue Music_Volume = 30", Printed("slide MusicVolume 0.3"));
            Assert.Equal(0.5f, Saved(UserSaveGame.MUSIC_VOLUME));
            Assert.Contains("PostEvent Play_UI_Confirm", Printed("click SaveButton"));
            Assert.Equal(0.3f, Saved(UserSaveGame.MUSIC_VOLUME));

            // Back also keeps the unsaved 0.7, which is in the file after leaving, and prints a
            // Resume_VO event.
            Host.Run("slide MusicVolume 0.7");
            Assert.Contains("PostEvent Resume_VO", Printed("click SettingsBackButton"));
            Host.Run("wait 1");
            Assert.False(Game.IsGamePaused);
            Assert.DoesNotContain("SettingsPanel", Host.Look());
            Assert.Equal(0.7f, Saved(UserSaveGame.MUSIC_VOLUME));
        }

        [Fact]
        public void TheUnlockButtonsUnlockTheNextWaitingScenarioOrEveryLockedOneAndRefreshTheMap()
        {
            ToWorldMap();
            // Scenario 1 is put in the waiting state first; UnlockNext raises only that scenario
            // to Unlocked, leaves scenario 2 Locked and closes the panel within a second.
            Scenario(1).UpdateState(ScenarioData.State.UnlocksNext);
            Host.Run("click SettingsButton");
            Host.Run("click UnlockNextButton");
            Assert.Equal(ScenarioData.State.Unlocked, Scenario(1).CurrentState);
            Assert.Equal(ScenarioData.State.Locked, Scenario(2).CurrentState);
            Host.Run("wait 1");
            Assert.False(UI.SettingsUIPanel.IsVisible());

            Host.Run("click SettingsButton");
            // UnlockAll raises every scenario to Unlocked or beyond, and the redrawn map shows the
            // LotusCircleNode as available.
            Host.Run("click UnlockAllButton");
            Host.Run("wait 1");
            Assert.All(GameSettings.Instance.AllScenarios, s => Assert.True(s.CurrentState >= ScenarioData.State.Unlocked));
            Assert.Matches("LotusCircleNode.*\\n\\s+Available <image>", Host.Look());
        }

        [Fact]
        public void AudioLoadsBanksAppliesSavedVolumesAndPairsEachMusicWithItsStop()
        {
            // The volumes are saved before Host.Start, so the start-up output shows them applied:
            // 0.4 becomes 40 on both RTPCs.
            Game.ActiveSaveGame.SetVolume(UserSaveGame.MASTER_VOLUME, 0.4f, true);
            Game.ActiveSaveGame.SetVolume(UserSaveGame.BRUSH_VOLUME, 0.4f, true);
            string start = Capture(Host.Start);
            Assert.Contains("[Wwise] LoadBank General", start);
            Assert.Contains("[Wwise] SetRTPCValue Master_Volume = 40", start);
            Assert.Contains("[Wwise] SetRTPCValue BrushSFX_Volume = 40", start);

            Login();
            // The lantern click prints a chime event; only the event's prefix is checked.
            Assert.Contains("PostEvent Play_Chime_", Printed("click Lantern"));
            Host.Run("click StartButton");
            // Going from the title into the scenario stops the theme during the loading wait and
            // starts the scenario's music on Continue; returning to the map prints the scenario's
            // stop before the theme's play.
            Assert.Contains("Stop_Theme_Music", Printed("wait 3"));
            Assert.Contains("Play_Music_StillWater", Printed("click LoadingContinueButton"));
            Host.Run("wait 8");
            Host.Run("key Escape");
            Host.Run("wait 1");
            Assert.Contains("ReturnToMapButton [button]", Host.Look());
            Assert.Matches("Stop_Music_StillWater(.|\\n)*Play_Theme_Music", Printed("click ReturnToMapButton"));
        }

        [Fact]
        public void EachDebugDisplayShowsOnlyWhenItsFlagIsOn()
        {
            // All four flags come in one comma-separated variable; the save data is printed during
            // start only under its flag, and the version display is absent in this run.
            string start = With("CYREFEN_DEBUG", "showFPS,showInGameConsole,printSaveDataAfterLoading,framing", Host.Start);
            Assert.Contains("[Save Data]", start);
            string screen = Host.Look();
            Assert.Contains("FPSDisplay \"60 FPS\"", screen);
            Assert.Contains("ConsoleLog \"Console\"", screen);
            Assert.DoesNotContain("VersionDisplay", screen);
            Assert.Contains("ASPECT RATIO ENFORCER", screen);
            Assert.Contains("DYNAMIC FOV", screen);
            Login();
            // With the flags on, the user display is also absent after login.
            Assert.DoesNotContain("UserDisplay", Host.Look());

            // A second start without the variable prints no save data, drops every debug display
            // and shows the version and user displays instead, the user display at 600x40.
            Assert.DoesNotContain("[Save Data]", Capture(Host.Start));
            Login();
            screen = Host.Look();
            Assert.Contains("VersionDisplay \"Version 1.0.0\"", screen);
            Assert.Contains("UserDisplay \"Playing Offline\" size 600x40", screen);
            Assert.DoesNotContain("FPSDisplay", screen);
            Assert.DoesNotContain("ConsoleLog", screen);
            Assert.DoesNotContain("ENFORCER", screen);
            Assert.Contains("IMGUI \"Screen: 1920x1080", screen);
        }

        [Fact]
        public void TheSmallBehavioursActWhereThePlayerSeesThem()
        {
            // These values are read at start, before any wait, so the comparisons after 4.5 s show
            // that the lantern's swing, the hint's bob and the button's pulse have each moved.
            Transform lantern = Player.Find("Lantern").transform;
            Transform hint = Player.Find("StartHint").transform;
            Assert.Contains("IntroTitle \"CyreFen\" alpha 0.5", Host.Look());
            Vector3 swing = lantern.localEulerAngles, bob = hint.position;
            float pulse = Player.Find("StartButton").transform.localScale.x;
            // The idle hint is absent at first and has appeared once 4.5 s pass with no input.
            Assert.DoesNotContain("IdleHint", Host.Look());
            Host.Run("wait 4.5");
            Assert.Contains("IdleHint \"Press the stone to begin your walk\"", Host.Look());
            Assert.NotEqual(swing, lantern.localEulerAngles);
            Assert.NotEqual(bob, hint.position);
            Assert.NotEqual(pulse, Player.Find("StartButton").transform.localScale.x);

            Login();
            // The website button's call is read from the printed OpenURL line.
            Assert.Contains("OpenURL: https://cyrefen.example/about", Printed("click WebsiteButton"));
            Host.Run("click MapButton");
            Host.Run("wait 1");
            Assert.True(UI.WorldMapUI.IsVisible());
            Host.Run("key Escape");
            Host.Run("wait 1");
            // With the settings open over the map, the gear is shown turned to a negative z angle.
            Assert.Matches("SettingsGear <image> turned \\(0, 0, -\\d", Host.Look());
        }
    }
}
