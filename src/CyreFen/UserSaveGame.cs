/*
 * Holds the player's save data as a list of typed settings and mirrors it to an indented JSON file
 * under Application.persistentDataPath. Load parses the file, rebuilds each setting from its
 * "type" tag, appends defaults the file lacks, and then pushes stored scenario and brush JSON into
 * their GameSettings objects. An absent or empty file is replaced by defaults and written back.
 * Typed properties and the volume, scenario and brush helpers go through Get and Set, which search
 * the list by key. m_IsDeserialized links both directions: Save loads first while it is clear, and
 * Load returns early once it is set unless forced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SimpleJSON;
using Firebase;
using Firebase.Auth;

namespace CyreFen
{
    [CreateAssetMenu(fileName = "UserSaveGame", menuName = "CyreFen/User Save Game")]
    public class UserSaveGame : ScriptableObject
    {
        /// <summary>
        /// Relative to persistentDataPath; EnsureDirectoryExists creates the Settings subfolder on
        /// demand.
        /// </summary>
        static string s_Filename = "Settings/UserSaveGame.json";

        #region Keys
        public const string PLAYER_NAME = "player_name";
        public const string PLAYER_ID = "player_id";
        public const string GROUP_ID = "group_id";
        public const string LANGUAGE_CODE = "language_code";
        public const string MASTER_VOLUME = "master_volume";
        public const string MUSIC_VOLUME = "music_volume";
        public const string SFX_VOLUME = "sfx_volume";
        public const string VOICE_OVER_VOLUME = "voiceover_volume";
        public const string AMBIENCE_VOLUME = "ambience_volume";
        public const string BRUSH_VOLUME = "brush_volume";
        public const string LAST_TIME_PLAYED = "last_time_played";
        public const string LAST_SCENARIO_ID = "last_scenario_id";
        public const string LAST_PATH_ID = "last_path_id";
        public const string STONE_IMG_ID = "stone_img_id";
        public const string SIGN_UP_CLICKED = "sign_up_clicked";
        #endregion

        /// <summary>
        /// [SerializeReference] lets the list hold concrete subclasses of the abstract BaseSetting.
        /// Lookups are linear and take the first entry with a matching key.
        /// </summary>
        [SerializeReference] List<BaseSetting> m_Settings = new List<BaseSetting>();
        /// <summary>
        /// Last tree read from disk or built by Save.
        /// </summary>
        JSONNode m_RootJSONNode;
        /// <summary>
        /// True once Load has filled m_Settings from the file or from defaults; while it is false,
        /// Save calls Load first.
        /// </summary>
        bool m_IsDeserialized;
        #region Save/Load

        /// <summary>
        /// Clears the flag so that Load(false) rereads the file instead of returning early.
        /// </summary>
        public void StartSaveGame()
        {
            m_IsDeserialized = false;
            Load(false);
        }

        /// <summary>
        /// The Firebase update runs after the local file is written and is not awaited; its
        /// continuation only logs an exception.
        /// </summary>
        public void EndSaveGame()
        {
            Save(false);
            GameManager.Instance.FirebaseManager.UpdateUserData().ContinueWith(task =>
            {
                if (task.Exception != null)
                {
                    Debug.LogError(task.Exception);
                }
            });
        }
        #endregion


        #region Data Access

        /// <summary>
        /// Each property goes through Get/Set, whose unboxing casts need the stored setting type to
        /// match: GroupId on an IntSetting, LastTimePlayed on a LongSetting. A key with no setting
        /// reads as the type's default, and a write to it only logs an error.
        /// </summary>
        public string PlayerName { get => Get<string>(PLAYER_NAME); set => Set(PLAYER_NAME, value); }
        public string PlayerId { get => Get<string>(PLAYER_ID); set => Set(PLAYER_ID, value); }
        public int GroupId { get => Get<int>(GROUP_ID); set => Set(GROUP_ID, value); }
        public string LanguageCode { get => Get<string>(LANGUAGE_CODE); set => Set(LANGUAGE_CODE, value); }
        public float MasterVolume { get => Get<float>(MASTER_VOLUME); set => Set(MASTER_VOLUME, value); }
        public float MusicVolume { get => Get<float>(MUSIC_VOLUME); set => Set(MUSIC_VOLUME, value); }
        public float SfxVolume { get => Get<float>(SFX_VOLUME); set => Set(SFX_VOLUME, value); }
        public float VoiceoverVolume { get => Get<float>(VOICE_OVER_VOLUME); set => Set(VOICE_OVER_VOLUME, value); }
        public float AmbienceVolume { get => Get<float>(AMBIENCE_VOLUME); set => Set(AMBIENCE_VOLUME, value); }
        public float BrushVolume { get => Get<float>(BRUSH_VOLUME); set => Set(BRUSH_VOLUME, value); }
        public long LastTimePlayed { get => Get<long>(LAST_TIME_PLAYED); set => Set(LAST_TIME_PLAYED, value); }
        public int LastScenarioId { get => Get<int>(LAST_SCENARIO_ID); set => Set(LAST_SCENARIO_ID, value); }
        public int LastPathId { get => Get<int>(LAST_PATH_ID); set => Set(LAST_PATH_ID, value); }
        public int StoneImgId { get => Get<int>(STONE_IMG_ID); set => Set(STONE_IMG_ID, value); }
        public bool SignUpClicked { get => Get<bool>(SIGN_UP_CLICKED); set => Set(SIGN_UP_CLICKED, value); }

        /// <summary>
        /// Matches case-insensitively against the volume key constants, so "Music_Volume" sets
        /// MusicVolume. An unknown name logs an error and returns before any save.
        /// </summary>
        public void SetVolume(string volumeType, float value, bool alsoSave = false)
        {
            switch (volumeType.ToLower())
            {
                case MASTER_VOLUME:
                    MasterVolume = value;
                    break;
                case MUSIC_VOLUME:
                    MusicVolume = value;
                    break;
                case SFX_VOLUME:
                    SfxVolume = value;
                    break;
                case VOICE_OVER_VOLUME:
                    VoiceoverVolume = value;
                    break;
                case AMBIENCE_VOLUME:
                    AmbienceVolume = value;
                    break;
                case BRUSH_VOLUME:
                    BrushVolume = value;
                    break;
                default:
                    Debug.LogError($"Unknown volume type: {volumeType}");
                    return;
            }
            if (alsoSave)
            {
                Save();
            }
        }
        
        /// <summary>
        /// Unlike SetVolume, an unknown name throws ArgumentException instead of logging.
        /// </summary>
        public float GetVolume(string volumeType)
        {
            switch (volumeType.ToLower())
            {
                case MASTER_VOLUME:
                    return MasterVolume;
                case MUSIC_VOLUME:
                    return MusicVolume;
                case SFX_VOLUME:
                    return SfxVolume;
                case VOICE_OVER_VOLUME:
                    return VoiceoverVolume;
                case AMBIENCE_VOLUME:
                    return AmbienceVolume;
                case BRUSH_VOLUME:
                    return BrushVolume;
                default:
                    throw new ArgumentException($"Unknown volume type: {volumeType}");
            }
        }

        public void SetPlayerData(string playerName, string playerId, int groupId, bool alsoSave = false)
        {
            PlayerName = playerName;
            PlayerId = playerId;
            GroupId = groupId;
            if (alsoSave)
            {
                Save();
            }
        }

        public bool PlayerIsSignedUp()
        {
            // With the default settings GroupId is -1, so a fresh save counts as not signed up
            // until SetPlayerData stores a group.
            return PlayerId != string.Empty && GroupId != -1 && PlayerName != string.Empty;
        }

        /// <summary>
        /// Stores the scenario's JSON as text under its SaveKey. GetScenarioData parses it back,
        /// using "{}" when no setting has that key.
        /// </summary>
        public void SetScenarioData(ScenarioData scenario, bool alsoSave = false)
        {
            Set(scenario.SaveKey, scenario.SaveToJSON().ToString(), alsoSave);
        }
        
        public void GetScenarioData(ScenarioData scenario)
        {
            var scenarioDataFromSave = Get(scenario.SaveKey, "{}");
            scenario.LoadFromJSON(JSON.Parse(scenarioDataFromSave));
        }

        /// <summary>
        /// Each branch writes LAST_PATH_ID last and passes alsoSave only there, so at most one Save
        /// runs. A null scenario stores -1 for both ids. A missing GameSettings or path keeps the
        /// new scenario id and stores -1 as the path.
        /// </summary>
        public void SetLastScenario(ScenarioData scenario, bool alsoSave = false)
        {
            if (scenario == null)
            {
                Debug.LogError("SetLastScenario called with null scenario");
                Set(LAST_SCENARIO_ID, -1);
                Set(LAST_PATH_ID, -1, alsoSave);
                return;
            }

            Set(LAST_SCENARIO_ID, scenario.ScenarioID);
            
            if (GameSettings.Instance == null)
            {
                Debug.LogError("GameSettings.Instance is null in SetLastScenario");
                Set(LAST_PATH_ID, -1, alsoSave);
                return;
            }

            var path = GameSettings.Instance.GetPath(scenario);
            if (path == null)
            {
                Debug.LogError($"No Path found for scenario id={scenario.ScenarioID} name={scenario.ScenarioName} in SetLastScenario");
                Set(LAST_PATH_ID, -1, alsoSave);
                return;
            }

            Set(LAST_PATH_ID, path.PathID, alsoSave);
        }

        public void SetBrush(BrushData brush, bool alsoSave = false)
        {
            Set(brush.SaveKey, brush.SaveToJSON().ToString(), alsoSave);
        }
        
        public void GetBrush(BrushData brush)
        {
            var brushDataFromSave = Get(brush.SaveKey, "{}");
            brush.LoadFromJSON(JSON.Parse(brushDataFromSave));
        }

        #endregion

        #region Internal Logic

        /// <summary>
        /// Returns the first matching setting's value, or fallback when none matches; for example,
        /// Get("missing", "{}") gives "{}". T must be the setting's exact value type, or the unbox
        /// in GetValue throws.
        /// </summary>
        T Get<T>(string key, T fallback = default)
        {
            foreach (var setting in m_Settings)
            {
                if (setting.key == key && setting != null)
                {
                    return setting.GetValue<T>();
                }
            }
            return fallback;
        }
        
        
        JSONNode Get(ISaveableJSON saveable)
        {
            return JSONNode.Parse(Get(saveable.SaveKey, "{}"));
        }


        /// <summary>
        /// Only existing keys can be written: an unknown key logs an error and nothing is added.
        /// With alsoSave, the whole file is rewritten after this one change.
        /// </summary>
        void Set<T>(string key, T value, bool alsoSave = false)
        {
            foreach (var setting in m_Settings)
            {
                if (setting.key == key && setting != null)
                {
                    setting.SetValue(value);
                    if (alsoSave)
                    {
                        Save();
                    }
                    return;
                }
            }
            Debug.LogError($"Setting {key} not found");
        }

        /// <summary>
        /// Rebuilds every setting, including the scenario and brush entries, from the current
        /// GameSettings. Nothing is written to disk and m_IsDeserialized is left unchanged.
        /// </summary>
        public void ResetValuesToDefaults()
        {
            m_Settings.Clear();
            m_Settings = GetDefaultSettings();
        }

        List<BaseSetting> GetDefaultSettings()
        {
            List<BaseSetting> settings = new()
            {
                new StringSetting { key = LANGUAGE_CODE, defaultValue = "en-GB" },
                new StringSetting { key = PLAYER_NAME, defaultValue = "Journeyer" },
                new StringSetting { key = PLAYER_ID, defaultValue = string.Empty },
                new IntSetting { key = STONE_IMG_ID, defaultValue = -1 },
                new IntSetting { key = GROUP_ID, defaultValue = -1 },
                new BoolSetting { key = SIGN_UP_CLICKED, defaultValue = false },
                new FloatSetting { key = MASTER_VOLUME, defaultValue = 1 },
                new FloatSetting { key = MUSIC_VOLUME, defaultValue = 1 },
                new FloatSetting { key = SFX_VOLUME, defaultValue = 1 },
                new FloatSetting { key = VOICE_OVER_VOLUME, defaultValue = 1 },
                new FloatSetting { key = AMBIENCE_VOLUME, defaultValue = 1 },
                new FloatSetting { key = BRUSH_VOLUME, defaultValue = 1 },
                new LongSetting { key = LAST_TIME_PLAYED, defaultValue = -1 },
                new IntSetting { key = LAST_SCENARIO_ID, defaultValue = 0 },
                new IntSetting { key = LAST_PATH_ID, defaultValue = 0 },
            };

            // Scenario Data
            {
                bool isFirst = true;
                foreach (var scenario in GameSettings.Instance.AllScenarios)
                {
                    // Only the first scenario in AllScenarios and any hub scenario start unlocked:
                    // for [A, hub B, C], A and B are unlocked and C is locked.
                    var state = isFirst || scenario.IsHubScenario ? ScenarioData.State.Unlocked : ScenarioData.State.Locked;
                    var json = scenario.DefaultJSON();
                    json["status"] = state.ToString();
                    // Scenario and brush state is kept as a JSON string keyed by the object's
                    // SaveKey.
                    settings.Add(new CustomSetting { key = scenario.SaveKey, defaultValue = json.ToString() });
                    isFirst = false;
                }
            }

            // Brush Data
            foreach (var brush in GameSettings.Instance.AllBrushes)
            {
                settings.Add(new CustomSetting { key = brush.SaveKey, defaultValue = brush.SaveToJSON().ToString() });
            }
            // ResetToDefault copies defaultValue into value; without this loop, each new setting
            // would hold its type's zero or null value.
            foreach (var setting in settings)
            {
                setting.ResetToDefault();
            }

            return settings;
        }
        #endregion


        #region Save, Load

        /// <summary>
        /// When the list has not been loaded yet, Load runs first, so the file is built from loaded
        /// or default settings.
        /// </summary>
        public void Save(bool force = false)
        {
            Debug.Log("Saving save game");
            if (!m_IsDeserialized)
            {
                Load();
            }

            // Every save stamps the current Unix time in seconds, so LastTimePlayed reflects the
            // last write rather than a value set by callers.
            Set(LAST_TIME_PLAYED, DateTimeOffset.UtcNow.ToUnixTimeSeconds());

            // The root is rebuilt from m_Settings each time, so keys present in the old file but
            // absent from the list are not kept.
            JSONObject rootObject = new();
            foreach (var setting in m_Settings)
            {
                rootObject[setting.key] = setting.Serialize();
            }

            m_RootJSONNode = rootObject;

             string path = Path.Combine(Application.persistentDataPath, s_Filename);
            EnsureDirectoryExists(path);

            
            // ToString(2) writes indented JSON, and the file is overwritten whole.
            File.WriteAllText(path, m_RootJSONNode.ToString(2));
            Debug.Log("Saved to: " + path);
        }

        void EnsureDirectoryExists(string fullPath)
        {
            string directory = Path.GetDirectoryName(fullPath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
                Debug.Log($"Created save directory at: {directory}");
            }
        }
        
        public void Load(bool force = false)
        {
            Debug.Log("Loading save game");
            if (m_IsDeserialized && !force)
            {
                return;
            }

            string path = Path.Combine(Application.persistentDataPath, s_Filename);

            if (File.Exists(path))
            {
                string json = File.ReadAllText(path);
                m_RootJSONNode = JSON.Parse(json);
            }
            else
            {
                Debug.Log("No save file found, starting fresh.");
                m_RootJSONNode = null;
            }

            // --- No save or corrupt save ---
            if (m_RootJSONNode == null || m_RootJSONNode.Count == 0)
            {
                // A missing file, a parse that gives null and an empty object all fall back to
                // defaults. The flag is set before Save(false) because Save calls Load while the
                // flag is clear, which would recurse back here.
                Debug.Log("No save found, creating defaults.");
                ResetValuesToDefaults();
                m_IsDeserialized = true;
                Save(false);
                UpdateAfterLoading();
                DebugPrintSave();
                return;
            }

            // --- We have a valid save file ---
            DebugPrintSave();
            // Settings are rebuilt from the file alone; entries with an unknown type tag are
            // logged and left out.
            m_Settings.Clear();

            // Deserialize existing
            foreach (var kvp in m_RootJSONNode.AsObject)
            {
                string key = kvp.Key;
                string type = kvp.Value["type"];
                BaseSetting restoredSetting = null;

                switch (type)
                {
                    case "float":
                        // Restored settings get placeholder defaults (0, false, empty) rather than
                        // those from GetDefaultSettings, so ResetToDefault on them yields these
                        // placeholders.
                        restoredSetting = new FloatSetting() { key = key, defaultValue = 0f };
                        break;
                    case "bool":
                        restoredSetting = new BoolSetting() { key = key, defaultValue = false };
                        break;
                    case "int":
                        restoredSetting = new IntSetting() { key = key, defaultValue = 0 };
                        break;
                    case "string":
                        restoredSetting = new StringSetting() { key = key, defaultValue = "" };
                        break;
                    case "long":
                        restoredSetting = new LongSetting() { key = key, defaultValue = 0L };
                        break;
                    case "custom":
                        // CustomSetting round-trips the same "type"/"value" shape as the other
                        // settings.
                        restoredSetting = new CustomSetting() { key = key, defaultValue = "" };
                        break;
                    default:
                        Debug.LogError($"Unknown setting type: {type}");
                        break;
                }

                if (restoredSetting != null)
                {
                    restoredSetting.Deserialize(kvp.Value);
                    m_Settings.Add(restoredSetting);
                }
            }

            // --- Add missing defaults ---
            var defaultSettings = GetDefaultSettings();
            bool hasChanges = false;

            foreach (var def in defaultSettings)
            {
                // Only keys absent from the file are added, so saved values win over defaults. A
                // scenario or brush added to GameSettings since the last save gets its default
                // entry here.
                if (!m_Settings.Exists(s => s.key == def.key))
                {
                    Debug.Log($"[Save] Adding missing setting: {def.key}");
                    m_Settings.Add(def);
                    hasChanges = true;
                }
            }

            if (hasChanges)
            {
                // The flag is set before Save(true) for the same reason as in the empty-file
                // branch. When nothing was added, the file is left unwritten.
                m_IsDeserialized = true;
                Save(true);
            }
            UpdateAfterLoading();

        }

        /// <summary>
        /// Pushes each stored scenario and brush JSON back into the GameSettings objects, so they
        /// match the save only after Load or the default path has run.
        /// </summary>
        void UpdateAfterLoading()
        {
            m_IsDeserialized = true;

            GameSettings.Instance.AllScenarios.ForEach(scenario => GetScenarioData(scenario));
            GameSettings.Instance.AllBrushes.ForEach(brush => GetBrush(brush));
            DebugPrintSave();
        }


        void DebugSave()
        {
            Save(true);
        }

        void DebugLoad()
        {
            Load(true);
        }

        void DebugReset()
        {
            ResetValuesToDefaults();
        }

        void DebugSaveToClipboard()
        {
            // Copies the tree last read or saved, not a fresh serialization of m_Settings.
            string json = m_RootJSONNode.ToString(2);
            GUIUtility.systemCopyBuffer = json;
            Debug.Log("Copied to clipboard: " + json);
        }
        #endregion

        #region Debug

        void DebugPrintSave()
        {
            // Gated by a GameSettings flag; the null-conditional prints nothing after the header
            // when no tree exists yet.
            if (GameSettings.Instance.PrintSaveDataAfterLoading)
            {
                Debug.LogError("[Save Data]: \n" + m_RootJSONNode?.ToString(2));
            }
        }

        /// <summary>
        /// Finds the scenario whose id equals LAST_SCENARIO_ID (0 when unset) and marks the next
        /// scenario on each of its paths as UnlocksNext. A path with no next scenario stops the
        /// loop and skips the world-map refresh.
        /// </summary>
        void UnlockNextScenario()
        {
            var currentLastScenario = GameSettings.Instance.AllScenarios.Find(s => s.ScenarioID == Get(LAST_SCENARIO_ID, 0));
            if (currentLastScenario == null)
            {
                Debug.LogError("No current scenario found");
                return;
            }

            var paths = GameSettings.Instance.GetPaths(currentLastScenario);
            if (paths.Count == 0)
            {
                Debug.LogError("No paths found for current scenario");
                return;
            }

            foreach (var path in paths)
            {
                var nextScenario = path.GetNextScenario(currentLastScenario);
                if (nextScenario == null)
                {
                    Debug.LogError("No next scenario found");
                    return;
                }

                nextScenario.UpdateState(ScenarioData.State.UnlocksNext);
            }

            UpdateWorldMapVisuals();
        }

        void UnlockScenariosToBeNextUnlocked()
        {
            // Find returns only the first scenario in UnlocksNext, so one call promotes a single
            // scenario to Unlocked.
            var toBeNextUnlockedScenario = GameSettings.Instance.AllScenarios.Find(s => s.CurrentState == ScenarioData.State.UnlocksNext);
            if (toBeNextUnlockedScenario != null)
            {
                toBeNextUnlockedScenario.UpdateState(ScenarioData.State.Unlocked);
            }

            UpdateWorldMapVisuals();
        }

        void UnlockCurrentLockedScenarios()
        {
            foreach (var scenario in GameSettings.Instance.AllScenarios)
            {
                // Touches only Locked scenarios, leaving UnlocksNext ones as they are.
                if (scenario.CurrentState == ScenarioData.State.Locked)
                {
                    scenario.UpdateState(ScenarioData.State.Unlocked);
                }
            }
            UpdateWorldMapVisuals();
        }

        void UnlockAllScenarios()
        {
            foreach (var scenario in GameSettings.Instance.AllScenarios)
            {
                // Compares by the enum's underlying values, so every state declared before
                // Unlocked is raised to Unlocked, whatever its name.
                if (scenario.CurrentState < ScenarioData.State.Unlocked)
                {
                    scenario.UpdateState(ScenarioData.State.Unlocked);
                }
            }
            UpdateWorldMapVisuals();
        }

        void UpdateWorldMapVisuals()
        {
            // Outside play mode, such as when invoked from the editor, the world-map UI refresh is
            // skipped.
            if (!Application.isPlaying)
            {
                return;
            }
            GameManager.Instance.UIManager.WorldMapUI.UpdateVisuals(true);
        }

        void DebugListAllScenarios()
        {
            Debug.Log("=== ALL SCENARIOS IN GAME ===");
            foreach (var scenario in GameSettings.Instance.AllScenarios)
            {
                Debug.Log($"ID: {scenario.ScenarioID} | Name: {scenario.ScenarioName} | SaveKey: {scenario.SaveKey}");
            }

            Debug.Log("\n=== SCENARIOS IN YOUR SAVE FILE ===");
            foreach (var setting in m_Settings)
            {
                if (setting.key.StartsWith("scenario_"))
                {
                    Debug.Log($"Save Key: {setting.key}");
                }
            }

            Debug.Log("\n=== PATHS AND THEIR SCENARIOS ===");
            foreach (var path in GameSettings.Instance.AllPaths)
            {
                Debug.Log($"Path: {path.PathName} (ID: {path.PathID})");
                foreach (var scenario in path.ScenariosInOrder)
                {
                    Debug.Log($"  - Scenario ID: {scenario.ScenarioID} | Name: {scenario.ScenarioName}");
                }
                Debug.Log("");
            }
        }

        #endregion
    }
}
