/*
 * A single ScriptableObject asset holds the game's editor-set data: scene, scenario, path, brush
 * and audio references, gameplay tuning, the allowed play mode and the debug display flags.
 * Instance loads it from Resources on first access and caches it. Callers read it through
 * read-only properties over serialized fields. The list properties return the asset's own lists,
 * so any change made through them changes the asset's data. GetPath and GetPaths search the path
 * list for a scenario, and TimeUnit turns an hours, minutes and seconds setting into a count of
 * seconds.
 */
using System.Collections.Generic;
using AK.Wwise;
using UnityEngine;
using Event = AK.Wwise.Event;

/// <summary>
/// Adds a menu entry for creating the asset, but Instance finds it only if it is named GameSettings
/// and sits in a Resources folder.
/// </summary>
[CreateAssetMenu(fileName = "GameSettings", menuName = "CyreFen/Game Settings")]
public class GameSettings : ScriptableObject
{
    [Header("Scene Data")]
    [SerializeField] private List<CyreFen.SceneData> allSceneData = new List<CyreFen.SceneData>();
    public List<CyreFen.SceneData> AllSceneData => allSceneData;
    [SerializeField] private List<CyreFen.SceneData> scenarioSceneData = new List<CyreFen.SceneData>();
    public List<CyreFen.SceneData> ScenarioSceneData => scenarioSceneData;
    [SerializeField] private CyreFen.SceneData commonSceneData;
    public string CommonSceneName => commonSceneData.SceneName;
    [SerializeField] private CyreFen.SceneData splashScreenSceneData;
    public CyreFen.SceneData SplashScreenSceneData => splashScreenSceneData;
    [SerializeField] private CyreFen.SceneData endGameSceneData;
    public CyreFen.SceneData EndGameScene => endGameSceneData;

    [Header("Scenarios")]
    [SerializeField] private List<CyreFen.ScenarioData> allScenarios = new List<CyreFen.ScenarioData>();
    public List<CyreFen.ScenarioData> AllScenarios => allScenarios;

    [Header("Paths")]
    [SerializeField] private List<CyreFen.PathData> allPaths = new List<CyreFen.PathData>();
    public List<CyreFen.PathData> AllPaths => allPaths;

    [Header("Audio Settings")]
    [SerializeField] private Event themeMusicStartEvent;
    public Event ThemeMusicStartEvent => themeMusicStartEvent;
    [SerializeField] private Event themeMusicStopEvent;
    public Event ThemeMusicStopEvent => themeMusicStopEvent;

    [Header("Gameplay Settings")]
    [SerializeField] private List<CyreFen.BrushData> allBrushes = new List<CyreFen.BrushData>();
    public List<CyreFen.BrushData> AllBrushes => allBrushes;
    [SerializeField] private List<Sprite> allStoneImages = new List<Sprite>();
    public List<Sprite> AllStoneImages => allStoneImages;
    [SerializeField] private TimeUnit timeToUnlockNextScenario;
    /// <summary>
    /// Widens the int second count to long, so a setting of 1 hour 30 minutes returns 5400.
    /// </summary>
    public long TimeToUnlockNextScenario => timeToUnlockNextScenario.TotalSeconds;
    [SerializeField] private Vector3 holdBrushRotation;
    public Vector3 HoldBrushRotation => holdBrushRotation;
    [SerializeField] private float pickBrushDuration;
    public float PickBrushDuration => pickBrushDuration;

    [SerializeField] private int maxUsersPerGroup = 7;
    public int MaxUsersPerGroup => maxUsersPerGroup;

    public enum PlayMode { Online, Offline, All }
    [SerializeField] private PlayMode playMode = PlayMode.All;
    public PlayMode AllowedPlayMode => playMode;
    /// <summary>
    /// All permits either mode; otherwise only the configured mode is allowed, so with Online set,
    /// IsPlayModeAllowed(Offline) is false.
    /// </summary>
    public bool IsPlayModeAllowed(PlayMode mode) => playMode == PlayMode.All || playMode == mode;

