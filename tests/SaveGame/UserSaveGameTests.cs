/*
 * Exercises UserSaveGame's JSON settings file, with the persistent data path pointed at a fresh
 * temporary directory for each test through UNITY_PERSISTENT_DATA_PATH. The constructor clears the
 * static GameSettings instance and registers a settings asset holding three scenarios, two brushes
 * and two paths; Dispose restores the variable and removes the directory. Each test starts a save
 * with Started, then inspects the file through ReadFile or seeds it beforehand through WriteFile.
 * The expected file holds one object with a type and a value per key: the 14 Defaults,
 * last_time_played, one scenario_<id> per scenario and one brush_<id> per brush, 20 keys in all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyreFen;
using SimpleJSON;
using StandIn;
using UnityEngine;
using Tests.Prirevio;
using Xunit;
using State = CyreFen.ScenarioData.State;

namespace Tests.SaveGame
{
    public class UserSaveGameTests : IDisposable
    {
        // Plain settings that GetDefaultSettings writes: "key type value" (last_time_played is stamped by Save).
        static readonly string[] Defaults =
        {
            "language_code string en-GB", "player_name string Journeyer", "player_id string ", "stone_img_id int -1",
            "group_id int -1", "sign_up_clicked bool false", "master_volume float 1", "music_volume float 1",
            "sfx_volume float 1", "voiceover_volume float 1", "ambience_volume float 1", "brush_volume float 1",
            "last_scenario_id int 0", "last_path_id int 0",
        };

        /// <summary>
        /// A GUID in "N" form makes each test's directory unique, so no test reads another test's
        /// file.
        /// </summary>
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "savegame-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so that Dispose can restore the variable after the test.
        /// </summary>
        readonly string m_PreviousDir = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        readonly ScenarioData m_First, m_Second, m_Hub;
        readonly BrushData m_Red, m_Blue;

        public UserSaveGameTests()
        {
            Player.Reset();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_Dir);
            // Cleared here and again in Dispose so that no GameSettings instance carries over
            // between tests.
            TestUtil.SetStatic(typeof(GameSettings), "instance", null);
            m_First = Scenario(1, false);
            m_Second = Scenario(2, false);
            // Scenario 3 is the hub, which starts unlocked just like the first scenario.
            m_Hub = Scenario(3, true);
            m_Red = Brush("red", true);
            m_Blue = Brush("blue", false);
            GameSettings settings = ScriptableObject.CreateInstance<GameSettings>();
            TestUtil.Set(settings, "allScenarios", new List<ScenarioData> { m_First, m_Second, m_Hub });
            TestUtil.Set(settings, "allBrushes", new List<BrushData> { m_Red, m_Blue });
            // Path 11 lists scenario 2 first and comes before path 10, where scenario 2 is second.
            // The last-scenario test still expects path 10, the path where scenario 2 is furthest
            // along.
            TestUtil.Set(settings, "allPaths", new List<PathData> { NewPath(11, m_Second, m_Hub), NewPath(10, m_First, m_Second) });
            Player.Validate(settings);
            Assets.Register("GameSettings", settings);
        }

        public void Dispose()
        {
            // Undoes the constructor so that later tests see neither this settings singleton nor
            // this directory.
            TestUtil.SetStatic(typeof(GameSettings), "instance", null);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_PreviousDir);
            if (Directory.Exists(m_Dir))
                Directory.Delete(m_Dir, true);
        }

        /// <summary>
        /// The save lives at &lt;persistent path&gt;/Settings/UserSaveGame.json.
        /// </summary>
        string FilePath => Path.Combine(m_Dir, "Settings", "UserSaveGame.json");

        JSONNode ReadFile() => JSON.Parse(File.ReadAllText(FilePath));

        void WriteFile(string text)
        {
            // The fresh temporary directory has no Settings folder yet when a test seeds the file
            // before any save.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, text);
        }

        /// <summary>
        /// Returns Unix seconds, the unit stored in last_time_played.
        /// </summary>
        static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        static UserSaveGame Started()
        {
            UserSaveGame save = ScriptableObject.CreateInstance<UserSaveGame>();
            // Loads the file, or writes defaults when it is missing or cannot be parsed, and
            // applies the result to the scenario and brush assets.
            save.StartSaveGame();
            return save;
        }

        static ScenarioData Scenario(int id, bool hub)
        {
            ScenarioData scenario = ScriptableObject.CreateInstance<ScenarioData>();
            // The id becomes the suffix of the scenario's save key, scenario_<id>.
            TestUtil.Set(scenario, "scenarioID", id);
            TestUtil.Set(scenario, "isHubScenario", hub);
            Player.Validate(scenario);
            return scenario;
        }

        static BrushData Brush(string id, bool owned)
        {
            BrushData brush = ScriptableObject.CreateInstance<BrushData>();
            TestUtil.Set(brush, "id", id);
            TestUtil.Set(brush, "owned", owned);
            Player.Validate(brush);
            return brush;
        }

        static PathData NewPath(int id, params ScenarioData[] scenarios)
        {
            PathData path = ScriptableObject.CreateInstance<PathData>();
            TestUtil.Set(path, "m_PathID", id);
            TestUtil.Set(path, "m_ScenariosInOrder", scenarios.ToList());
            Player.Validate(path);
            return path;
        }

        [Fact]
        public void FirstLoadWritesDefaultsAndAppliesThemToTheAssets()
        {
            long before = Now();
            // Asset state before the first load is overwritten by the defaults, so scenario 1 ends
            // Unlocked, not Completed.
            TestUtil.Set(m_First, "state", State.Completed);

            UserSaveGame save = Started();

            string text = File.ReadAllText(FilePath);
            // The file is pretty-printed with two-space indentation.
            Assert.StartsWith("{\n  \"", text);
            JSONNode root = JSON.Parse(text);
            IEnumerable<string> keys = Defaults.Select(d => d.Split(' ')[0])
                .Concat(new[] { "last_time_played", "scenario_1", "scenario_2", "scenario_3", "brush_red", "brush_blue" });
            // Both sides are sorted before comparing, so only the set of keys matters, not their
            // order.
            Assert.Equal(keys.OrderBy(k => k), root.Keys.OrderBy(k => k));
            foreach (string[] entry in Defaults.Select(d => d.Split(' ')))
                Assert.Equal((entry[0], entry[1], entry[2]), (entry[0], root[entry[0]]["type"].Value, root[entry[0]]["value"].Value));
            Assert.Equal("long", root["last_time_played"]["type"].Value);
            Assert.InRange(long.Parse(root["last_time_played"]["value"].Value), before, Now());
            // Only the first scenario and hub scenarios start unlocked; brushes start as the asset says.
            Assert.Equal("custom", root["scenario_1"]["type"].Value);
            Assert.Equal("{\"id\":1,\"status\":\"Unlocked\",\"set_to_unlocks_next_time\":-1}", root["scenario_1"]["value"].ToString());
            Assert.Equal("Locked", root["scenario_2"]["value"]["status"].Value);
            Assert.Equal("Unlocked", root["scenario_3"]["value"]["status"].Value);
            Assert.Equal("{\"id\":\"red\",\"owned\":true}", root["brush_red"]["value"].ToString());
            Assert.Equal("{\"id\":\"blue\",\"owned\":false}", root["brush_blue"]["value"].ToString());
            Assert.Equal(new[] { State.Unlocked, State.Locked, State.Unlocked }, new[] { m_First.CurrentState, m_Second.CurrentState, m_Hub.CurrentState });
            Assert.Equal(("Journeyer", -1, 1f), (save.PlayerName, save.GroupId, save.MasterVolume));
            Assert.False(save.PlayerIsSignedUp());
        }

        [Fact]
        public void SavedSettingsOfEveryTypeAreReadBackWithoutRewritingTheFile()
        {
            UserSaveGame first = Started();
            first.SetPlayerData("Ada", "uid-7", 4);
            first.LanguageCode = "nl-NL";
            first.StoneImgId = 3;
            first.SignUpClicked = true;
            first.MusicVolume = 0.35f;
            first.LastScenarioId = 2;
            first.Save();
            JSONNode saved = ReadFile();
            // A known timestamp makes it visible whether the next load stamps a new time.
            saved["last_time_played"]["value"] = "12345";
            string written = saved.ToString(2);
            WriteFile(written);

            UserSaveGame second = Started();

            Assert.Equal(("Ada", "uid-7", 4, "nl-NL", 3, true, 0.35f, 2, 12345L),
                (second.PlayerName, second.PlayerId, second.GroupId, second.LanguageCode, second.StoneImgId,
                 second.SignUpClicked, second.MusicVolume, second.LastScenarioId, second.LastTimePlayed));
            // Once SetPlayerData has given an id of uid-7, the player counts as signed up.
            Assert.True(second.PlayerIsSignedUp());
            // The text is unchanged byte for byte: loading a complete file does not rewrite it, so
            // the timestamp stays 12345.
            Assert.Equal(written, File.ReadAllText(FilePath));

            // A save before any load reads the file first instead of writing an empty list over it.
            ScriptableObject.CreateInstance<UserSaveGame>().Save();
            JSONNode root = ReadFile();
            Assert.Equal("Ada", root["player_name"]["value"].Value);
            // That save stamped a fresh time over 12345.
            Assert.NotEqual("12345", root["last_time_played"]["value"].Value);
        }

        [Fact]
        public void OlderFileKeepsItsValuesAndGetsTheMissingKeys()
        {
            // The seeded file is partial: three current keys, one saved scenario, and old_setting,
            // which no default uses.
            WriteFile("{\"player_name\":{\"type\":\"string\",\"value\":\"Ada\"},\"master_volume\":{\"type\":\"float\",\"value\":0.5},"
                + "\"last_time_played\":{\"type\":\"long\",\"value\":\"12345\"},"
                + "\"scenario_2\":{\"type\":\"custom\",\"value\":{\"id\":2,\"status\":\"Completed\",\"set_to_unlocks_next_time\":-1}},"
                + "\"old_setting\":{\"type\":\"vector\",\"value\":[1,2]}}");

            UserSaveGame save = Started();

            // Stored values win over defaults, and keys absent from the file take their defaults.
            Assert.Equal(("Ada", 0.5f, "en-GB", -1), (save.PlayerName, save.MasterVolume, save.LanguageCode, save.GroupId));
            // Scenario 2's saved Completed status is applied to the asset.
            Assert.Equal((State.Unlocked, State.Completed), (m_First.CurrentState, m_Second.CurrentState));
            JSONNode root = ReadFile();
            // The file is rewritten with 14 defaults plus 6 more keys, 20 in all, and the unknown
            // key is gone.
            Assert.Equal(Defaults.Length + 6, root.Count);
            Assert.True(root["old_setting"] == null);
            Assert.Equal(("Ada", "0.5", "-1", "Completed", "Unlocked"), (root["player_name"]["value"].Value, root["master_volume"]["value"].Value,
                root["group_id"]["value"].Value, root["scenario_2"]["value"]["status"].Value, root["scenario_1"]["value"]["status"].Value));
            // This load rewrote the file, so last_time_played was restamped, unlike the untouched
            // complete file in the previous test.
            Assert.NotEqual("12345", root["last_time_played"]["value"].Value);
        }

        [Fact]
        public void CorruptFileIsReplacedByDefaults()
        {
            // Truncated JSON that cannot be parsed.
            WriteFile("{\"player_name\":{\"type\":\"string\",\"value\":\"Ada\"");

            UserSaveGame save = Started();

            Assert.Equal("Journeyer", save.PlayerName);
            JSONNode root = ReadFile();
            // The replacement holds the full 20-key default set.
            Assert.Equal(Defaults.Length + 6, root.Count);
            Assert.Equal("Journeyer", root["player_name"]["value"].Value);
        }

        [Fact]
        public void VolumesGoToTheirOwnKeysAndAnUnknownKeyChangesNothing()
        {
            UserSaveGame save = Started();
            string[] keys =
            {
                UserSaveGame.MASTER_VOLUME, UserSaveGame.MUSIC_VOLUME, UserSaveGame.SFX_VOLUME,
                UserSaveGame.VOICE_OVER_VOLUME, UserSaveGame.AMBIENCE_VOLUME, UserSaveGame.BRUSH_VOLUME,
            };
            float[] values = { 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f };

            // Keys are upper-cased first, so SetVolume must match them regardless of case.
            for (int i = 0; i < keys.Length; i++)
                save.SetVolume(keys[i].ToUpperInvariant(), values[i]);

            Assert.Equal(values, new[] { save.MasterVolume, save.MusicVolume, save.SfxVolume, save.VoiceoverVolume, save.AmbienceVolume, save.BrushVolume });
            Assert.Equal(values, keys.Select(save.GetVolume));
            // Without the save flag, SetVolume changes only memory, and the file still holds the
            // default 1.
            Assert.Equal("1", ReadFile()[UserSaveGame.MASTER_VOLUME]["value"].Value);
            // The mixed-case key is matched again. The save flag writes every current volume, so
            // master's unsaved 0.1 reaches the file along with sfx's 0.75.
            save.SetVolume("Sfx_Volume", 0.75f, true);
            Assert.Equal(new[] { 0.1f, 0.75f }, new[] { ReadFile()[UserSaveGame.MASTER_VOLUME]["value"].AsFloat, ReadFile()[UserSaveGame.SFX_VOLUME]["value"].AsFloat });

            // Deleting the file first makes any write by the unknown-key call detectable.
            File.Delete(FilePath);
            save.SetVolume("bogus_volume", 0.9f, true);
            Assert.False(File.Exists(FilePath));
            // Only sfx, at index 2, changed to 0.75; the unknown key altered no volume.
            Assert.Equal(values.Select((v, i) => i == 2 ? 0.75f : v), keys.Select(save.GetVolume));
            Assert.Throws<ArgumentException>(() => save.GetVolume("bogus_volume"));
        }

        [Fact]
        public void ScenarioAndBrushProgressIsKeptUnderTheirSaveKeys()
        {
            UserSaveGame save = Started();
            TestUtil.Set(m_Second, "state", State.Completed);
            TestUtil.Set(m_Second, "m_UnlocksTime", 1700000000L);
            // This change is not saved by itself; the flagged SetBrush call that follows writes it
            // to the file.
            save.SetScenarioData(m_Second);
            TestUtil.Set(m_Blue, "owned", true);
            save.SetBrush(m_Blue, true);
            // Scenario 9 is outside the registered settings, and even saved with the flag it gets
            // no key in the file.
            save.SetScenarioData(Scenario(9, false), true);

            JSONNode root = ReadFile();
            // The unlock time is stored as Unix seconds.
            Assert.Equal("{\"id\":2,\"status\":\"Completed\",\"set_to_unlocks_next_time\":1700000000}", root["scenario_2"]["value"].ToString());
            Assert.Equal("{\"id\":\"blue\",\"owned\":true}", root["brush_blue"]["value"].ToString());
            Assert.True(root["scenario_9"] == null);

            // The assets are reset before loading again, which shows that their progress comes
            // back from the file.
            TestUtil.Set(m_Second, "state", State.Unrevealed);
            TestUtil.Set(m_Second, "m_UnlocksTime", 0L);
            TestUtil.Set(m_Blue, "owned", false);
            Started();
            Assert.Equal((State.Completed, 1700000000L, true), (m_Second.CurrentState, m_Second.UnlocksTime.ToUnixTimeSeconds(), m_Blue.Owned));
        }

        [Fact]
        public void LastScenarioRecordsThePathWhereItIsFurthestAlong()
        {
            UserSaveGame save = Started();

            // Scenario 2 is first in path 11 and second in path 10, and the later position wins.
            // The true flag also writes the path id to the file.
            save.SetLastScenario(m_Second, true);
            Assert.Equal((2, 10), (save.LastScenarioId, save.LastPathId));
            Assert.Equal("10", ReadFile()[UserSaveGame.LAST_PATH_ID]["value"].Value);
            // Scenario 9 lies on no path, so the path id becomes -1.
            save.SetLastScenario(Scenario(9, false));
            Assert.Equal((9, -1), (save.LastScenarioId, save.LastPathId));
            // Null clears both ids to -1.
            save.SetLastScenario(null);
            Assert.Equal((-1, -1), (save.LastScenarioId, save.LastPathId));
        }
    }
}
