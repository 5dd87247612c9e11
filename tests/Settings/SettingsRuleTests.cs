/*
 * Checks the rules under the settings jobs directly: that each volume slider drives only its own
 * RTPC and save key, how AudioManager pairs each music start with its stop, and how the camera
 * rect, canvas match and field of view follow the screen size. The framing test runs Host.Start
 * inside With, so each screen size applies to that start only.
 */
using System.IO;
using System.Text.Json.Nodes;
using CyreFen;
using Example;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Settings
{
    // The rules the settings, audio and framing jobs rest on.
    public class SettingsRuleTests : StartFixture
    {
        [Fact]
        public void EachVolumeSliderDrivesItsOwnRtpcAndSaveKey()
        {
            ToWorldMap();
            Host.Run("key Escape");
            (string slider, string rtpc, string key)[] volumes =
            {
                ("MasterVolume", "Master_Volume", UserSaveGame.MASTER_VOLUME),
                ("MusicVolume", "Music_Volume", UserSaveGame.MUSIC_VOLUME),
                ("SFXVolume", "SFX_Volume", UserSaveGame.SFX_VOLUME),
                ("VoiceoverVolume", "Voiceover_Volume", UserSaveGame.VOICE_OVER_VOLUME),
                ("BrushSFXVolume", "BrushSFX_Volume", UserSaveGame.BRUSH_VOLUME),
                ("AmbienceVolume", "Ambience_Volume", UserSaveGame.AMBIENCE_VOLUME)
            };
            // Slider i is set to 0.(i+1), from 0.1 to 0.6, so a mixed-up pairing shows as a wrong
            // number; each RTPC must read the value times 100, for example 0.3 as 30, to three
            // decimal places.
            for (int i = 0; i < volumes.Length; i++)
            {
                Host.Run($"slide {volumes[i].slider} 0.{i + 1}");
                Assert.Equal((i + 1) * 10f, Wwise.GetRTPC(volumes[i].rtpc).Value, 3);
            }
            Host.Run("click SaveButton");
            JsonNode save = JsonNode.Parse(File.ReadAllText(SaveFile));
            for (int i = 0; i < volumes.Length; i++)
            {
                // After one Save, each key holds its own tenth both in the file and in the active
                // save game.
                Assert.Equal((i + 1) / 10f, (float)save[volumes[i].key]["value"]);
                Assert.Equal((i + 1) / 10f, Game.ActiveSaveGame.GetVolume(volumes[i].key));
            }
        }

        [Fact]
        public void MusicIsStartedOnceAndEachStartIsStoppedByItsOwnStopWhenReplaced()
        {
            Login();
            AudioManager audio = Game.AudioManager;
            uint Id(string name) => Wwise.Event(name).Id;

            // Playing the theme that already plays posts nothing; replacing it posts the old stop
            // and then the new play, exactly these two lines.
            Assert.DoesNotContain("PostEvent", SettingsJobTests.Capture(() => audio.PlayMusic(Id("Play_Theme_Music"), Id("Stop_Theme_Music"))));
            Assert.Equal("[Wwise] PostEvent Stop_Theme_Music on AudioManager\n[Wwise] PostEvent Play_A on AudioManager\n",
                SettingsJobTests.Capture(() => audio.PlayMusic(Id("Play_A"), Id("Stop_A"))).ReplaceLineEndings("\n"));
            // StopMusic posts the stored stop event and clears the playing flag.
            Assert.Contains("PostEvent Stop_A", SettingsJobTests.Capture(audio.StopMusic));
            Assert.False(audio.IsPlayingMusic);

            // With stop id 0, StopMusic posts nothing and the music still counts as playing; a
            // later PlayMusic still posts its own play.
            audio.PlayMusic(Id("Play_B"), 0);
            Assert.DoesNotContain("PostEvent", SettingsJobTests.Capture(audio.StopMusic));
            Assert.True(audio.IsPlayingMusic);
            Assert.Contains("Play_C", SettingsJobTests.Capture(() => audio.PlayMusic(Id("Play_C"), Id("Stop_C"))));
        }

        /// <summary>
        /// At 1024x768 (4:3) the 16:9 view is letterboxed to height 0.75, with 0.125 bars top and
        /// bottom, a match of 0.2 and the field of view widened to 62.25. At 2560x1080 it is
        /// pillarboxed to width 0.75, with 0.125 on each side, a match of 0.8 and the field of view
        /// at 60.
        /// </summary>
        [Theory]
        [InlineData("1920x1080", 0f, 0f, 1f, 1f, 0.5f, 60f)]
        [InlineData("1024x768", 0f, 0.125f, 1f, 0.75f, 0.2f, 62.25f)]
        [InlineData("2560x1080", 0.125f, 0f, 0.75f, 1f, 0.8f, 60f)]
        public void TheCameraIsFramedToSixteenByNineAndTheCanvasMatchAndFieldOfViewFollowTheScreen(string size, float x, float y, float width, float height, float match, float fov)
        {
            SettingsJobTests.With("UNITY_SCREEN_SIZE", size, () =>
            {
                Host.Start();
                Camera main = Camera.main;
                Assert.Equal(new Rect(x, y, width, height), main.rect, new RectClose());
                Assert.Equal(fov, main.fieldOfView, 1);
                Assert.Equal(match, Player.Find("UICanvas").GetComponent<CanvasScaler>().matchWidthOrHeight);
            });
            // After the start, and outside With, the user display is 600 wide whatever the screen
            // size.
            Assert.Equal(600f, ((RectTransform)Player.Find("UserDisplay").transform).rect.width);
        }

        private sealed class RectClose : System.Collections.Generic.IEqualityComparer<Rect>
        {
            /// <summary>
            /// Rects count as equal when the summed absolute differences of x, y, width and height
            /// stay under 0.001; GetHashCode returns 0 so hashing never separates rects that Equals
            /// treats as equal.
            /// </summary>
            public bool Equals(Rect a, Rect b) => Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) + Mathf.Abs(a.width - b.width) + Mathf.Abs(a.height - b.height) < 1e-3f;

            public int GetHashCode(Rect rect) => 0;
        }
    }
}
