using UnityEngine;

namespace CyreFen
{
  /// <summary>
  /// A MonoBehaviour that can be attached to UI elements or buttons to load scenes
  /// using the SceneManager's additive scene loading system.
  /// </summary>
  public class SceneLoader : MonoBehaviour
  {
    [SerializeField] private SceneData m_SceneData;

    public void LoadScene()
    {
      // Returns false and logs an error if the SceneData is null or missing from
      // GameSettings.AllSceneData.
      SceneManager.Instance.LoadScene(m_SceneData);
    }
  }
}