    [Header("Debug Settings")]
    [SerializeField] private bool showFPS;
    public bool ShowFPS => showFPS;
    [SerializeField] private bool showVersion;
    public bool ShowVersion => showVersion;
    [SerializeField] private bool showUserDisplay;
    public bool ShowUserDisplay => showUserDisplay;
    [SerializeField] private bool showInGameConsole;
    public bool ShowInGameConsole => showInGameConsole;
    [SerializeField] private bool showSkipVOButton;
    public bool ShowSkipVOButton => showSkipVOButton;
    [SerializeField] private bool printSaveDataAfterLoading;
    public bool PrintSaveDataAfterLoading => printSaveDataAfterLoading;
    [SerializeField] private bool enableFirebasePersistence = true;
    public bool EnableFirebasePersistence => enableFirebasePersistence;

    /// <summary>
    /// Cached asset; while it stays null, every access to Instance tries Resources.Load again.
    /// </summary>
    private static GameSettings instance;
    public static GameSettings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<GameSettings>("GameSettings");

                // On a failed load this logs the error and returns null, and the next access
                // retries.
                if (instance == null)
                    Debug.LogError("GameSettings not found in Resources folder! Please create one.");
            }

            return instance;
        }
    }

    /// <summary>
    /// Among the paths whose ScenariosInOrder contain the scenario, picks the one where it sits
    /// furthest along. For example, with index 1 on path A and index 3 on path B, it returns B. The
    /// strict comparison means a tie keeps the path that comes first in AllPaths.
    /// </summary>
    public CyreFen.PathData GetPath(CyreFen.ScenarioData scenario)
    {
        var allValidPaths = AllPaths.FindAll(path => path.ScenariosInOrder.Contains(scenario));
        var furthestIndex = -1;
        var pathID = -1;
        foreach (var path in allValidPaths)
        {
            if (path.ScenariosInOrder.IndexOf(scenario) > furthestIndex)
            {
                furthestIndex = path.ScenariosInOrder.IndexOf(scenario);
                pathID = path.PathID;
            }
        }

        // The final lookup is by PathID, so when IDs repeat it returns the first path in AllPaths
        // with the chosen ID. With no candidate, pathID stays -1.
        var result = AllPaths.Find(path => path.PathID == pathID);
        if (result == null)
        {
            // The message names the scenario, when there is one, and every path in AllPaths
            string scenarioInfo = scenario != null ? $"id={scenario.ScenarioID} name={scenario.ScenarioName}" : "<null>";
            string allPathsInfo = string.Join(", ", AllPaths.ConvertAll(p => p != null ? p.PathName : "<null>"));
            Debug.LogError($"[GameSettings] GetPath: No path found for scenario {scenarioInfo}.\nAllPaths count={AllPaths?.Count}; names=[{allPathsInfo}]\nEnsure the PathData containing this ScenarioData is added to GameSettings.AllPaths.");
        }

        return result;
    }

    /// <summary>
    /// Returns every path containing the scenario, in AllPaths order. The list is empty when none
    /// contain it.
    /// </summary>
    public List<CyreFen.PathData> GetPaths(CyreFen.ScenarioData scenario)
    {
        return AllPaths.FindAll(path => path.ScenariosInOrder.Contains(scenario));
    }
}

/// <summary>
/// Inspector-edited duration. The fields are not range-checked, so 90 minutes counts the same as 1
/// hour 30 minutes.
/// </summary>
[System.Serializable]
public struct TimeUnit
{
    public int Hours;
    public int Minutes;
    public int Seconds;

    /// <summary>
    /// For example, 2 hours, 5 minutes and 10 seconds gives 7200 + 300 + 10 = 7510.
    /// </summary>
    public int TotalSeconds => Hours * 3600 + Minutes * 60 + Seconds;
}
