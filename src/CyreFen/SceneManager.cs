using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace CyreFen
{

  /// <summary>
  /// Manages the loading, unloading, and activation of game scenes using an additive scene loading system.
  /// The SceneManager is a persistent singleton that handles all scene transitions throughout the game.
  /// 
  /// This system supports:
  /// - Additive scene loading that keeps persistent scenes loaded
  /// - Scene-specific loading screens and minimum loading times
  /// - Optional click-to-continue behavior after loading
  /// 
  /// Scenes are loaded additively (LoadSceneMode.Additive) while keeping the PersistentScene loaded.
  /// Loading screens can be configured per-scene through SceneData assets and will only appear
  /// when requested in the SceneData. When a scene has loading screens disabled, the scene
  /// will load without any loading UI interruption.
  /// 
  /// Scene Data Configuration:
  /// Each scene's loading behavior is configured through SceneData assets (ScriptableObjects):
  /// - RequiresLoadingScreen: Whether to show the loading UI during scene transition
  /// - MinimumLoadingTime: Minimum time the loading screen should be shown (prevents flashing)
  /// - RequiresClickToContinueAfterLoading: Optional click confirmation before transitioning
  /// 
  /// Adding a New Scene:
  /// 1. Create a SceneData asset via Create > CyreFen > Scene Data
  /// 2. Configure the SceneData with:
  ///    - Scene name matching the actual Unity scene file name
  ///    - Loading screen preferences (enable/disable RequiresLoadingScreen)
  ///    - Minimum loading time if needed (e.g., 0.5f seconds)
  ///    - Click-to-continue preference (RequiresClickToContinueAfterLoading)
  /// 3. Create the Unity scene file in Assets/Scenes/
  /// 4. Add the scene to the build settings (File > Build Settings > Scenes)
  /// 5. Add the SceneData reference to the AllSceneData list in GameSettings
  /// 6. Use SceneLoader components with the SceneData reference, or call SceneManager.LoadScene() directly
  /// 
  /// Loading Screen Behavior:
  /// - Scenes with RequiresLoadingScreen = true: Show loading UI during transition
  /// - Scenes with RequiresLoadingScreen = false: Load silently without UI interruption
  /// - Loading screen display is controlled per-scene via SceneData configuration
  /// - Individual scenes can have different minimum loading times and click-to-continue preferences
  /// </summary>
  public class SceneManager : MonoBehaviour
  {
    [SerializeField] private InGameLoadingUIPanel m_FadePanel;
    [SerializeField] private AkAudioListener m_AudioListener;

    public UnityEvent OnSceneStartLoadingEvent;
    public UnityEvent OnSceneLoadedEvent;

    private bool m_LoadingScreenClicked = false;
    private bool m_WaitingForLoadingScreenClick = false;
    public bool WaitingForLoadingScreenClick => m_WaitingForLoadingScreenClick;
    public bool LoadingDuringStartup { get; private set; }
    public static SceneManager Instance { get; private set; }
    /// <summary>
    /// Names in here are what IsSceneLoaded reports; Unity's own scene list is never queried.
    /// </summary>
    private HashSet<string> m_LoadedScenes = new HashSet<string>(); // Track which scenes are currently loaded
    private Dictionary<string, SceneData> m_SceneDataMap = new Dictionary<string, SceneData>(); // Fast lookup by scene name
    /// <summary>
    /// Cleared by the first LoadScene call, so Start only fires the loaded event for the startup
    /// scene.
    /// </summary>
    private bool m_FirstTime = true;

    private void Awake()
    {
      if (Instance == null)
      {
        Instance = this;
        LoadingDuringStartup = true;

        // A later entry with the same SceneName overwrites an earlier one.
        foreach (var sceneData in GameSettings.Instance.AllSceneData)
        {
          if (sceneData != null)
          {
            m_SceneDataMap[sceneData.SceneName] = sceneData;
          }
        }

        // Track the initial scene as loaded
        var currScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        // The common scene is treated as loaded even when the startup scene is something else, so
        // LoadRequiredScenes will not load it twice.
        m_LoadedScenes.Add(currScene);
        if (currScene != GameSettings.Instance.CommonSceneName)
        {
          m_LoadedScenes.Add(GameSettings.Instance.CommonSceneName);
        }
        // Throws if the startup scene has no SceneData entry in GameSettings.
        StartCoroutine(LoadRequiredScenes(m_SceneDataMap[currScene]));
      }
      else
      {
        // A second SceneManager, e.g. from the common scene loaded again, removes itself so
        // Instance stays unique.
        Destroy(gameObject);
      }
    }

    private void Start()
    {
      if (m_FirstTime)
      {
        OnSceneLoaded(null);
      }

      CheckAudioListenerEnabled();
    }

    private void CheckAudioListenerEnabled()
    {
      // The listener is enabled only when no scenario scene and no EndGameScene is loaded.
      m_AudioListener.enabled = !IsAnyScenarioLoaded() && !IsSceneLoaded("EndGameScene");
    }

    public bool LoadScene(SceneData sceneData, bool stopMusic = false)
    {
      if (sceneData == null)
      {
        Debug.LogError("[SceneManager] sceneData is null");
        return false;
      }

      if (!m_SceneDataMap.ContainsKey(sceneData.SceneName))
      {
        Debug.LogError("[SceneManager] No SceneData found for scene: " + sceneData.SceneName);
        return false;
      }

      if (stopMusic)
      {
        GameManager.Instance.AudioManager.StopMusic();
      }

      OnSceneStartLoadingEvent?.Invoke();
      CheckAudioListenerEnabled();
      // Start the loading process without fading initially
      StartCoroutine(LoadSceneAsync(sceneData, IsSceneLoaded(sceneData.SceneName)));

      m_FirstTime = false;
      return true;
    }

    public void UnloadScene(SceneData sceneData)
    {
      // Scenes not tracked as loaded are ignored silently.
      if (IsSceneLoaded(sceneData.SceneName))
      {
        StartCoroutine(UnloadSceneRoutine(sceneData));
      }
    }

    /// <summary>
    /// Fades out and waits half a second before unloading, so the removal happens behind a black
    /// screen.
    /// </summary>
    private IEnumerator UnloadSceneRoutine(SceneData sceneData)
    {
      yield return FadeToBlack();
      yield return new WaitForSeconds(0.5f);
      yield return UnloadSceneAsync(sceneData);
      CheckAudioListenerEnabled();
      yield return FadeFromBlack();
    }

    /// <summary>
    /// Coroutine that handles asynchronous scene loading with configurable loading screen behavior.
    /// 
    /// Loading Process:
    /// 1. Optionally fade to black and show loading UI (if sceneData.RequiresLoadingScreen is true)
    /// 2. Load the target scene additively with LoadSceneMode.Additive
    /// 3. Enforce minimum loading time if configured in sceneData.MinimumLoadingTime
    /// 4. Optionally wait for click confirmation if sceneData.RequiresClickToContinueAfterLoading is true
    /// 5. Fade from black to reveal the new scene (if loading screen was used)
    /// 
    /// Loading Screen Behavior:
    /// - When sceneData.RequiresLoadingScreen = true: Show loading UI and fade transitions
    /// - When sceneData.RequiresLoadingScreen = false: Load silently without UI interruption
    /// 
    /// The PersistentScene remains loaded throughout this process, allowing access to
    /// persistent systems like SceneManager, GameManager, etc.
    /// 
    /// Individual scenes can configure their own behavior through their SceneData asset,
    /// enabling for loading screens only during instructions, menu navigation, etc.
    /// </summary>
    /// <param name="sceneData">The SceneData asset containing the scene configuration</param>
    private IEnumerator LoadSceneAsync(SceneData sceneData, bool sceneAlreadyLoaded = false)
    {
      // Optionally fade to black before loading
      if (sceneData.RequiresLoadingScreen)
      {
        yield return FadeToBlack();
      }

      // This one-second wait runs even when no loading screen is shown.
      yield return new WaitForSeconds(1.0f);

      if (!sceneAlreadyLoaded)
      {
        // Runs before the new scene is marked as loaded, so the target is never in the unload
        // list.
        yield return UnloadNonPersistentScenes();
      }

      // Marked as loaded before the load finishes, so IsSceneLoaded reports true during the load.
      m_LoadedScenes.Add(sceneData.SceneName);

      yield return LoadRequiredScenes(sceneData);

      if (!sceneAlreadyLoaded)
      {
        // Start loading the new scene additively with controlled activation
        var asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneData.SceneName, LoadSceneMode.Additive);
        // Unity stops progress at 0.9 while activation is off, so the loop below exits at that
        // point.
        asyncLoad.allowSceneActivation = false; // Prevent immediate activation

        // To prevent spikes when loading the scene, we don't allow it to load when it's closer to 90%
        float startTime = Time.time;
        while (asyncLoad.progress < 0.9f)
        {
          yield return null;
        }


        float elapsedTime = Time.time - startTime;

        // Enforce minimum loading time if configured in scene data (for flicker prevention)
        if (elapsedTime < sceneData.MinimumLoadingTime)
        {
          // Example: a minimum of 0.5 with 0.2 elapsed waits another 0.3 seconds.
          yield return new WaitForSeconds(sceneData.MinimumLoadingTime - elapsedTime);
        }

        // Allow scene activation
        asyncLoad.allowSceneActivation = true;

        // Wait for scene to be fully activated
        while (!asyncLoad.isDone)
        {
          yield return null;
        }

      }
      CheckAudioListenerEnabled();

      // Handle loading screen logic only if scene requires it
      if (sceneData.RequiresLoadingScreen)
      {
        // Tell the loading panel that we're done loading
        m_FadePanel.DoneLoading();

        // Either show continue button or wait for auto-continue
        if (sceneData.RequiresClickToContinueAfterLoading)
        {
          // Show continue button and wait for user to click (or space to continue)
          yield return WaitForClick();
        }


        // Fired after the click and before the fade-out, so listeners run while the screen is
        // still black.
        OnSceneLoaded(sceneData);

        // Fade from black to reveal the scene
        yield return FadeFromBlack();
      }
      else
      {
        // No loading screen - just notify that scene is loaded
        OnSceneLoaded(sceneData);
      }


    }

    private void OnSceneLoaded(SceneData sceneData)
    {
      OnSceneLoadedEvent?.Invoke();
    }

    private IEnumerator UnloadNonPersistentScenes()
    {
      // Unload all scenes except PersistentScene
      List<string> nonPersistentScenes = new List<string>();

      // Scenes with no entry in the map are never unloaded here.
      foreach (string sceneName in m_LoadedScenes)
      {
        // The list is copied first because UnloadSceneAsync removes names from m_LoadedScenes
        // during iteration.
        if (m_SceneDataMap.TryGetValue(sceneName, out SceneData data) && !data.IsPersistent)
          nonPersistentScenes.Add(sceneName);
      }

      foreach (string sceneName in nonPersistentScenes)
      {
        yield return UnloadSceneAsync(m_SceneDataMap[sceneName]);
      }

      yield return null;
    }

    private IEnumerator UnloadSceneAsync(SceneData sceneData)
    {
      var unloadOperation = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(sceneData.SceneName);

      while (!unloadOperation.isDone)
      {
        yield return null;
      }

      // The name is removed only after the unload operation completes.
      m_LoadedScenes.Remove(sceneData.SceneName);
      yield return null;
    }

    private IEnumerator LoadRequiredScenes(SceneData sceneData)
    {
      // Load required scenes
      if (sceneData.RequiredScenes != null)
      {
        foreach (var requiredScene in sceneData.RequiredScenes)
        {
          if (requiredScene != null && !m_LoadedScenes.Contains(requiredScene.SceneName))
          {
            var requiredLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(requiredScene.SceneName, LoadSceneMode.Additive);

            while (!requiredLoad.isDone)
            {
              yield return null;
            }
            m_LoadedScenes.Add(requiredScene.SceneName);
          }
        }
      }

      // Cleared after every call, so it is true only until the first required-scene pass finishes.
      LoadingDuringStartup = false;
      yield return null;
    }

    private IEnumerator FadeToBlack()
    {
      m_FadePanel.Show(false, false);
      yield return new WaitForSeconds(m_FadePanel.OpenAnimationDuration);
    }

    private IEnumerator FadeFromBlack()
    {
      m_FadePanel.Hide(false, false);

      yield return new WaitForSeconds(m_FadePanel.CloseAnimationDuration);
    }

    private IEnumerator WaitForClick()
    {
      m_WaitingForLoadingScreenClick = true;
      m_LoadingScreenClicked = false;

      // Waits every frame with no timeout until OnLoadingScreenClicked is called.
      while (!m_LoadingScreenClicked)
      {
        yield return null;
      }

      m_WaitingForLoadingScreenClick = false;
    }

    // Method to be called when the loading screen is clicked (will be connected to the InGameLoadingUIPanel)
    public void OnLoadingScreenClicked()
    {
      m_LoadingScreenClicked = true;
    }

    // Public method to check if a scene is currently loaded
    public bool IsSceneLoaded(string sceneName)
    {
      return m_LoadedScenes.Contains(sceneName);
    }

    public bool IsAnyScenarioLoaded()
    {
      foreach (var scenarioData in GameSettings.Instance.ScenarioSceneData)
      {
        if (IsSceneLoaded(scenarioData.SceneName))
          return true;
      }
      return false;
    }

    public bool IsScenarioScene(string sceneName)
    {
      foreach (var scenarioData in GameSettings.Instance.ScenarioSceneData)
      {
        if (scenarioData.SceneName == sceneName)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Retrieves the SceneData configuration for a specific scene by name.
    /// </summary>
    /// <param name="sceneName">The name of the scene to look up</param>
    /// <returns>The SceneData for the specified scene, or null if not found</returns>
    public SceneData GetSceneData(string sceneName)
    {
      if (m_SceneDataMap.TryGetValue(sceneName, out SceneData data))
      {
        return data;
      }
      return null;
    }
  }
}
