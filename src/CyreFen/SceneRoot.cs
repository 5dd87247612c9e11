using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CyreFen
{

  /// <summary>
  /// Root component that ensures scene system readiness before other systems initialize.
  /// This component must be placed at the top of every scene's script execution order
  /// to guarantee that SceneManager is available when other scripts try to access it.
  /// </summary>
  public class SceneRoot : MonoBehaviour
  {
    void Awake()
    {
      // Runs as a coroutine so this scene's Awake returns while the common scene loads.
      StartCoroutine(InitializeScene());
    }

    private IEnumerator InitializeScene()
    {
      // If SceneManager doesn't exist, try to load common scene additively
      if (SceneManager.Instance == null)
      {
        // Loading the common scene creates SceneManager, whose Awake registers Instance.
        AsyncOperation asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(GameSettings.Instance.CommonSceneName, LoadSceneMode.Additive);
        while (!asyncLoad.isDone)
        {
          yield return null; // Wait for the scene to load
        }

        // Let common scene expose its systems.
        yield return null;
      }

      if (SceneManager.Instance == null)
      {
        Debug.LogError("[SceneRoot] SceneManager still not found after loading common scene!");
      }
    }
  }
}
